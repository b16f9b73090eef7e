/*
 * Shared behavior of panel states. Entering shows the panel's GameObject, except for the closed
 * state, disables interaction and plays the animator state named by triggerParams. If the animator
 * is not active at Enter, DoUpdate tries again each update until it is, so the animation is
 * started once. Merge returns true, so a repeated entry with new arguments is accepted.
 */
using UnityEngine;

public abstract class WBasePanelState : WState
{
    private bool _doneTriggerParams;
    private WBasePanelMachine _wbasePanelMachine;
    public WBasePanelState(WBasePanelMachine machine) : base(machine)
    {
        this._wbasePanelMachine = machine;
    }

    public virtual string triggerParams
    {
        get
        {
            return string.Empty;
        }
    }

    public WBasePanelMachine wbasePanelMachine
    {
        get
        {
            return this._wbasePanelMachine;
        }
    }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (base.Enter(preState, stateArgs))
        {
            // The closed state is the only panel state that leaves the GameObject inactive.
            this.wbasePanelMachine.wBasePanel.gameobject.SetActive(!(this is WBasePanelClosedState));
            this.wbasePanelMachine.wBasePanel.canvasGroup.interactable = false;
            this.wbasePanelMachine.wBasePanel.canvasGroup.blocksRaycasts = true;
            this._doneTriggerParams = false;
            if (this._wbasePanelMachine.wBasePanel.wAnimator.animator.isActiveAndEnabled)
            {
                // Skips restarting the clip when the animator is already in that state.
                if (!this._wbasePanelMachine.wBasePanel.wAnimator.isInState(this.triggerParams))
                {
                    this._wbasePanelMachine.wBasePanel.wAnimator.PlayAnimation(this.triggerParams);
                }
                this._doneTriggerParams = true;
            }
            return true;
        }
        return false;
    }

    public override bool Merge(StateArgs stateArgs)
    {
        base.Merge(stateArgs);
        return true;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (!this._doneTriggerParams)
        {
            if (this._wbasePanelMachine.wBasePanel.wAnimator.animator.isActiveAndEnabled)
            {
                if (!this._wbasePanelMachine.wBasePanel.wAnimator.isInState(this.triggerParams))
                {
                    this._wbasePanelMachine.wBasePanel.wAnimator.PlayAnimation(this.triggerParams);
                }
                this._doneTriggerParams = true;
            }
        }
    }

    /// <summary>
    /// Called by WBasePanelMachine with each animator normalized-time update; the base does
    /// nothing.
    /// </summary>
    public virtual void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
    {

    }
}
