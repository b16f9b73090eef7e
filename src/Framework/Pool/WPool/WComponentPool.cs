/// <summary>
/// 组件对象池
/// </summary>
public class WComponentPool : WMultInstancePool
{
    /// <summary>
    /// Adds no behaviour; WMultInstancePool does the work, given "Component".
    /// </summary>
    public WComponentPool() : base("Component")
    {

    }
}
