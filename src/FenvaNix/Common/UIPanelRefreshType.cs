/*
 * Byte-backed enum of panel refresh kinds, where ChangeSkin carries the explicit value 21.
 */
namespace FenvaNix
{
    public enum UIPanelRefreshType : byte
    {
        ChangeSkin = 21,
    }
}
