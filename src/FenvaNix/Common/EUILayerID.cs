/*
 * UI layer identifier constants, kept as plain ints rather than an enum.
 */
namespace FenvaNix
{
    public static class EUILayerID
    {
        public const int Top = 1000;
    }
}
