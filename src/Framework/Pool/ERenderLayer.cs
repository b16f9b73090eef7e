/// <summary>
/// RL_RenderObj takes its number from WDefine.Layer_Hide; pool group roots are set to it.
/// </summary>
public enum ERenderLayer
{
    /// <summary>
    /// 不被相机渲染的层，对象池资源放这里
    /// </summary>
    RL_RenderObj = WDefine.Layer_Hide,
}
