/// <summary>
/// The actions every state must answer; StateMachine passes requests to its current state through
/// them.
/// </summary>
public interface IState
{
    void Eat();
    void Sleep();
    void Read();
    void Awaken();
}
