/*
 * Pause menu shown over a running puzzle. DoStart wires five buttons: close, continue, restart,
 * level choose and home. Every click goes through OnClickBtn, which picks one of four actions, and
 * those actions branch on the inherited eGameType to reach the matching Line, Pipe or Tangram
 * panel or scene. Open slides the background in and Close slides it out. DoStart must run before
 * UpdateLanguage, DrawPanelSkin, Open or Close, since they all use the widgets it looks up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class OptionPanel : PuzzledPanel
    {
        #region 参数

        private Text _title_text;
        private Button _close_btn;

        private Button _continue_btn;

        private Text _continue_text;

        private Button _restart_btn;

        private Text _restart_text;
        private Button _choose_btn;

        private Text _choose_text;
        private Button _home_btn;

        private Text _home_text;

        private RectTransform _bgTransform;
        /// <summary>
        /// The four lambda handlers are kept in fields because DoDestroy must remove the very same
        /// delegate instances. A new lambda written at unsubscribe time would not match, and the
        /// old handler would stay attached.
        /// </summary>
        private System.Action<GameObject> _onContinueClick, _onRestartClick, _onChooseClick, _onHomeClick;
        #endregion

        #region 基类方法
        public OptionPanel() : base("option_panel", true, int.MinValue)
        {
        }

        public override void DoStart()
        {
            base.DoStart();

            _title_text = this.GetComponentInNode<Text>("Text_title");
            _close_btn = this.GetComponentInNode<Button>("Button_close");
            // The close button calls OnClickBtn directly, with no click-scale animation, unlike
            // the other four buttons.
            WEventTriggerListener.Get(_close_btn.gameObject).onClick += OnClickBtn;

            _continue_btn = this.GetComponentInNode<Button>("Button_continue");
            WEventTriggerListener.Get(_continue_btn.gameObject).onClick += _onContinueClick = (go) =>
            {
                // Each labelled button passes OnClickBtn as the DoClickScale callback, with the
                // clicked object as argument, so OnClickBtn can tell the buttons apart by
                // reference.
                MyTools.DoClickScale(go.gameObject, () => { OnClickBtn(go); }, false);
            };
            _continue_text = _continue_btn.transform.Find("Text_lable").GetComponent<Text>();

            _restart_btn = this.GetComponentInNode<Button>("Button_restart");
            WEventTriggerListener.Get(_restart_btn.gameObject).onClick += _onRestartClick = (go) =>
            {
                MyTools.DoClickScale(go.gameObject, () => { OnClickBtn(go); }, true);
            };
            _restart_text = _restart_btn.transform.Find("Text_lable").GetComponent<Text>();

            _choose_btn = this.GetComponentInNode<Button>("Button_choose");
            WEventTriggerListener.Get(_choose_btn.gameObject).onClick += _onChooseClick = (go) =>
            {
                MyTools.DoClickScale(go.gameObject, () => { OnClickBtn(go); }, true);
            };
            _choose_text = _choose_btn.transform.Find("Text_lable").GetComponent<Text>();

            _home_btn = this.GetComponentInNode<Button>("Button_home");
            WEventTriggerListener.Get(_home_btn.gameObject).onClick += _onHomeClick = (go) =>
            {
                MyTools.DoClickScale(go.gameObject, () => { OnClickBtn(go); }, false);
            };
            _home_text = _home_btn.transform.Find("Text_lable").GetComponent<Text>();

            _bgTransform = GetComponentInNode<RectTransform>("BG");

        }

        public override void DoDestroy()
        {
            base.DoDestroy();
            // Unsubscribing is skipped when gameobject is null. Otherwise each button loses
            // exactly the handler added in DoStart.
            if (gameobject != null)
            {
                WEventTriggerListener.Get(_close_btn.gameObject).onClick -= OnClickBtn;
                WEventTriggerListener.Get(_continue_btn.gameObject).onClick -= _onContinueClick;
                WEventTriggerListener.Get(_restart_btn.gameObject).onClick -= _onRestartClick;
                WEventTriggerListener.Get(_choose_btn.gameObject).onClick -= _onChooseClick;
                WEventTriggerListener.Get(_home_btn.gameObject).onClick -= _onHomeClick;
            }
        }


        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _title_text.text = WTools.GetLanguageText(103001);
            _continue_text.text = WTools.GetLanguageText(103002);
            _restart_text.text = WTools.GetLanguageText(103003);
            _choose_text.text = WTools.GetLanguageText(103006);
            _home_text.text = WTools.GetLanguageText(103007);
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);

            // The background starts at x 700 and is tweened to the anchored origin over 0.5 s
            // after the base open.
            MyTools.ItemFlyToTargetPos(_bgTransform, new Vector2(700,0), Vector2.zero, 0.5f);

        }
        public override void Close(bool direct = false)
        {
            // base.Close is not called here but passed as the callback to ItemFlyToTargetPos. It
            // therefore follows the 0.25 s slide of the background from its current position to x
            // -700.
            MyTools.ItemFlyToTargetPos(_bgTransform, _bgTransform.anchoredPosition, new Vector2(-700, 0), 0.25f,()=>base.Close(direct));
        }

        #endregion

        #region 点击事件

        private void OnClickBtn(GameObject gb)
        {
            // Close and continue share one path and only dismiss the panel. Only the close,
            // continue and home branches play the secondary click sound here.
            if (gb == _close_btn.gameObject || gb == _continue_btn.gameObject)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                OnClickCloseBtn();
            }
            else if (gb == _choose_btn.gameObject)
            {
                OnClickChooseBtn();
            }
            else if (gb == _home_btn.gameObject)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                OnClickHomeBtn();
            }
            else if (gb == _restart_btn.gameObject)
            {
                OnClickRestartBtn();
            }
        }

        public void OnClickCloseBtn()
        {
            Close(false);
            // Line and Pipe need nothing after closing. Tangram asks its main panel to show all
            // pieces again through ShowAllTangramWithDepth(true).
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
            Close(false);
            // Line goes back to difficulty choice through its gaming panel. Pipe and Tangram first
            // close panels with ClosePanel(null, true), then tell the current scene to return to
            // level select; the direct casts throw if the scene is of another type.
            switch (eGameType)
            {
                case EGameType.Line:
                    WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().BackToChooseDifficultyPanel();
                    break;
                case EGameType.Pipe:
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                    ((PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnBackSelectLevel();
                    break;
                case EGameType.Tangram:
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                    ((TangramGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnBackSelectLevel();
                    break;
            }

        }

        public void OnClickHomeBtn()
        {
            // Unlike the other actions this does not call Close, so there is no slide-out. Panels
            // are closed through ClosePanel(null, true) before going back to the main scene.
            WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
            MyTools.BackToMainScene(null);

        }
        public void OnClickRestartBtn()
        {
            Close(false);
            switch (eGameType)
            {
                case EGameType.Line:
                    // For Line, analytics are sent only when ResetPass returns true. These are a
                    // progression Fail event and a use_restart event, both built from the level's
                    // difficulty, its index and the current game mode.
                    LineGamingScene lgs = (LineGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene;
                    // A null current scene skips the restart, while a scene of another type makes
                    // the cast above throw.
                    if (lgs != null)
                    {
                        if (lgs.ResetPass())
                        {
                            int diff = lgs.currentLevelRowData.difficulty;
                            int level = lgs.currentLevelRowData.index;
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, MyTools.GetSDKLevelInfo(diff,
                                 level, MyDefine.CurGameMode));
                            MagicSingleton<MagicSdk>.Instance.onEvent("use_restart", MyTools.GetSDKLevelInfo(diff, level, MyDefine.CurGameMode));
                        }
                    }
                    break;
                case EGameType.Pipe:
                    ((PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnRestartLevel();
                    break;
                case EGameType.Tangram:
                    ((TangramGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnRestartLevel();
                    break;
            }
        }
        #endregion
        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();
            // The close sprite name is the game type name with _btn_close appended, taken from the
            // widgets atlas.
            _close_btn.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, MyTools.GetGameTypeName(MyDefine.CurGameType) + "_btn_close");
            _title_text.color = MyTools.GetFunColorByGameType();
        }

    }
}
