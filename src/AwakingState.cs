/*
 * The awake state of a state machine: eat, sleep and read requests go to the machine, while
 * awakening again only logs a message.
 */
using UnityEngine;

public class AwakingState : IState
{
    private StateMachine _machine;

    public AwakingState(StateMachine machine)
    {
        _machine = machine;
    }

    public void Eat()
    {
        _machine.Eat();
    }

    public void Sleep()
    {
        _machine.Sleep();
    }

    public void Read()
    {
        _machine.Read();
    }

    public void Awaken()
    {
        Debug.Log("Awake now");
    }
}
