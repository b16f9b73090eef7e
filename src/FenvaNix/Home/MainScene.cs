/*
 * Shows the home screen: Enter hides the SDK banner ad, refreshes the shop ad button, opens
 * HomePanel for the current game type and plays audio 10001. DoClean closes HomePanel before the
 * base cleanup runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace FenvaNix
{
    public class MainScene : WScene
    {
        public MainScene()
        {

        }
        public override bool Enter(WSceneLoader loader)
        {
            // If the base Enter fails, none of the home setup runs.
            if (false == base.Enter(loader))
            {
                return false;
            }
			MagicSingleton<MagicSdk>.Instance.HideBanner();
            MyTools.RefreshShopAdBtnState();
            WEntry.instance.GetManager<WUIManager>().OpenPanel<HomePanel>(true, null, MyDefine.CurGameType);
            WEntry.instance.GetManager<WAudioManager>().Play(10001);
            return true;
        }
        public override void DoClean()
        {
            WEntry.instance.GetManager<WUIManager>().ClosePanel<HomePanel>(false, null);
            base.DoClean();
        }
    }
}
