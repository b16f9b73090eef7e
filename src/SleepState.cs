/*
 * The sleeping state: eating and reading are refused with a log message, sleeping again logs, and
 * only awakening is passed to the machine.
 */
using UnityEngine;

public class SleepState : IState
{
    private StateMachine _machine;

    public SleepState(StateMachine machine)
    {
        _machine = machine;
    }

    public void Eat()
    {
        Debug.Log("Can not eat while sleeping");
    }

    public void Sleep()
    {
        Debug.Log("Sleeping");
    }

    public void Read()
    {
        Debug.Log("Can not read while sleeping");
    }

    public void Awaken()
    {
        _machine.Awaken();
    }
}
