/// <summary>
/// Marker interface that extends IGuide and adds no members.
/// </summary>
public interface IForceGuide : IGuide
{
}
