/*
 * Holds one WLogic instance per type in a dictionary and forwards each frame hook to all of them;
 * derived managers register their logics with AddLogic in Initialize. A lookup tries the exact
 * type first, then falls back to the first registered type that derives from the requested one.
 * DoClean resets chosen logics for reuse, while DoDestroy destroys all of them and empties the
 * dictionary.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 管理器基类，持有并驱动一组逻辑
/// </summary>
public abstract class WLogicManager
{
    protected Dictionary<Type, WLogic> _logicDict = new Dictionary<Type, WLogic>();

    public virtual void Initialize()
    {
    }

    protected void AddLogic<T>() where T : WLogic, new()
    {
        // Dictionary.Add throws if the same type is registered twice.
        _logicDict.Add(typeof(T), new T());
    }

    public T GetLogic<T>() where T : WLogic
    {
        return GetLogic(typeof(T)) as T;
    }

    public WLogic GetLogic(Type t)
    {
        WLogic logic = null;
        if (_logicDict.TryGetValue(t, out logic))
        {
            return logic;
        }
        // For a base type, this returns whichever derived logic the dictionary enumerates first.
        foreach (KeyValuePair<Type, WLogic> kv in _logicDict)
        {
            if (kv.Key.IsSubclassOf(t))
            {
                return kv.Value;
            }
        }
        return null;
    }

    public virtual void DoUpdate()
    {
        foreach (WLogic logic in _logicDict.Values)
        {
            logic.DoUpdate();
        }
    }

    public virtual void DoFixedUpdate()
    {
        foreach (WLogic logic in _logicDict.Values)
        {
            logic.DoFixedUpdate();
        }
    }

    public virtual void DoLateUpdate()
    {
        foreach (WLogic logic in _logicDict.Values)
        {
            logic.DoLateUpdate();
        }
    }

    public virtual void DoOnGUI()
    {
        foreach (WLogic logic in _logicDict.Values)
        {
            logic.DoOnGUI();
        }
    }

    public virtual void DoOnDrawGizmos()
    {
        foreach (WLogic logic in _logicDict.Values)
        {
            logic.DoOnDrawGizmos();
        }
    }

    /// <summary>
    /// 清理逻辑
    /// </summary>
    /// <param name="types">要清理的逻辑类型，null 为全部</param>
    /// <param name="except">为true时清理 types 之外的逻辑</param>
    public virtual void DoClean(Type[] types = null, bool except = false)
    {
        foreach (KeyValuePair<Type, WLogic> kv in _logicDict)
        {
            // A logic is cleaned when types is null, or when its presence in types differs from
            // except. Example: with types {A}, except false cleans only A, and except true cleans
            // all but A.
            if (types == null || (Array.IndexOf(types, kv.Key) != -1) != except)
            {
                kv.Value.DoClean();
            }
        }
    }

    public virtual void DoDestroy()
    {
        foreach (WLogic logic in _logicDict.Values)
        {
            logic.DoDestroy();
        }
        _logicDict.Clear();
    }
}
