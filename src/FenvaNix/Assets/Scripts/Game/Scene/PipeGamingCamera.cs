namespace FenvaNix
{
    /// <summary>
    /// 管道关卡的相机
    /// </summary>
    public class PipeGamingCamera : WCamera
    {
    }
}
