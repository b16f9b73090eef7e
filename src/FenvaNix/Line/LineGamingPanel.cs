/*
 * Adapts the shared gaming panel to the Line game. The menu, undo, hint and back buttons are
 * forwarded to the current LineGamingScene or to other panels, and undo and hint are reported to
 * the SDK with the level's difficulty, index and game mode. A hint costs coins, which are taken
 * from PlayerInfoData before the gold display is refreshed. Going back returns to the main scene
 * and then opens either the daily challenge panel or the difficulty panel. On success the bottom
 * animation plays first, and the base success handling runs half a second later.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class LineGamingPanel : GamingPanel
    {

        public LineGamingPanel()
            : base("line_gaming_panel")
        {

        }

        public override void DoStart()
        {
            base.DoStart();
        }

        protected override void OnClickButtonMenu()
        {
            base.OnClickButtonMenu();

            WEntry.instance.GetManager<WUIManager>().OpenPanel<OptionPanel>(false, null, EGameType.Line);
        }

        protected override void OnClickButtonBackStep()
        {
            base.OnClickButtonBackStep();
            LineGamingScene gamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as LineGamingScene;
            if (gamingScene != null)
            {
                MagicSingleton<MagicSdk>.Instance.onEvent("use_back", MyTools.GetSDKLevelInfo(gamingScene.currentLevelRowData.difficulty, gamingScene.currentLevelRowData.index, MyDefine.CurGameMode));
                gamingScene.Revoke();
            }
        }

        protected override void OnClickButtonPrompt()
        {
            // With too few coins nothing is spent: the no-coin tip appears and the prompt button
            // shakes. With enough coins but a scene that is not a LineGamingScene, nothing happens
            // at all.
            if (Singleton<PlayerInfoData>.Instance.coin >= MyDefine.TIP_COST_COIN)
            {
                LineGamingScene gamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as LineGamingScene;
                if (gamingScene != null)
                {
                    MagicSingleton<MagicSdk>.Instance.onEvent("use_hint", MyTools.GetSDKLevelInfo(gamingScene.currentLevelRowData.difficulty, gamingScene.currentLevelRowData.index, MyDefine.CurGameMode));
                    gamingScene.Hint();
                    // Coins are deducted only after the hint has been applied, and the base
                    // handler runs last.
                    Singleton<PlayerInfoData>.Instance.coin -= MyDefine.TIP_COST_COIN;
                    RefreshGold(Singleton<PlayerInfoData>.Instance.coin, true);
                    base.OnClickButtonPrompt();
                }
            }
            else
            {
                _button_noCoinTip.gameObject.SetActive(true);
                _button_prompt.transform.DOShakePosition(0.5f, 1f, 20);
            }

        }

        public void BackToChooseDifficultyPanel()
        {
            OnClickButtonBack();
        }
        
        protected override void OnClickButtonBack()
        {
            base.OnClickButtonBack();

            LineGamingScene gamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as LineGamingScene;
            if (gamingScene != null)
            {
                // Captured before BackToMainScene so its difficulty is still at hand inside the
                // completion callback.
                var oldLevelData = gamingScene.currentLevelRowData;
                if (oldLevelData != null)
                {
                    MyTools.BackToMainScene((com) => 
                    {
                        if (com)
                        {
                            WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                            // In challenge mode this returns to the daily challenge panel.
                            // Otherwise the difficulty panel opens at the old level's difficulty,
                            // and on a first play its welcome guide jumps to step 0 once the panel
                            // has opened.
                            if (MagicSingleton<ChallengeMgr>.Instance.IsInChallenge)
                            {
                                WEntry.instance.GetManager<UIManager>().OpenPanel<DailyChallengePanel>(false,null, EGameType.Line);
                            }
                            else
                            {
                                Action<WPanel> openOverCallback = null;
                                if (Singleton<PlayerInfoData>.Instance.IsFirstPlay)
                                {
                                    openOverCallback = difficultyPanel =>
                                    {
                                        ((DifficultyPanel)difficultyPanel).CheckJumpWelcomeGuideStep(0);
                                    };
                                }
                                WEntry.instance.GetManager<UIManager>().OpenPanel<DifficultyPanel>(false,openOverCallback, EGameType.Line,oldLevelData.difficulty);
                            }
                        }
                        
                    });
                }
            }
        }

        public override void OnGameSuccess(float exp, bool isFirstPass)
        {
            BeginBottomAnimation(false);
            // The half-second delay lets the bottom animation start before the base success flow
            // runs.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                base.OnGameSuccess(exp, isFirstPass);
            });
        }
    }
}
