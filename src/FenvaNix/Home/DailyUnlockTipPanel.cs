/*
 * Shows a tip whose background flies in on open, with a button that leaves the current level to
 * look at the challenge mode. For the Line game the button returns to the main scene and, once
 * there, opens the home panel and plays its challenge-mode animation. Pipe and Tangram instead
 * close panels and ask the current scene to go back to level selection. Closing goes through an
 * override that always takes the base class's direct path.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FenvaNix{
    public class DailyUnlockTipPanel : PuzzledPanel
    {
		/// <summary> 标题 </summary>
        private Text _title_text;

        /// <summary> 去查看 </summary>
        private Text _text_go_and_see;

        /// <summary> 再通关10个挑战关卡解锁 </summary>
        private Text _text_unlock_tip;
        
        /// <summary> 去查看 btn</summary>
        private Button _button_go_and_see;

        /// <summary> Bg </summary>
        private RectTransform _BG;

        public DailyUnlockTipPanel()
            : base("unlock_challenge_level_panel", true, EUILayerID.Top)
        {

        }

        public override void DoStart()
        {
            base.DoStart();
			_title_text = GetComponentInNode<Text>("text_title");
			_text_go_and_see = GetComponentInNode<Text>("text_go_and_see");
			_text_unlock_tip = GetComponentInNode<Text>("text_unlock_tip");
			_BG = GetComponentInNode<RectTransform>("BG");
			_button_go_and_see = GetComponentInNode<Button>("button_go_and_see");
            // Only the go-and-see button is wired here; OnClickCloseBtn is public and is not bound
            // in this class.
            _button_go_and_see.onClick.AddListener(BackToHome);
			
        }

        private void BackToHome(){
            switch (eGameType)
            {
                case EGameType.Line:
                    LineGamingScene gamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as LineGamingScene;
                    // Nothing happens for Line unless the current scene is a LineGamingScene with
                    // level data loaded.
                    if (gamingScene != null)
                    {
                        var oldLevelData = gamingScene.currentLevelRowData;
                        if (oldLevelData != null)
                        {
                            MyTools.BackToMainScene((com) =>
                            {
                                // Panels are closed whether or not the return reports success.
                                WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                                if (com)
                                {
                                    // The home panel opens only on success. Its open callback
                                    // turns off home interaction, then after 0.75 seconds plays
                                    // the challenge-mode animation on the same panel instance.
                                    WEntry.instance.GetManager<UIManager>().OpenPanel<HomePanel>(false, panel =>
                                    {
                                        ((HomePanel)panel).SetUiInteractable(false);
                                        DOVirtual.DelayedCall(0.75f, () =>
                                        {
                                            ((HomePanel)panel).ShowChanllengeModeAnimation();
                                        });
                                    }, null);
                                }
                            });
                        }
                    }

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

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _title_text.text = WTools.GetLanguageText(110006);
            _text_unlock_tip.text = WTools.GetLanguageText(110007);
            _text_go_and_see.text = WTools.GetLanguageText((int)I18NDefine.Theme_Key.theme_go_and_see);
        }

        public override void Open(bool direct = false,params object[] args)
        {
            base.Open(direct,args);

            // Runs the fly-in on BG on every open, passing (700, 0) and Vector2.zero as its
            // positions and 0.5 seconds as its duration.
            MyTools.ItemFlyToTargetPos(_BG, new Vector2(700, 0), Vector2.zero, 0.5f);
        }

        public void OnClickCloseBtn()
        {
            Close(false);
            // Only Tangram needs extra work after closing: its main panel shows all tangram pieces
            // again with depth.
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

        public override void Close(bool direct = false)
        {
            // The direct argument is ignored, and every close passes true to the base.
            base.Close(true);

           
        }
    }
}
