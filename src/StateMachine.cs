/*
 * A state-pattern demo: four IState objects, built once and keyed by StateType, are swapped in as
 * the current state, and each TryTo call acts on whichever state is current. The constructor fills
 * the table, picks Sleep, then runs a fixed list of requests; what each request does in each state
 * is up to the state classes.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateMachine
{
    private enum StateType
    {
        /// <summary>
        /// Awaken starts at 1, so the four values run 1 to 4.
        /// </summary>
        Awaken = 1,
        Read,
        Sleep,
        Eat,
    }

    private Dictionary<StateType, IState> _id_StateDic = new Dictionary<StateType, IState>();
    public StateMachine()
    {
        _id_StateDic.Add(StateType.Awaken, new AwakingState(this));
        _id_StateDic.Add(StateType.Read, new ReadState(this));
        _id_StateDic.Add(StateType.Sleep, new SleepState(this));
        _id_StateDic.Add(StateType.Eat, new EatState(this));

        // This must come before the TryTo calls: _curState stays null until set, and calling
        // through it would throw NullReferenceException.
        ChangeState(StateType.Sleep);
        TryToSleep();
        TryToEat();
        TryToRead();
        TryToAwaken();
        TryToEat();
        TryToSleep();
        TryToAwaken();
        TryToRead();
        TryToRead();
    }
    IState _curState;
    void TryToRead()
    {
        _curState.Read();
    }

    void TryToSleep()
    {
        _curState.Sleep();
    }

    void TryToAwaken()
    {
        _curState.Awaken();
    }

    void TryToEat()
    {
        _curState.Eat();
    }

    void ChangeState(StateType stateType)
    {
        // Throws KeyNotFoundException for any StateType not added in the constructor.
        _curState = _id_StateDic[stateType];
    }

    /// <summary>
    /// The public actions set the matching state first and then call it, whereas the TryTo methods
    /// act on whatever state is already current.
    /// </summary>
    public void Eat()
    {
        ChangeState(StateType.Eat);
        _curState.Eat();
    }
    public void Sleep()
    {
        ChangeState(StateType.Sleep);
        _curState.Sleep();
    }

    public void Read()
    {
        ChangeState(StateType.Read);
        _curState.Read();
    }

    public void Awaken()
    {
        ChangeState(StateType.Awaken);
        _curState.Awaken();
    }


}
