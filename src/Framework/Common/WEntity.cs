/*
 * A scene entity whose display model is fetched from the pool it was given, either synchronously
 * or by callback, and then parented under the entity's own transform with position, rotation and
 * scale reset. Subclasses can supply a state machine through CreateMachine; the constructor builds
 * and initializes it, and DoUpdate ticks it each frame. DoDestroy shuts down the machine, hands
 * the loaded model back to the pool and then lets the base release the transform.
 */
using UnityEngine;

/// <summary>
/// 场景中的实体，显示模型从自己的对象池加载
/// </summary>
public class WEntity : WGameObject
{
    private GameObject _loadGameobject;
    private WEntityMachine _machine;

    public WEntity(WMultInstancePool pool, bool useAnimator = false, Transform parent = null)
        : base(pool, null)
    {
        if (parent != null)
        {
            transform.SetParent(parent, false);
        }
        // This virtual call runs inside the base part of construction, before any subclass
        // constructor body, so an override cannot rely on fields that the subclass constructor
        // sets.
        _machine = CreateMachine();
        if (_machine != null)
        {
            _machine.Initialize();
        }
    }

    public GameObject loadGameobject
    {
        get { return _loadGameobject; }
    }

    protected virtual WEntityMachine CreateMachine()
    {
        return null;
    }

    public void LoadGameObject(string path, bool isSync)
    {
        if (isSync)
        {
            OnGameObjectLoadBack(path, _pool.GetObjectSync<GameObject>(path), null);
        }
        else
        {
            _pool.GetObjectNoSync(path, OnGameObjectLoadBack);
        }
    }

    private void OnGameObjectLoadBack(string shortPath, Object asset, object[] args)
    {
        GameObject go = asset as GameObject;
        if (go == null)
        {
            return;
        }
        // A load that finishes after the entity was destroyed returns the model to the pool
        // instead of attaching it.
        if (isDestroyed)
        {
            _pool.RetrieveObject(go);
            return;
        }
        _loadGameobject = go;
        go.transform.SetParent(transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;
        InitGameObject();
    }

    protected virtual void InitGameObject()
    {
    }

    protected virtual void CleanGameObject()
    {
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_machine != null)
        {
            _machine.DoUpdate();
        }
    }

    public override void DoDestroy()
    {
        if (_machine != null)
        {
            _machine.DoDestroy();
        }
        _machine = null;
        if (_loadGameobject != null)
        {
            // CleanGameObject runs while the model is still attached, before it goes back to the
            // pool.
            CleanGameObject();
            _pool.RetrieveObject(_loadGameobject);
        }
        _loadGameobject = null;
        base.DoDestroy();
    }
}
