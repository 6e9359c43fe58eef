/*
 * Positions an item can take relative to a target, including None.
 */
namespace TORMENEX.Core.Interface
{
    public enum InsertionPosition
    {
        None,
        Top,
        Middle,
        Inside,
        Bottom
    }
}
