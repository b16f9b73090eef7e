/*
 * Names five atlas kinds, numbered 0 to 4 in declared order.
 */
namespace FenvaNix
{
    public enum EAtlasType
    {
        common,
        widgets,
        test_atlas,
        pipe,
        line_entity,
    }
}
