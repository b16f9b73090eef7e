/*
 * Game-level state that enters only when its machine is a WGameMachine and otherwise reports
 * failure through the callback.
 */
using UnityEngine;

public abstract class WGameState : WState
{
    public WGameState(WGameMachine machine) : base(machine)
    {

    }

    public WGameMachine gameMachine
    {
        get
        {
            return this.machine as WGameMachine;
        }
    }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (this.gameMachine != null)
        {
            return base.Enter(preState, stateArgs);
        }
        this.DelayCompleteCallBack(stateArgs, false);
        return false;
    }
}
