/*
 * Draws one pooled level button in a level list and decides whether that level can be played. The
 * constructor finds the child widgets and applies skin colors. SetData must be called after the
 * constructor, because it reads the player's records for the previous, current and next level and
 * switches the button between open and locked visuals. Until SetData runs, _canPlay is false, so a
 * click only plays the sound. A click on a playable level sends first-level analytics events,
 * clears the challenge flag and enters the level through MyTools.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class LevelComponent : WPoolUIComponent
    {
        private Button _top_btn;
        private Image _open_bg_image;
        private Image _close_bg_image;
        private Text _index_text_open;
        private Text _index_text_close;
        private Image _widget_image;
        private Text _widget_text;

        private EGameType _eGameType;
        private EGameMode _eGameMode;
        private int _eDiff;
        private BaseLevelData _levelRowData;
        private bool _canPlay;

        private SkinColor _curSkinColor;
        private Transform _parent;

        public LevelComponent(Transform parent, SkinColor color) : base("level_component", parent) { 
            _top_btn = GetComponentInNode<Button>("level_component");
            _top_btn.onClick.AddListener(OnClick);
            _open_bg_image = GetComponentInNode<Image>("Image_bg_open");
            _close_bg_image = GetComponentInNode<Image>("Image_bg_close");
            _index_text_open = GetComponentInNode<Text>("Text_lable_open");
            _index_text_close = GetComponentInNode<Text>("Text_lable_close");
            _widget_image = GetComponentInNode<Image>("Image_widget");
            // The label is the child named "Text" under the widget image. It is set to "NEW" once
            // here and is later only shown or hidden.
            _widget_text = _widget_image.transform.Find("Text").GetComponent<Text>();
            _widget_text.text = "NEW";
            _curSkinColor = color;
            _parent = parent;
            DrawColor();
        }

        private void DrawColor()
        {
            _open_bg_image.color = _curSkinColor.UnlockBlockColor;
            _close_bg_image.color = _curSkinColor.LevelLockedColor;
            _index_text_open.color = _curSkinColor.LevelTextColor;
            _index_text_close.color = _curSkinColor.LevelTextColor;
            // This also recolors the Image on the shared parent container, so every LevelComponent
            // created under the same parent sets that color again.
            _parent.GetComponent<Image>().color = _curSkinColor.LevelBGColor;
        }

        public override void DoDestroy()
        {
            // This undoes the AddListener from the constructor, so the button stops calling
            // OnClick on this instance once it is destroyed.
            _top_btn.onClick.RemoveListener(OnClick);
            base.DoDestroy();
        }

        public void SetData(EGameType eGameType, EGameMode eGameMode, int eDiff,BaseLevelData levelData)
        {
            _eGameType = eGameType;
            _eGameMode = eGameMode;
            _eDiff = eDiff;
            _levelRowData = levelData;
            // The neighbours are found by row index plus or minus one. A null result means the
            // player has no record for that level.
            LevelInfoData preLevelInfo = Singleton<PlayerInfoData>.Instance.GetLevelInfo(_eGameType, _eGameMode, _eDiff, _levelRowData.index - 1);
            LevelInfoData currentLevelInfo = Singleton<PlayerInfoData>.Instance.GetLevelInfo(_eGameType, _eGameMode, _eDiff, _levelRowData.index);
            LevelInfoData nextLevelInfo = Singleton<PlayerInfoData>.Instance.GetLevelInfo(_eGameType, _eGameMode, _eDiff, _levelRowData.index + 1);

            // This is true only for the frontier level: the previous level has been passed at
            // least once, the current one has no record or zero passes, and the next one has no
            // record. Example: levels 1 to 3 passed and levels 4 and 5 without records gives true
            // for index 4 and false for index 5, because level 4 has not been passed.
            bool isThisDiffFirstLevel = preLevelInfo != null && preLevelInfo.passTimes != 0
                                                             && (currentLevelInfo == null || currentLevelInfo.passTimes == 0)
                                                             && nextLevelInfo == null;
            // The first level of a difficulty has no passed predecessor, so each scene type is
            // asked whether this index is its first level. If so, and the level has no record, it
            // is also treated as the frontier.
            switch (_eGameType)
            {
                case EGameType.Line:
                    isThisDiffFirstLevel = isThisDiffFirstLevel || (LineGamingScene.IsFirstLevel(eDiff, levelData.index) && currentLevelInfo == null);
                    break;
                case EGameType.Pipe:
                    isThisDiffFirstLevel = isThisDiffFirstLevel || (PipeGamingScene.IsFirstLevel(eDiff, levelData.index) && currentLevelInfo == null);
                    break;
                case EGameType.Tangram:
                    isThisDiffFirstLevel = isThisDiffFirstLevel || (TangramGamingScene.IsFirstLevel(eDiff, levelData.index) && currentLevelInfo == null);
                    break;
                default:
                    Debug.LogError(_eGameType + " 缺少识别是否是某个难度的第一关逻辑!");
                    // An unknown game type forces false, even when the neighbour test above
                    // succeeded. Such a level then opens only if it already has a record.
                    isThisDiffFirstLevel = false;
                    break;
            }

            // The open and locked visuals are always opposite to each other. The "NEW" widget
            // shows only on the frontier level, never on levels that already have a record and are
            // not the frontier.
            _open_bg_image.gameObject.SetActive(currentLevelInfo != null || isThisDiffFirstLevel);
            _close_bg_image.gameObject.SetActive(currentLevelInfo == null && !isThisDiffFirstLevel);
            _index_text_open.gameObject.SetActive(currentLevelInfo != null || isThisDiffFirstLevel);
            _index_text_close.gameObject.SetActive(currentLevelInfo == null && !isThisDiffFirstLevel);
            _widget_image.gameObject.SetActive(isThisDiffFirstLevel);

            // Played levels and the frontier level are clickable. Every other level stays locked.
            _canPlay = currentLevelInfo != null || isThisDiffFirstLevel;

            UpdateLanguage();
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown)
        {
            base.UpdateLanguage(currentLanguage);
            // Before SetData has run, the row data is null and the labels are left unchanged.
            if (_levelRowData != null)
            {
                if (_levelRowData is Line_levelRowData)
                {
                    Line_levelRowData temp = _levelRowData as Line_levelRowData;
                    _index_text_close.text = _index_text_open.text = temp.index.ToString();
                }
                else if (_levelRowData is Line_level_hexesRowData)
                {
                    Line_level_hexesRowData temp = _levelRowData as Line_level_hexesRowData;
                    _index_text_close.text = _index_text_open.text = temp.index.ToString();
                }
                else if (_levelRowData is Pipe_levelRowData)
                {
                    Pipe_levelRowData temp = _levelRowData as Pipe_levelRowData;
                    // Pipe rows show their level field, while the other row types show their
                    // index. An unrecognised row type shows the literal text "null".
                    _index_text_close.text = _index_text_open.text = temp.level.ToString();
                }
                else if (_levelRowData is Colorfill_levelRowData)
                {
                    Colorfill_levelRowData temp = _levelRowData as Colorfill_levelRowData;
                    _index_text_close.text = _index_text_open.text = temp.index.ToString();
                }
                else
                {
                    _index_text_close.text = _index_text_open.text = "null";
                }
            }
        }

        private void OnClick()
        {
            WEntry.instance.GetManager<WAudioManager>().Play(10019);
            // The click sound plays even when the level is locked.
            if (!_canPlay)
                return;
            Debug.Log("进入 " + _eGameType + " 游戏的 " + _eGameMode + " 模式的 " + _eDiff + " 难度的 " + _levelRowData.key + " 关");
            // Statistics are recorded before the challenge flag is cleared and before the level is
            // entered.
            CheckLevelStatistics();
            MagicSingleton<ChallengeMgr>.Instance.IsInChallenge = false;
            MyTools.EnterLevel(_levelRowData,_eGameType,_eGameMode);
        }

        private void CheckLevelStatistics()
        {
            // The tracking applies only to Normal mode at difficulty 1, whichever level of that
            // difficulty is clicked. The event value is "1" for the very first entry (which also
            // sets the entered flag), "2" for a later entry before difficulty 1 is completed, and
            // "3" or "4" once exactly one Normal difficulty-1 record exists. The choice between
            // those two depends on whether another mode or difficulty was ever entered.
            if (_eGameMode == EGameMode.Normal && _eDiff == 1)
            {
                if (!Singleton<PlayerInfoData>.Instance.HasEverEnterLevelOne)
                {
                    Debug.LogError("随第一次游戏开启,跟随引导进入");
                    MagicSingleton<MagicSdk>.Instance.onEvent("Enter_First_Level", "1");
                    Singleton<PlayerInfoData>.Instance.HasEverEnterLevelOne = true;
                }
                else if (!Singleton<PlayerInfoData>.Instance.HasEverCompleteLevelOne)
                {
                    Debug.LogError("已进入过新手关,但未通关,再次进入");
                    MagicSingleton<MagicSdk>.Instance.onEvent("Enter_First_Level", "2");
                }
                else if (Singleton<PlayerInfoData>.Instance.GetLevelInfoList(_eGameType, EGameMode.Normal, 1).Count == 1)
                {
                    if (Singleton<PlayerInfoData>.Instance.HasEnterOtherModelLevel)
                    {
                        Debug.LogError("完成了第一关但是还没完成第二关  进入过其它难度/模式");
                        MagicSingleton<MagicSdk>.Instance.onEvent("Enter_First_Level", "3");
                    }
                    else
                    {
                        Debug.LogError("完成了第一关但是还没完成第二关  未进入过其它难度/模式");
                        MagicSingleton<MagicSdk>.Instance.onEvent("Enter_First_Level", "4");
                    }
                }
            }
            else if(_eGameMode != EGameMode.Normal || _eDiff != 1)
            {
                // Entering any other mode or difficulty sets this flag, which later decides
                // between event values "3" and "4".
                Singleton<PlayerInfoData>.Instance.HasEnterOtherModelLevel = true;
            }
        }
    }

}
