/// <summary>
/// UI面板对象池
/// </summary>
public class WPanelPool : WMultInstancePool
{
    /// <summary>
    /// Adds no behaviour; WMultInstancePool does the work, given "Panel".
    /// </summary>
    public WPanelPool() : base("Panel")
    {
    }
}
