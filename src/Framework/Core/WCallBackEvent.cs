/// <summary>
/// Holds one due callback with its arguments and whether it has already been invoked.
/// </summary>
public class WCallBackEvent
{
    public RegisterEvent eventFunc;
    public object[] eventArgs;
    public bool isComplete;
}
