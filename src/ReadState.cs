/*
 * The reading state: eat and sleep requests go to the machine, while reading again or awakening
 * only logs a message.
 */
using UnityEngine;

public class ReadState : IState
{
    private StateMachine _machine;

    public ReadState(StateMachine machine)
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
        Debug.Log("Reading");
    }

    public void Awaken()
    {
        Debug.Log("Already awake, reading");
    }
}
