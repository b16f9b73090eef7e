/// <summary>
/// Abstract base for states that run inside a WEntityMachine.
/// </summary>
public abstract class WEntityState : WState
{
    public WEntityState(WEntityMachine machine) : base(machine)
    {
    }
}
