/*
 * Last state of the open sequence; it makes the panel interactable again after the base Enter
 * turned interaction off.
 */
using UnityEngine;

public class WBasePanelOpenedState : WBasePanelState
{
    public WBasePanelOpenedState(WBasePanelMachine machine) : base(machine)
    {

    }

    public override string triggerParams
    {
        get
        {
            return WDefine.Opened;
        }
    }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (base.Enter(preState, stateArgs))
        {
            this.wbasePanelMachine.wBasePanel.canvasGroup.interactable = true;
            return true;
        }
        return false;
    }
}
