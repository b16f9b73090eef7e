public interface IForceGuide : IGuide
{
    void JumpGuide(int guideStep);
    bool IsGuideEnd { get; }
}
