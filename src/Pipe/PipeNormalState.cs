/// <summary>
/// Pipe state subclass that adds nothing beyond PipeEntityState's constructor.
/// </summary>
public class PipeNormalState : PipeEntityState
{
    public PipeNormalState(WEntityMachine machine) : base(machine)
    {
    }
}
