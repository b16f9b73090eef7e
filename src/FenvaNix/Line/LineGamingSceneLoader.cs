/*
 * Adds to the base scene loader's other assets: preloads the line gaming panel, the medal panel
 * and the line_entity atlas.
 */
using DG.Tweening;
using UnityEngine;

namespace FenvaNix
{
    public class LineGamingSceneLoader : LineSceneLoader
    {
        public LineGamingSceneLoader() : base()
        {
        }
        protected override void LoadOtherAssets()
        {
            base.LoadOtherAssets();
            WEntry.instance.GetLogic<LineGamingPanel>().PreLoad(null);
            WEntry.instance.GetLogic<MedalPanel>().PreLoad(null);
            WEntry.instance.GetLogic<GameAtlasPool>().PreloadUGUIAtlas(EAtlasType.line_entity);
        }

    }
}
