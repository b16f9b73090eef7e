/*
 * Keeps registered states keyed by their runtime type. At most one trunk state runs at a time,
 * alongside a list of branch states. Enter and Leave look a state up by type, where a registered
 * subclass also matches. The state's own Merge, Enter and Leave decide whether a switch happens,
 * and successful switches are queued for the onEnterState and onLeaveState events. Each tick
 * forwards the update calls to states in the Doing phase and leaves states that report Complete or
 * Break. A failed Enter that carries an onComplete callback reports false through WCallBackManager
 * on a later tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class WStateMachine:WLogicManager
{
    /// <summary>
    /// Raised from DoUpdate for each entry queued by Enter, in the order the entries were queued.
    /// </summary>
    public event Action<Type> onEnterState;
    /// <summary>
    /// Raised at once when Enter replaces the trunk state; otherwise raised from DoUpdate for
    /// entries queued by Leave.
    /// </summary>
    public event Action<Type> onLeaveState;

    /// <summary>
    /// The arguments are ignored.
    /// </summary>
    public WStateMachine(params object[] args)
    {
    }

    private List<Type> _enterStateHistory = new List<Type>();

    private List<Type> _leaveStateHistory = new List<Type>();

    /// <summary>
    /// Keys are each registered state's runtime type.
    /// </summary>
    private Dictionary<Type, WState> _type2StateDict = new Dictionary<Type, WState>();
    /// <summary>
    /// 主状态,与 _branchStates 主状态不会重复
    /// </summary>
    protected WState _currentTrunkState;

    /// <summary>
    /// Enter keeps each state instance in this list at most once.
    /// </summary>
    protected List<WState> _branchStates = new List<WState>();

    /// <summary>
    /// Returns the live dictionary, so changes made by callers affect later lookups.
    /// </summary>
    public Dictionary<Type, WState> type2StateDict
    {
        get { return _type2StateDict; }
    }

    public WState currentTrunkState
    {
        get { return _currentTrunkState; }
    }

    public List<WState> branchStates
    {
        get { return _branchStates; }
    }

    /// <summary>
    /// Before adding the new state, removes the first registered key that is the same type or a
    /// base type. For example, registering a subclass of a registered type B replaces B.
    /// </summary>
    protected void RegistState(WState state)
    {
        if (state != null)
        {
            Type targetKey = state.GetType();

            Type repateStateKey = null;

            foreach (KeyValuePair<Type, WState> kv in _type2StateDict)
            {
                if (targetKey == kv.Key || targetKey.IsSubclassOf(kv.Key))
                {
                    repateStateKey = kv.Key;
                    break;
                }
            }

            if (repateStateKey != null)
            {
                _type2StateDict.Remove(repateStateKey);
            }

            _type2StateDict.Add(targetKey, state);

        }else
        {
            Debug.LogWarning("无法注册Null state ……");
        }
    }
    /// <summary>
    /// 反注册指定类型 状态
    /// </summary>
    protected void DeRegistState<T>() where T : WState
    {
        // When no registered state matches T, GetState returns null and nothing is removed.
        DeRegistState(GetState<T>());
    }
    /// <summary>
    /// 反注册指定 状态(遍历状态池,删除所有同类型状态)
    /// </summary>
    /// <param name="state"></param>
    protected void DeRegistState(WState state)
    {
        if (state != null)
        {
            Type stateType = state.GetType();

            List<Type> targetKeyList = new List<Type>();

            //查询待删除状态
            foreach (KeyValuePair<Type, WState> kv in _type2StateDict)
            {
                // Unlike RegistState, this matches the state's type and its subclasses, not its
                // base types.
                if (stateType == kv.Key || kv.Key.IsSubclassOf(stateType))
                {
                    targetKeyList.Add(kv.Key);
                }
            }

            //删除符合条件的状态
            foreach (Type key in targetKeyList)
            {
                _type2StateDict.Remove(key);
            }

        }
    }
    /// <summary>
    /// 进入指定的状态
    /// </summary>
    /// <param name="targetType"></param>
    /// <param name="stateArgs"></param>
    /// <returns></returns>
    public virtual bool Enter(Type targetType,StateArgs stateArgs = null)
    {
        bool isFail = false;

        // GetState also matches subclasses, so Enter(typeof(Base)) can enter a registered subclass
        // of Base.
        WState enterState = GetState(targetType);

        if (enterState != null)
        {
            //进入主状态
            if (enterState.stateLevel == EStateLevel.Trunk)
            {
                //已经进入状态,则将进入参数融合到本状态,瞬间完成
                if (_currentTrunkState == enterState && _currentTrunkState.Merge(stateArgs))
                {
                    return true;
                }

                //主状态当前轨头状态
                WState currentState = _currentTrunkState;

                //如果能够离开当前状态
                if (_currentTrunkState == null || _currentTrunkState.Leave(enterState))
                {
                    //先让currentTrunkState 等于空
                    _currentTrunkState = null;

                    //已经离开状态
                    if (currentState != null && this.onLeaveState != null)
                    {
                        // The leave event fires immediately here and is not added to the leave
                        // history.
                        this.onLeaveState.Invoke(currentState.GetType());
                    }

                    //如果可以进入指定状态
                    if (enterState.Enter(currentState,stateArgs))
                    {
                        // The trunk is set only if the new state accepts. If it refuses, the
                        // previous state has already left and the trunk stays null, and because
                        // isFail stays false no onComplete(false) is scheduled.
                        _currentTrunkState = enterState;

                        _enterStateHistory.Add(this._currentTrunkState.GetType());

                        return true;
                    }
                }else
                {
                    //不能离开当前的状态
                    isFail = true;
                }

            }else
            {
                //进入支状态

                //已经进入状态,则将进入参数融合到本状态,瞬间完成
                if (_branchStates.Contains(enterState) && enterState.Merge(stateArgs))
                {
                    // An active branch state that accepts the merged arguments counts as entered
                    // without leaving or entering.
                    return true;
                }

                //可以进入指定状态
                bool canIn = true;

                if (_branchStates.Contains(enterState))
                {
                    //由于是一个已经进入的状态,能够离开本状态,先退出本状态
                    if (enterState.Leave())
                    {
                        // Removed so that the Enter below can add the state again without creating
                        // a duplicate entry; no leave event is queued for this step.
                        this._branchStates.Remove(enterState);
                    }else
                    {
                        canIn = false;
                    }
                }
                if (canIn)
                {
                    //进入本状态
                    if (enterState.Enter(null,stateArgs))
                    {
                        // Branch states are entered with no previous state, because they do not
                        // replace one another.
                        this._branchStates.Add(enterState);

                        this._enterStateHistory.Add(enterState.GetType());

                        return true;
                    }
                }else
                {
                    //无法进入本状态
                    isFail = true;
                }
            }

        }else
        {
            // No registered state matches targetType, either exactly or as a subclass.
            isFail = true;

            Debug.LogWarning("进入一个未注册的状态!");
        }

        //下个循环调用 回调
        if (isFail && stateArgs != null && stateArgs.onComplete != null)
        {
            // A delay of 0 makes the WCallBackManager run this on its next DoUpdate, never during
            // this call. Successful entries do not invoke onComplete here.
            WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0, (objs) =>
            {
                stateArgs.onComplete(false); 

            });
        }

        return false;
    }

    public virtual bool Enter<T>(StateArgs stateArgs = null) where T : WState
    {
        Type targetType = typeof(T);

        return Enter(targetType, stateArgs);
    }


    /// <summary>
    /// 离开指定类型的状态
    /// </summary>
    /// <param name="targetType"></param>
    /// <returns></returns>
    public virtual bool Leave(Type targetType)
    {
        //判断主轨状态
        if (_currentTrunkState != null && _currentTrunkState.GetType() == targetType)
        {
            // The trunk matches only by exact type. If the trunk matches but refuses to leave,
            // branch states are not checked and the method returns false.
            if (_currentTrunkState.Leave())
            {
                this._leaveStateHistory.Add(targetType);

                // With the trunk empty, DoUpdate calls WhileTrunkStateIsNull on each tick until a
                // new trunk is entered.
                _currentTrunkState = null;

                return true;
            }

        }else
        {
            //遍历支线状态
            Type stateType = null;

            // Branch states match by exact type or subclass. A matching state that refuses is
            // skipped, and the first one that agrees to leave is removed.
            for (int i = 0, max = this._branchStates.Count; i < max; i++)
            {
                stateType = this._branchStates[i].GetType();

                if (stateType == targetType || stateType.IsSubclassOf(targetType))
                {
                    if (_branchStates[i].Leave())
                    {
                        // Queues the requested type, which may be a base type of the state that
                        // actually left.
                        this._leaveStateHistory.Add(targetType);

                        this._branchStates.RemoveAt(i);

                        return true;
                    }
                }
            }
            
        }

        return false;
    }

    /// <summary>
    /// 离开指定类型的状态
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public virtual bool Leave<T>() where T : WState
    {
        Type targetType = typeof(T);

        return Leave(targetType);
    }

    /// <summary>
    /// Hook called at the end of every DoUpdate while no trunk state is set; it is empty by
    /// default.
    /// </summary>
    protected virtual void WhileTrunkStateIsNull()
    {
        
    }
    /// <summary>
    /// 查询状态
    /// </summary>
    /// <param name="targetType"></param>
    /// <returns></returns>
    public WState GetState(Type targetType)
    {
        if (targetType == null)
        {
            return null;
        }

        // When several registered keys equal targetType or derive from it, the first one in
        // dictionary enumeration order wins.
        foreach (KeyValuePair<Type, WState> kv in _type2StateDict)
        {
            if (kv.Key == targetType || kv.Key.IsSubclassOf(targetType))
            {
                return kv.Value;
            }
        }

        return null;
    }
    /// <summary>
    /// 查询状态
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetState<T>() where T : WState
    {
        return GetState(typeof(T)) as T;
    }

    /// <summary>
    /// True when the trunk or any branch state is of type T or a subclass of it.
    /// </summary>
    public bool isInState<T>() where T : WState
    {
        
        Type targetType = typeof(T);

        Type currentedType = (_currentTrunkState != null) ? _currentTrunkState.GetType() : null;

        if (currentedType == targetType || (currentedType != null && currentedType.IsSubclassOf(targetType)))
        {
            return true;
        }

        foreach (WState state in _branchStates)
        {
            currentedType = state.GetType();

            if (currentedType == targetType || currentedType.IsSubclassOf(targetType))
            {
                return true;
            }
        }

        return false;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // Handlers that call Enter append to the list, and those new entries are drained in this
        // same loop.
        while (_enterStateHistory.Count != 0)
        {
            if (this.onEnterState != null)
            {
                this.onEnterState(this._enterStateHistory[0]);
            }
            this._enterStateHistory.RemoveAt(0);
        }

        while (_leaveStateHistory.Count != 0)
        {
            if (this.onLeaveState != null)
            {
                this.onLeaveState(this._leaveStateHistory[0]);
            }

            this._leaveStateHistory.RemoveAt(0);
        }

        if (this._currentTrunkState != null)
        {
            if (this._currentTrunkState.statePhase == EStatePhase.Complete || this._currentTrunkState.statePhase == EStatePhase.Break)
            {
                // Leave queues the type in the leave history, so the event arrives on the next
                // tick. If the state refuses to leave, it stays in place and is checked again next
                // tick.
                Leave(this._currentTrunkState.GetType());
            }else if (this._currentTrunkState.statePhase == EStatePhase.Doing)
            {
                this._currentTrunkState.DoUpdate();
            }
        }

        //遍历BranchStates
        for (int i = 0,max = this._branchStates.Count; i < max; i++)
        {
            // Steps back one index when the list has shrunk. Example: with [A, B], A completes at
            // i = 0 and is removed; at i = 1, max 2 is greater than 1, so i becomes 0 and B is
            // still processed.
            if (max > this._branchStates.Count)
            {
                i--;
            }
            // Refreshing max also picks up branch states added during the loop in this same tick.
            max = this._branchStates.Count;

            if (this._branchStates[i].statePhase == EStatePhase.Complete || this._branchStates[i].statePhase == EStatePhase.Break)
            {
                Leave(this._branchStates[i].GetType());
            }else if (this._branchStates[i].statePhase == EStatePhase.Doing)
            {
                this._branchStates[i].DoUpdate();
            }
        }

        //需要保持一个主状态,这个词可以删除
        if (this._currentTrunkState == null)
        {
            WhileTrunkStateIsNull();
        }
    }

    /// <summary>
    /// Only Doing states get this call; Complete and Break states are left only in DoUpdate.
    /// </summary>
    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();

        if (this._currentTrunkState != null)
        {
            if (this._currentTrunkState.statePhase == EStatePhase.Doing)
            {
                this._currentTrunkState.DoFixedUpdate();
            }
        }

        //遍历BranchStates
        for (int i = 0, max = this._branchStates.Count; i < max; i++)
        {
            // Same index correction as in DoUpdate, in case a state's handler removed branch
            // states.
            if (max > this._branchStates.Count)
            {
                i--;
            }
            max = this._branchStates.Count;

            if (this._branchStates[i].statePhase == EStatePhase.Doing)
            {
                this._branchStates[i].DoFixedUpdate();
            }
        }
    }

    public override void DoLateUpdate()
    {
        base.DoLateUpdate();

        if (this._currentTrunkState != null)
        {
            if (this._currentTrunkState.statePhase == EStatePhase.Doing)
            {
                this._currentTrunkState.DoLateUpdate();
            }
        }

        //遍历BranchStates
        for (int i = 0, max = this._branchStates.Count; i < max; i++)
        {
            // Same index correction as in DoUpdate, in case a state's handler removed branch
            // states.
            if (max > this._branchStates.Count)
            {
                i--;
            }
            max = this._branchStates.Count;

            if (this._branchStates[i].statePhase == EStatePhase.Doing)
            {
                this._branchStates[i].DoLateUpdate();
            }
        }
    }

    public override void DoOnGUI()
    {
        base.DoOnGUI();

        if (this._currentTrunkState != null)
        {
            if (this._currentTrunkState.statePhase == EStatePhase.Doing)
            {
                this._currentTrunkState.DoOnGUI();
            }
        }

        //遍历BranchStates
        for (int i = 0, max = this._branchStates.Count; i < max; i++)
        {
            // Same index correction as in DoUpdate, in case a state's handler removed branch
            // states.
            if (max > this._branchStates.Count)
            {
                i--;
            }
            max = this._branchStates.Count;

            if (this._branchStates[i].statePhase == EStatePhase.Doing)
            {
                this._branchStates[i].DoOnGUI();
            }
        }
    }

    /// <summary>
    /// Drops the trunk and branch states without calling their Leave, and clears handlers before
    /// the base teardown. Registered states and queued history entries remain.
    /// </summary>
    public override void DoDestroy()
    {
        this._currentTrunkState = null;

        this._branchStates.Clear();

        this.onEnterState = null;

        this.onLeaveState = null;

        base.DoDestroy();
    }
}
