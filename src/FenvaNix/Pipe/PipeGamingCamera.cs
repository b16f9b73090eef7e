namespace FenvaNix
{
    /// <summary>
    /// Adds nothing to WCamera; it only gives the pipe game its own camera type.
    /// </summary>
    public class PipeGamingCamera : WCamera
    {
    }
}
