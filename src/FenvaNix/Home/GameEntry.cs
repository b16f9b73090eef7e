/*
 * Starts the game: it fixes frame-rate and physics-layer rules, registers the managers, supplies
 * GameMachine, and after asset updating starts analytics and enters a launch loading state that
 * chains into gameplay.
 */
using GameAnalyticsSDK;
using UnityEngine;

namespace FenvaNix
{
    public class GameEntry : WEntry
    {
        protected override void Start()
        {
            //未开启垂直同步时锁定帧率
            if (QualitySettings.vSyncCount == 0)
            {
                Application.targetFrameRate = 60;
            }

            //关闭所有层之间的碰撞
            for (int layerA = 0; layerA < 32; layerA++)
            {
                // Together the loops cover all 32x32 layer pairs in both 2D and 3D physics; the UI
                // re-enable below must come after them or it would be switched off again.
                for (int layerB = 0; layerB < 32; layerB++)
                {
                    Physics2D.IgnoreLayerCollision(layerA, layerB, true);
                    Physics.IgnoreLayerCollision(layerA, layerB, true);
                }
            }

            //只保留UI层之间的2D碰撞
            Physics2D.IgnoreLayerCollision(WDefine.Layer_UI, WDefine.Layer_UI, false);
            base.Start();
        }

        protected override void AddAllManager()
        {
            base.AddAllManager();
            AddManager<WLoadManager>();
            AddManager<WCallBackManager>();
            AddManager<GamePoolManager>();
            AddManager<WAudioManager>();
            AddManager<UIManager>();
            AddManager<SceneLoaderManager>();
            AddManager<SceneManager>();
        }

        protected override WGameMachine CreateGameMachine()
        {
            return new GameMachine();
        }

        protected override void OnAssetsUpdateComplete(bool hasFullAsset)
        {
            base.OnAssetsUpdateComplete(hasFullAsset);
            GameAnalytics.Initialize();

            // gamingArgs is built first because launchArgs carries it as its next step:
            // LaunchLoader runs in WLoadingState, then MainSceneLoader runs with MainScene and
            // WDefine.EmptySceneID before GamingState is entered.
            var gamingArgs = new LoadingStateArgs(WEntry.instance.GetLogic<MainSceneLoader>(),
                new object[] { WEntry.instance.GetLogic<MainScene>(), WDefine.EmptySceneID }, typeof(GamingState), null, null);
            var launchArgs = new LoadingStateArgs(WEntry.instance.GetLogic<LaunchLoader>(), null,
                typeof(WLoadingState), gamingArgs, null);
            gameMachine.Enter<WLoadingState>(launchArgs);
        }
    }
}
