/// <summary>
/// 特效对象池
/// </summary>
public class WEffectPool : WMultInstancePool
{
    /// <summary>
    /// Adds no behaviour; WMultInstancePool does the work, given "Effect".
    /// </summary>
    public WEffectPool() : base("Effect")
    {

    }
}
