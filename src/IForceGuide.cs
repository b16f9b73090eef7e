public interface IForceGuide : IGuide
{
}
