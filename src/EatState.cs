/*
 * The eating state: sleep and read requests go to the machine, while eating again or awakening
 * only logs a message.
 */
using UnityEngine;

public class EatState : IState
{
    private StateMachine _machine;

    public EatState(StateMachine machine)
    {
        _machine = machine;
    }

    public void Eat()
    {
        Debug.Log("Eating");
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
        Debug.Log("Already awake, eating");
    }
}
