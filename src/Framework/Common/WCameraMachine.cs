/// <summary>
/// A WStateMachine subclass built for a WCamera through the base constructor.
/// </summary>
public class WCameraMachine : WStateMachine
{
    public WCameraMachine(WCamera camera) : base()
    {
    }
}
