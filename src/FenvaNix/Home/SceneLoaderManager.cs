/*
 * Registers the launch loader, the main scene loader and the loader for each of the three puzzle
 * scenes once the base manager has initialized.
 */
namespace FenvaNix
{
    public class SceneLoaderManager : WSceneLoaderManager
    {
        public SceneLoaderManager()
        {

        }
        public override void Initialize()
        {
            base.Initialize();
            AddLogic<LaunchLoader>();
            AddLogic<MainSceneLoader>();
            AddLogic<LineGamingSceneLoader>();
            AddLogic<PipeGamingSceneLoader>();
            AddLogic<TangramGamingSceneLoader>();
        }
    }
}
