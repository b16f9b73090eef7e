/// <summary>
/// Pipe cell machine that registers one PipeEntityState after base states.
/// </summary>
public class PipeCellMachine : PipeEntityMachine
{
    public PipeCellMachine(WEntity entity) : base(entity)
    {
    }

    public override void Initialize()
    {
        base.Initialize();
        RegistState(new PipeEntityState(this));
    }
}
