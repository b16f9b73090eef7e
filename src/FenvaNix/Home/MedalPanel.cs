/*
 * Medal screen that lists one MedalComponent per visible difficulty of the chosen mode, with
 * Classic and Hexes tabs. Open selects the Normal tab. Each tab click recolours and reorders the
 * two tab buttons, rebuilds the component list from DifficultyPanel.Key2BigLevelDict, and then
 * calls RefreshData on every new component. ParsePreLoadComponents adds twenty copies of the
 * medal_component asset to the preload list. SetPanelLayout shows the mode selector and moves the
 * scroll view down only for the Line game type. DrawPanelSkin applies the current game type's
 * colours and back-button sprite.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class MedalPanel : PuzzledPanel
    {
        private Text _title_text;
        private Text _text_normal;
        private Text _text_hex;
        private ScrollRect _scroll_rect;
        private Button _button_back;
        private Button _button_normal;
        private Button _button_hex;
        private Image _image_bg;
        private Image _image_top_banner;

        private RectTransform _parent_select_mode;
        /// <summary>
        /// Holds the components built by the last RefreshMedalPanel call. They are destroyed and
        /// the list is cleared at the start of the next call, so a rebuild never keeps old rows.
        /// </summary>
        List<MedalComponent> _eDiff2ComponentList = new List<MedalComponent>();

        /// <summary>
        /// _enableColor marks the tab that can still be clicked. _disableColor marks the selected
        /// tab, which is also made non-interactable.
        /// </summary>
        private Color _enableColor = new Color(216f / 255, 164f / 255, 98f / 255, 1f);
        private Color _disableColor = new Color(1f, 246f / 255, 228f / 255, 1f);

        public MedalPanel() : base("medal_panel", true)
        {
        }

        public override List<string> ParsePreLoadComponents(params object[] args)
        {
            var list = base.ParsePreLoadComponents(args);
            // The count of twenty is fixed and does not depend on how many difficulties the
            // dictionary holds.
            for (int i = 0; i < 20; i++)
            {
                list.Add(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath("medal_component",
                    UIAssetType.Component));
            }

            return list;
        }

        public override void DoStart()
        {
            base.DoStart();
            _title_text = GetComponentInNode<Text>("Text_title");
            _text_hex = GetComponentInNode<Text>("text_hex");
            _text_normal = GetComponentInNode<Text>("text_normal");
            _scroll_rect = GetComponentInNode<ScrollRect>("Scroll View");
            _button_back = GetComponentInNode<Button>("Button_back");
            _parent_select_mode = GetComponentInNode<RectTransform>("Parent_select_mode");
            _button_normal = GetComponentInNode<Button>("button_normal");
            _button_hex = GetComponentInNode<Button>("button_hex");
            _image_bg = GetComponentInNode<Image>("Image_bg");
            // With a threshold of 0.1, clicks on parts of the tab images whose alpha is below 0.1
            // are ignored, so only the drawn tab shape responds.
            _button_normal.image.alphaHitTestMinimumThreshold = 0.1f;
            _button_hex.image.alphaHitTestMinimumThreshold = 0.1f;
            _button_normal.onClick.AddListener(() => { OnClickNormalBtn(); });
            _button_hex.onClick.AddListener(OnClickHexBtn);
            _image_top_banner = GetComponentInNode<Image>("Image_top_banner");
            // Back plays the click sound, reopens HomePanel for this panel's game type, then
            // closes the medal panel.
            _button_back.onClick.AddListener(() =>
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                WEntry.instance.GetManager<UIManager>().OpenPanel<HomePanel>(false, null, eGameType);
                Close();
            });
        }

        /// <summary>
        /// 初始化界面上的每一个Panel，在初始化之前都要先回收之前的
        /// </summary>
        private void RefreshMedalPanel(EGameType gameType, EGameMode gameMode)
        {
            // _eDiff2ComponentList初始化为空
            foreach (var item in _eDiff2ComponentList)
            {
                item.DoDestroy();
            }

            _eDiff2ComponentList.Clear();

            foreach (var eInfo in DifficultyPanel.Key2BigLevelDict.Values)
            {
                // Only entries whose mode matches the selected tab's mode produce a row.
                if (eInfo.mode != (int) gameMode)
                {
                    continue;
                }

                // Condition types 1 and 2 require a saved unlock flag. Any other type at index 0
                // shows the difficulty unconditionally.
                bool searchUnlockCondition = eInfo.unlockCondition[0] == 1 || eInfo.unlockCondition[0] == 2;
                // 需要解锁
                if (searchUnlockCondition)
                {
                    // 如果当前难度难度没有解锁
                    bool hasUnlockDifficulty =
                        PlayerPrefs.GetInt("unlock_" + (int)gameMode + "_" + eInfo.index, 0) == 1;
                    if (!hasUnlockDifficulty)
                    {
                        // 不显示，不会产生一件信息
                        continue;
                    }
                }

                int eDifficulty = eInfo.index;
                string difficultyText = WTools.GetLanguageText(eInfo.titleTextId);
                // Colours repeat by difficulty. With four skin colours, difficulty 5 gives (5 - 1)
                // % 4 = 0, so it gets entry 0, the same as difficulty 1.
                SkinColor skinColor = MyDefine.Type_Color_Dic[(eDifficulty - 1) % MyDefine.Type_Color_Dic.Count];
                // New rows are parented to the scroll content, so their order follows the
                // dictionary's value order.
                _eDiff2ComponentList.Add(new MedalComponent(_scroll_rect.content, skinColor, eDifficulty,
                    difficultyText));
            }
        }
        
        /// <summary>
        /// isFirstOpen is true only when called from Open, which keeps the automatic first
        /// selection silent.
        /// </summary>
        private void OnClickNormalBtn(bool isFirstOpen = false)
        {
            if (!isFirstOpen)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
            }

            _button_normal.interactable = false;
            _button_hex.interactable = true;
            _button_normal.image.color = _disableColor;
            _button_hex.image.color = _enableColor;
            // SetAsLastSibling draws the selected tab above the other one.
            _button_normal.transform.SetAsLastSibling();
            // The rebuild must come before the loop, which walks the newly created list.
            RefreshMedalPanel(eGameType, EGameMode.Normal);
            foreach (var item in _eDiff2ComponentList)
            {
                item.RefreshData(eGameType, EGameMode.Normal);
            }
        }

        private void OnClickHexBtn()
        {
            WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
            _button_hex.interactable = false;
            _button_normal.interactable = true;
            _button_normal.image.color = _enableColor;
            _button_hex.image.color = _disableColor;
            _button_hex.transform.SetAsLastSibling();
            RefreshMedalPanel(eGameType, EGameMode.Hex);
            foreach (var item in _eDiff2ComponentList)
            {
                item.RefreshData(eGameType, EGameMode.Hex);
            }
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _title_text.text = WTools.GetLanguageText(101001);
            // The tab labels are fixed English strings, not language ids.
            _text_normal.text = "CLASSIC";
            _text_hex.text = "HEXES";
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            OnClickNormalBtn(true);
        }

        public override void SetPanelLayout()
        {
            switch (MyDefine.CurGameType)
            {
                case EGameType.Line:
                    _parent_select_mode.gameObject.SetActive(true);
                    _scroll_rect.transform.localPosition = new Vector3(0, -141, 0);
                    // The Viewport's local position is reset to zero only after a 0.1 second
                    // DOTween delay, not at once.
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        _scroll_rect.transform.Find("Viewport")
                            .GetComponent<RectTransform>().localPosition = Vector3.zero;
                    });

                    break;
                case EGameType.Pipe:
                // Pipe and Tangram hide the mode selector and put the scroll view at the origin.
                // Other types leave the layout unchanged.
                case EGameType.Tangram:
                    _parent_select_mode.gameObject.SetActive(false);
                    _scroll_rect.transform.localPosition = new Vector3(0, 0, 0);
                    break;
            }
        }

        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();
            _button_back.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>()
                .GetSprite(EAtlasType.widgets, MyTools.GetGameTypeName(MyDefine.CurGameType) + "_btn_back");
            _image_bg.color = MyTools.GetMainColorByGameType();
            // A chained assignment gives all three texts the same game-type text colour.
            _text_hex.color = _text_normal.color = _title_text.color = MyTools.GetTextColorByGameType();
            _image_top_banner.color = MyTools.GetDifficultyTopColor();
        }
    }
}
