/*
 * State machine for one WBasePanel. It registers the four panel states and forwards the panel
 * animator's normalized-time updates to the current trunk state and to every branch state that is
 * a panel state. When no trunk state is set it enters the closed state.
 */
using UnityEngine;

public class WBasePanelMachine : WStateMachine
{
    private WBasePanel _wBasePanel;

    public WBasePanelMachine(WBasePanel panel) : base()
    {
        this._wBasePanel = panel;
        // Subscribed once in the constructor, so every later animator update reaches this machine.
        this._wBasePanel.wAnimator.onNormalizedTimeUpdate += this.OnAnimatorNormalizedUpdate;
    }

    public WBasePanel wBasePanel
    {
        get
        {
            return this._wBasePanel;
        }
    }

    private void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
    {
        if (this._currentTrunkState is WBasePanelState)
        {
            (this._currentTrunkState as WBasePanelState).OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
        }
        // Branch states get the same update, so a panel state running as a branch can also react
        // to its clip ending.
        for (int i = 0, c = this._branchStates.Count; i < c; i++)
        {
            if (this._branchStates[i] is WBasePanelState)
            {
                (this._branchStates[i] as WBasePanelState).OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
            }
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        this.RegistState(new WBasePanelClosedState(this));
        this.RegistState(new WBasePanelClosingState(this));
        this.RegistState(new WBasePanelOpenedState(this));
        this.RegistState(new WBasePanelOpeningState(this));
    }

    protected override void WhileTrunkStateIsNull()
    {
        // Entering the closed state before the base handling gives an idle panel a defined closed
        // state.
        this.Enter<WBasePanelClosedState>();
        base.WhileTrunkStateIsNull();
    }
}
