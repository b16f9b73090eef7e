/*
 * Sets up the game's pool manager: after the base initialization it registers twelve pool logics,
 * one per asset kind, using the GameAtlasPool subclass for atlases. MyTools later reaches
 * WSheetDataPool through WEntry.instance.GetLogic.
 */
namespace FenvaNix
{

    /// <summary>
    /// 游戏的资源池管理器，负责管理游戏中所有项目 拓展自 池管理器
    /// </summary>
    public class GamePoolManager : WPoolManager
    {

        /// <summary>
        /// 覆盖父类的init方法,处理资源池内的初始化
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs before any pool is added.
            base.Initialize();

            //添加声音池类，用来处理游戏中产生的各种声音
            this.AddLogic<WAudioPool>();
            //添加通用的组件池类
            this.AddLogic<WComponentPool>();
            //添加图集池类
            this.AddLogic<GameAtlasPool>();
            //添加面板池类
            this.AddLogic<WPanelPool>();
            //添加实体池类
            this.AddLogic<WEntityPool>();
            //添加特效池类
            this.AddLogic<WEffectPool>();
            //添加UI特效池类
            this.AddLogic<WUIEffectPool>();
            //添加资源配置池类
            this.AddLogic<WMainfestPool>();
            //添加贴图池类
            this.AddLogic<WTexturePool>();
            //添加配置表池类
            this.AddLogic<WSheetDataPool>();
            //添加着色器池类
            this.AddLogic<WShaderPool>();
            //添加游戏对象池类
            this.AddLogic<WGameObjectPool>();
        }
    }
}
