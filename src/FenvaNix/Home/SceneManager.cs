/*
 * Registers the main scene and the three puzzle gaming scenes after the base initialization.
 */
using UnityEngine;

namespace FenvaNix
{
    public class SceneManager : WSceneManager
    {
        public SceneManager()
        {

        }
        public override void Initialize()
        {
            base.Initialize();
            AddLogic<MainScene>();
            AddLogic<LineGamingScene>();
            AddLogic<PipeGamingScene>();
            AddLogic<TangramGamingScene>();
        }
    }
}
