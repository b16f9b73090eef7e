/// <summary>
/// 音频对象池
/// </summary>
public class WAudioPool : WNoneInstancePool
{
    /// <summary>
    /// Adds no behaviour; WNoneInstancePool does the work, given the string "Audio".
    /// </summary>
    public WAudioPool()
        : base("Audio")
    {
    }

}
