/// <summary>
/// 相机状态机
/// </summary>
public class WCameraMachine : WStateMachine
{
    private WCamera _camera;

    public WCameraMachine(WCamera camera) : base()
    {
        _camera = camera;
    }

    public WCamera camera
    {
        get { return _camera; }
    }
}
