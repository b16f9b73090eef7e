/// <summary>
/// 逻辑基类，由管理器驱动帧函数
/// </summary>
public abstract class WLogic
{
    /// <summary>
    /// Only DoDestroy sets this, and nothing here clears it, so a destroyed logic stays flagged.
    /// </summary>
    private bool _isDestroyed;

    public bool isDestroyed
    {
        get { return _isDestroyed; }
    }

    /// <summary>
    /// The frame hooks are empty by default, so subclasses override only the ones they need.
    /// </summary>
    public virtual void DoUpdate()
    {
    }

    public virtual void DoFixedUpdate()
    {
    }

    public virtual void DoLateUpdate()
    {
    }

    public virtual void DoOnGUI()
    {
    }

    public virtual void DoOnDrawGizmos()
    {
    }

    /// <summary>
    /// 清理运行时内容，对象仍可复用
    /// </summary>
    public virtual void DoClean()
    {
    }

    /// <summary>
    /// 销毁，之后不再使用
    /// </summary>
    public virtual void DoDestroy()
    {
        _isDestroyed = true;
    }
}
