/*
 * Last state of a panel's close sequence. The base Enter hides the GameObject, and this state also
 * stops raycast blocking and moves the panel to the first sibling position.
 */
using UnityEngine;

public class WBasePanelClosedState : WBasePanelState
{
    public WBasePanelClosedState(WBasePanelMachine machine) : base(machine)
    {

    }

    public override string triggerParams
    {
        get
        {
            return WDefine.Closed;
        }
    }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (base.Enter(preState, stateArgs))
        {
            // Runs after the base Enter has set blocksRaycasts to true, so this order leaves it
            // false.
            this.wbasePanelMachine.wBasePanel.canvasGroup.blocksRaycasts = false;
            this.wbasePanelMachine.wBasePanel.gameobject.transform.SetAsFirstSibling();
            return true;
        }
        return false;
    }
}
