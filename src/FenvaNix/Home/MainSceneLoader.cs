/*
 * Extends the main scene's asset load: after the base assets, it preloads the widgets UGUI atlas
 * and pooled UI components for the level, medal and item icon entries.
 */
using DG.Tweening;
using UnityEngine;
namespace FenvaNix
{
    public class MainSceneLoader : WSceneLoader
    {
        #region 构造
        public MainSceneLoader() : base()
        {
        }
        #endregion

        #region 重载

        //加载其他资源
        protected override void LoadOtherAssets()
        {
            base.LoadOtherAssets();
            WEntry.instance.GetLogic<GameAtlasPool>().PreloadUGUIAtlas(EAtlasType.widgets);
            // The loop runs five times (i from 1 to 5). The level and medal Preload calls, with
            // counts 100 and 5, are each made five times, while the item icon preload below is
            // made once with count 1.
            for (int i = 1; i <= 5; i++)
            {
                WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath("level_component", UIAssetType.Component), 100);
                WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath("medal_component", UIAssetType.Component), 5);
            }

            WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath("item_icon_component", UIAssetType.Component), 1);
        }
        #endregion


    }
}
