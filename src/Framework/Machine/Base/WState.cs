/*
 * Base for the machines' states: Enter moves the phase to Doing, Leave returns it to Empty, and
 * the StateArgs callback is told through WCallBackManager whether the state ended in Complete.
 */
using UnityEngine;
using System;

public class StateArgs
{
    public Action<bool> onComplete;
    public StateArgs(Action<bool> callback)
    {
        this.onComplete = callback;
    }
}

public abstract class WState : WLogic
{
    private WStateMachine _machine;

    protected EStatePhase _statePhase;
    private StateArgs _stateArgs;
    public WState(WStateMachine machine) : base()
    {
        this._machine = machine;
    }

    public WStateMachine machine
    {
        get
        {
            return this._machine;
        }
    }

    public virtual EStateLevel stateLevel
    {
        get
        {
            return EStateLevel.Trunk;
        }
    }

    public virtual EStatePhase statePhase
    {
        get
        {
            return this._statePhase;
        }
    }

    /// <summary>
    /// Fails when there is no machine or the state is already Doing; a refused entry still reports
    /// false to the caller's callback.
    /// </summary>
    public virtual bool Enter(WState preState, StateArgs stateArgs)
    {
        if (this._machine != null && this._statePhase != EStatePhase.Doing)
        {
            this._stateArgs = stateArgs;
            this._statePhase = EStatePhase.Doing;
            return true;
        }
        DelayCompleteCallBack(stateArgs, false);
        return false;
    }

    public virtual bool Merge(StateArgs stateArgs)
    {
        return false;
    }

    /// <summary>
    /// The callback gets true only when the phase was Complete at the moment of leaving; a second
    /// Leave finds Empty and returns false.
    /// </summary>
    public virtual bool Leave(WState nextState = null)
    {
        EStatePhase preStatePhase = this._statePhase;
        if (this._statePhase != EStatePhase.Empty)
        {
            this._statePhase = EStatePhase.Empty;
            DelayCompleteCallBack(this._stateArgs, preStatePhase == EStatePhase.Complete);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Schedules the callback with WCallBackManager after delay seconds instead of calling it
    /// inline, and does nothing when no callback was given.
    /// </summary>
    protected void DelayCompleteCallBack(StateArgs stateArgs, bool isComplete, float delay = 0f)
    {
        if (stateArgs != null && stateArgs.onComplete != null)
        {
            WEntry.instance.GetManager<WCallBackManager>().AddCallBack(delay, delegate (object[] args)
            {
                stateArgs.onComplete(isComplete);
            });
        }
    }
}
