/*
 * Plays the closing animation through the base Enter, and switches the machine to the closed state
 * when the animator reports that clip's normalized time reaching 1.
 */
using UnityEngine;

public class WBasePanelClosingState : WBasePanelState
{
    public WBasePanelClosingState(WBasePanelMachine machine) : base(machine)
    {

    }

    public override string triggerParams
    {
        get
        {
            return WDefine.Closing;
        }
    }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (base.Enter(preState, stateArgs))
        {
            return true;
        }
        return false;
    }

    public override void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
    {
        base.OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
        // Only the animator state whose name hash matches triggerParams counts, so other clips
        // reaching their end change nothing.
        if (stateNameHash == Animator.StringToHash(this.triggerParams))
        {
            if (normalizedTime >= 1)
            {
                machine.Enter<WBasePanelClosedState>();
            }
        }
    }
}
