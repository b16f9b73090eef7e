/// <summary>
/// Plain entity state for pipes, adding nothing to WEntityState.
/// </summary>
public class PipeEntityState : WEntityState
{
    public PipeEntityState(WEntityMachine machine) : base(machine)
    {
    }
}
