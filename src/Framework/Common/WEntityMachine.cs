/// <summary>
/// A WStateMachine subclass constructed for one WEntity through the base constructor.
/// </summary>
public class WEntityMachine : WStateMachine
{
    public WEntityMachine(WEntity entity) : base()
    {
    }
}
