/*
 *  场景基类，处理逻辑更新
 **/
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// WScene is a logic object that keeps the game objects handed to it, grouped by exact runtime
/// type, and drives their per-frame calls type by type in the order each type was first added.
/// </summary>
public class WScene : WLogic
{
    /// <summary>
    /// Set only by a successful Enter and read back through sceneLoader.
    /// </summary>
    private WSceneLoader _sceneLoader;

    public event System.Action<WGameObject> onAddWGameObject;
    public event System.Action<WGameObject> onRemoveWGameObject;

    /// <summary>
    /// Scratch reference that each loop reuses for the current type's list; it carries nothing from
    /// one call to the next.
    /// </summary>
    private List<WGameObject> _tempGameObjectList;
    /// <summary>
    /// Maps each exact runtime type to its objects; _gameObjectTypeList holds the same keys and
    /// fixes the iteration order, so the two are always changed together.
    /// </summary>
    private Dictionary<System.Type, List<WGameObject>> _type2GameObjectListDict = new Dictionary<System.Type, List<WGameObject>>();

    private List<System.Type> _gameObjectTypeList = new List<System.Type>();

    public WSceneLoader sceneLoader
    {
        get { return _sceneLoader; }
    }

    public Dictionary<System.Type, List<WGameObject>> type2GameObjectListDict
    {
        get { return _type2GameObjectListDict; }
    }

    public List<System.Type> gameObjectTypeList
    {
        get { return _gameObjectTypeList; }
    }

    /// <summary>
    /// A null loader returns false and keeps the previously stored loader; WSceneManager uses this
    /// result to decide whether the scene switch stands.
    /// </summary>
    public virtual bool Enter(WSceneLoader loader)
    {
        if (loader != null)
        {
            _sceneLoader = loader;
            Debug.Log("成功进入 " + this.GetType().ToString());
            return true;
        }

        return false;
    }

    //内置方法
    public override void DoUpdate()
    {
        base.DoUpdate();
        // imax is cached once, which is why it is decremented by hand when a type is dropped
        // further down.
        for (int i = 0, imax = _gameObjectTypeList.Count; i < imax; ++i)
        {
            _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
            for (int j = 0, jmax = _tempGameObjectList.Count; j < jmax; j++)
            {
                // Destroyed objects are pruned only here; the fixed, late and GUI loops just skip
                // them. Stepping j and jmax back stops the next item being skipped: in [a,
                // b(destroyed), c], removing b at j=1 shifts c to index 1, and --j makes the loop
                // visit index 1 again.
                if (_tempGameObjectList[j].isDestroyed == true)
                {
                    _tempGameObjectList.RemoveAt(j);
                    --j;
                    --jmax;
                    continue;
                }

                _tempGameObjectList[j].DoUpdate();
            }
            // A type whose list is now empty is dropped from both collections. This covers objects
            // destroyed here and objects taken out by RemoveGameObject. Re-adding that type later
            // appends it at the end of the order.
            if (_tempGameObjectList.Count == 0)
            {
                _type2GameObjectListDict.Remove(_gameObjectTypeList[i]);
                _gameObjectTypeList.RemoveAt(i);
                --i;
                --imax;
            }
        }
    }
    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        for (int i = 0, imax = _gameObjectTypeList.Count; i < imax; ++i)
        {
            _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
            for (int j = 0, jmax = _tempGameObjectList.Count; j < jmax; j++)
            {
                if (_tempGameObjectList[j].isDestroyed == false)
                {
                    _tempGameObjectList[j].DoFixedUpdate();
                }
            }
        }
    }
    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        for (int i = 0, imax = _gameObjectTypeList.Count; i < imax; ++i)
        {
            _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
            for (int j = 0, jmax = _tempGameObjectList.Count; j < jmax; j++)
            {
                if (_tempGameObjectList[j].isDestroyed == false)
                {
                    _tempGameObjectList[j].DoLateUpdate();
                }
            }
        }
    }
    public override void DoOnGUI()
    {
        base.DoOnGUI();
        for (int i = 0, imax = _gameObjectTypeList.Count; i < imax; ++i)
        {
            _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
            for (int j = 0, jmax = _tempGameObjectList.Count; j < jmax; j++)
            {
                if (_tempGameObjectList[j].isDestroyed == false)
                {
                    _tempGameObjectList[j].DoOnGUI();
                }
            }
        }
    }
    /// <summary>
    /// Calls DoDestroy on every object not yet destroyed, then empties both collections before the
    /// base cleanup runs; already destroyed objects are simply dropped.
    /// </summary>
    public override void DoClean()
    {
        for (int i = 0, imax = _gameObjectTypeList.Count; i < imax; ++i)
        {
            _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
            for (int j = 0, jmax = _tempGameObjectList.Count; j < jmax; j++)
            {
                if (_tempGameObjectList[j].isDestroyed == false)
                {
                    _tempGameObjectList[j].DoDestroy();
                }
            }
        }
        _gameObjectTypeList.Clear();
        _type2GameObjectListDict.Clear();
        base.DoClean();
    }

    /**
     * 外部方法
     * **/
    public bool AddGameObject(WGameObject obj)
    {
        // Null returns false. A duplicate returns true but is neither added twice nor announced
        // again through onAddWGameObject.
        if (obj != null)
        {
            System.Type type = obj.GetType();
            // The key is the exact runtime type, so a subclass gets its own list separate from its
            // base type.
            if (_type2GameObjectListDict.ContainsKey(type) == false)
            {
                _type2GameObjectListDict.Add(type, new List<WGameObject>());
            }
            if (_gameObjectTypeList.Contains(type) == false)
            {
                _gameObjectTypeList.Add(type);
            }
            if (_type2GameObjectListDict[type].Contains(obj) == false)
            {
                _type2GameObjectListDict[type].Add(obj);
                if (onAddWGameObject != null)
                {
                    onAddWGameObject(obj);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the object only from its list; the type stays registered until DoUpdate finds the
    /// list empty. An unknown type or object returns quietly, and onRemoveWGameObject fires only
    /// after an actual removal.
    /// </summary>
    public void RemoveGameObject(WGameObject obj)
    {
        if (obj != null)
        {
            System.Type type = obj.GetType();
            if (_gameObjectTypeList.Contains(type) == false)
            {
                return;
            }
            if (_type2GameObjectListDict[type].Contains(obj) == false)
            {
                return;
            }
            _type2GameObjectListDict[type].Remove(obj);
            if (onRemoveWGameObject != null)
            {
                onRemoveWGameObject(obj);
            }
        }
    }
}
