namespace FenvaNix
{
    public enum SoundEffect
    {
        /// <summary>
        /// Members carry explicit values, so reordering them does not change them.
        /// </summary>
        Line_GameScene_RotateUnit = 10012,
    }
}
