/// <summary>
/// Plain data holder; the constructor stores its arguments as given, with no checks for null or
/// range.
/// </summary>
public class PipeInfo
{
    /// <summary>
    /// 管道对象映射索引
    /// </summary>
    public int Index;

    /// <summary>
    /// 管道对象名称
    /// </summary>
    public string PipeName;

    /// <summary>
    /// 管道对象类型
    /// </summary>
    public PipeType PipeType;

    /// <summary>
    /// 管道对象信息的构造函数
    /// </summary>
    /// <param name="index">管道索引</param>
    /// <param name="pipeName">管道名</param>
    /// <param name="pipeType">管道类型</param>
    public PipeInfo(int index, string pipeName, PipeType pipeType)
    {
        Index = index;
        PipeName = pipeName;
        PipeType = pipeType;
    }
}
