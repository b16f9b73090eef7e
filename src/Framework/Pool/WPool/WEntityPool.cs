using UnityEngine;

/// <summary>
/// 实体对象池
/// </summary>
public class WEntityPool : WMultInstancePool
{
    /// <summary>
    /// Adds no behaviour; WMultInstancePool does the work, given "Entity".
    /// </summary>
    public WEntityPool() : base("Entity")
    {

    }
}
