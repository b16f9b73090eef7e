/// <summary>
/// 实体状态
/// </summary>
public abstract class WEntityState : WState
{
    public WEntityState(WEntityMachine machine) : base(machine)
    {
    }
}
