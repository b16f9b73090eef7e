/*
 * Numeric define keys; the back button casts SecondaryButtonClick to int and passes it to the
 * audio manager's Play.
 */
namespace FenvaNix
{
    public static class Constants
    {
        public enum Common_DefineKey
        {
            MainButtonClick = 10002,
            SecondaryButtonClick = 10003,
        }
    }
}
