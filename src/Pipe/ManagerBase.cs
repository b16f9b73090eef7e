/// <summary>
/// Base for scene managers: it keeps the scene and requires update and cleanup methods.
/// </summary>
public abstract class ManagerBase
{
    protected WScene _curScene;
    public abstract void DoUpdate();

    public abstract void DoClean();

    public ManagerBase(WScene scene)
    {
        _curScene = scene;
    }
}
