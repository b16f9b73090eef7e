/// <summary>
/// UI对象对象池
/// </summary>
using UnityEngine;

public class WUIEffectPool : WMultInstancePool
{
    /// <summary>
    /// Passes its pool name to the multi-instance base and adds no behaviour.
    /// </summary>
    public WUIEffectPool() : base("UI特效对象池")
    {

    }
}
