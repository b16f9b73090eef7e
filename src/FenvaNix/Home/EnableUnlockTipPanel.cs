/*
 * Shows a localized unlock tip with a close button and a "go and see" button, sliding its
 * background in from the right on open and out to the left before it really closes. DoStart finds
 * the texts and buttons by node name and routes both buttons to one click handler, which DoDestroy
 * detaches again. Both buttons act according to eGameType from the base panel. For the Line game,
 * the mode and difficulty stored through SetTargetLevel are handed to the difficulty panel once
 * the main scene has loaded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class EnableUnlockTipPanel : PuzzledPanel
    {
        Text _title_text;
        Text _button_go_and_see_text;
        Text _text_unlock_tip;
        Button _close_btn;
        Button _button_go_and_see;
        RectTransform _BG;
        /// <summary>
        /// If SetTargetLevel is never called, the go-and-see path opens the difficulty panel with
        /// Normal mode and difficulty 1.
        /// </summary>
        int _targetDiff = 1;
        EGameMode _targetMode = EGameMode.Normal;

        public EnableUnlockTipPanel() : base("enable_unlock_tip_panel")
        {
        }

        public override void DoStart()
        {
            base.DoStart();
            _title_text = GetComponentInNode<Text>("Text_title");
            _button_go_and_see_text = GetComponentInNode<Text>("button_go_and_see_text");
            _text_unlock_tip = GetComponentInNode<Text>("text_unlock_tip");
            _BG = GetComponentInNode<RectTransform>("BG");

            _close_btn = GetComponentInNode<Button>("button_close");
            _button_go_and_see = GetComponentInNode<Button>("button_go_and_see");

            // Both buttons share OnClickBtn, which tells them apart by comparing the sender's
            // GameObject.
            WEventTriggerListener.Get(_close_btn.gameObject).onClick += OnClickBtn;
            WEventTriggerListener.Get(_button_go_and_see.gameObject).onClick += OnClickBtn;

        }

        public override void DoDestroy()
        {
            base.DoDestroy();
            // Handlers are removed only while the panel's gameobject still exists.
            if (gameobject != null)
            {
                WEventTriggerListener.Get(_close_btn.gameObject).onClick -= OnClickBtn;
                WEventTriggerListener.Get(_button_go_and_see.gameObject).onClick -= OnClickBtn;
            }
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _title_text.text = WTools.GetLanguageText((int)I18NDefine.Theme_Key.theme_unlock_tip_ti);
            _text_unlock_tip.text = WTools.GetLanguageText((int)I18NDefine.Theme_Key.ui_unlock_tip);
            _button_go_and_see_text.text = WTools.GetLanguageText((int)I18NDefine.Theme_Key.theme_go_and_see);
        }

        /// <summary>
        /// The values are read only later, inside the callback that runs after the main scene
        /// loads. A call made before that callback fires therefore changes what DifficultyPanel
        /// receives.
        /// </summary>
        public void SetTargetLevel(EGameMode gameMode, int diff)
        {
            _targetMode = gameMode;
            _targetDiff = diff;
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            // Slides the background from x = 700 to the origin over 0.5 seconds.
            MyTools.ItemFlyToTargetPos(_BG, new Vector2(700, 0), Vector2.zero, 0.5f);
        }

        void OnClickBtn(GameObject gb)
        {
            // Any sender other than the close button is treated as the go-and-see button.
            if (gb == _close_btn.gameObject)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                OnClickCloseBtn();
            }
            else
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
                OnClickChooseBtn();
            }
        }

        public void OnClickCloseBtn()
        {
            Close();
            // Close only starts the slide-out animation, so this switch runs while the panel is
            // still visible. Only Tangram needs follow-up here: its main panel shows all tangrams
            // with depth again.
            switch (eGameType)
            {
                case EGameType.Line:
                    break;
                case EGameType.Pipe:
                    break;
                case EGameType.Tangram:
                    WEntry.instance.GetManager<UIManager>().GetPanel<TangramMainPanel>().ShowAllTangramWithDepth(true);
                    break;
            }
        }

        public void OnClickChooseBtn()
        {
            Close();
            switch (eGameType)
            {
                case EGameType.Line:


                    // Nothing more happens unless the current scene is a LineGamingScene with
                    // level row data; otherwise the panel simply closes.
                    LineGamingScene lineGamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as LineGamingScene;
                    if (lineGamingScene != null)
                    {
                        var rowData = lineGamingScene.currentLevelRowData;
                        if (rowData != null)
                        {
                            // Only when the callback reports success does it close all panels and
                            // open DifficultyPanel for Line, passing the ChangeSkin refresh type
                            // and the stored mode and difficulty.
                            MyTools.BackToMainScene((com) =>
                            {
                                if (com)
                                {
                                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                                WEntry.instance.GetManager<UIManager>().OpenPanel<DifficultyPanel>(false, null
                                        , EGameType.Line, (byte)UIPanelRefreshType.ChangeSkin, _targetMode, _targetDiff);
                            }
                        });
                        }
                    }
                    break;
                case EGameType.Pipe:
                    // Pipe and Tangram close all panels and then let their gaming scene return to
                    // level selection.
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                    ((PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnBackSelectLevel();
                    break;
                case EGameType.Tangram:
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);

                    ((TangramGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnBackSelectLevel();
                    break;

            }
        }

        public override void Close(bool direct = false)
        {
            // Slides from the current position to x = -700 over 0.25 seconds. base.Close runs only
            // in the completion callback, so the panel counts as open until the slide ends.
            MyTools.ItemFlyToTargetPos(_BG, _BG.anchoredPosition, new Vector2(-700, 0), 0.25f, () =>
            {
                base.Close(direct);
            });
        }
    }
}
