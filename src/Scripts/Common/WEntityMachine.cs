/// <summary>
/// 实体状态机
/// </summary>
public class WEntityMachine : WStateMachine
{
    private WEntity _entity;

    public WEntityMachine(WEntity entity) : base()
    {
        _entity = entity;
    }

    public WEntity entity
    {
        get { return _entity; }
    }
}
