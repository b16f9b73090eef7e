/// <summary>
/// Guide steps to begin, advance and end; the weak variant can also step back or jump to a step.
/// </summary>
public interface IGuide
{
    void BeginGuide(params object[] guideInfo);
    void DoNextGuide();
    void EndGuide(params object[] endInfo);
}

public interface IWeakGuide : IGuide
{
    void DoPreviousGuide();
    void JumpGuide(int guideStep);
}
