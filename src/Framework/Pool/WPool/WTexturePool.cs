/// <summary>
/// Registers as "Texture" and keeps the base loading behaviour unchanged.
/// </summary>
public class WTexturePool : WNoneInstancePool
{
    public WTexturePool() : base("Texture")
    {
    }
}
