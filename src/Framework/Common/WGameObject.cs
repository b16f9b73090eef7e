/*
 * Wraps a Transform for a scene object: either the one passed in, or an empty node fetched from
 * the shared WGameObjectPool with an empty path. On DoDestroy only a pooled node goes back to that
 * pool; a specified transform is left to whoever owns it.
 */
using UnityEngine;

/// <summary>
/// 场景中的对象，由场景驱动帧函数
/// 没有指定 Transform 时从通用对象池取一个空节点
/// </summary>
public class WGameObject : WLogic
{
    protected WMultInstancePool _pool;
    private Transform _specifyTransfram;
    private Transform _transform;

    public WGameObject(WMultInstancePool pool, Transform specifyTransfram)
    {
        _pool = pool;
        _specifyTransfram = specifyTransfram;
        if (_specifyTransfram != null)
        {
            _transform = _specifyTransfram;
        }
        else
        {
            _transform = WEntry.instance.GetLogic<WGameObjectPool>().GetObjectSync<GameObject>(string.Empty).transform;
        }
    }

    public Transform specifyTransfram
    {
        get { return _specifyTransfram; }
    }

    public Transform transform
    {
        get { return _transform; }
    }

    public virtual string name
    {
        get { return _transform.name; }
        set { _transform.name = value; }
    }

    public override void DoDestroy()
    {
        if (_specifyTransfram == null)
        {
            WEntry.instance.GetLogic<WGameObjectPool>().RetrieveObject(_transform.gameObject);
        }
        base.DoDestroy();
    }
}
