/*
 * Integer sorting order constants, with High set 500 above Normal.
 */
namespace FenvaNix
{
    public static class eSortingOrder
    {
        public const int Normal = 0;
        public const int High = 500;
    }
}
