/*
 * Tangram version of the gaming panel. It caches the TangramGamingScene in DoStart and routes the
 * menu, undo, hint, back and success actions to it. A guide-mode flag set by OnSelectMap blocks
 * undo and hint during the tutorial.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace FenvaNix
{
    public class TangramGamingPanel : GamingPanel
    {       
        private TangramGamingScene _curScene;

        private bool _bIsGuideMode=false;

        public TangramGamingPanel() : base("colorfill_gaming_panel")
        {

        }

        public override void DoStart()
        {
            base.DoStart();

            _curScene = WEntry.instance.GetManager<SceneManager>().GetLogic<TangramGamingScene>();
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
        }    

        protected override void OnClickButtonMenu()
        {
            base.OnClickButtonMenu();
            WEntry.instance.GetManager<UIManager>().OpenPanel<OptionPanel>(false,null,_curScene.CurGameType);
            
            WEntry.instance.GetManager<UIManager>().GetPanel<TangramMainPanel>().ShowAllTangramWithDepth(false);
        }

        protected override void OnClickButtonBackStep()
        {           
            // The base handling runs even in guide mode; only the scene's undo is skipped.
            base.OnClickButtonBackStep();

            if (_bIsGuideMode)
            {
                return;
            }

            _curScene.OnBackStep();
        }

        protected override void OnClickButtonPrompt()
        {
            if (_bIsGuideMode)
            {
                return;
            }

            // A hint needs coin of at least TIP_COST_COIN and an unsolved level; when it returns
            // here, base is not called, so nothing else happens. With coin equal to the cost, the
            // hint goes through and coin ends at 0.
            if (Singleton<PlayerInfoData>.Instance.coin<MyDefine.TIP_COST_COIN ||_curScene.BIsSuccess)
            {
                return;
            }

            base.OnClickButtonPrompt();
            Singleton<PlayerInfoData>.Instance.coin -= MyDefine.TIP_COST_COIN;
            RefreshGold(Singleton<PlayerInfoData>.Instance.coin, true);
            _curScene.OnTip();                  
        }


        protected override void OnClickButtonBack()
        {
            base.OnClickButtonBack();

            WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
            // The panel is closed through UIManager before the scene goes back to level select.
            _curScene.OnBackSelectLevel();
        }   


        public void OnSelectMap(int diff,int level,bool bIsTangramGuide)
        {
            UpdateEDifficulty(MyDefine.CurGameMode, diff, level);

            _bIsGuideMode = bIsTangramGuide;
        }

        public override void OnGameSuccess(float exp, bool isFirstPass)
        {
            BeginBottomAnimation(false);
            // The bottom bar animates first; the shared success handling starts 0.5 seconds later
            // through a DOTween delayed call.
            DOVirtual.DelayedCall(0.5f, () => base.OnGameSuccess(exp,isFirstPass));
        }

        
    }
}
