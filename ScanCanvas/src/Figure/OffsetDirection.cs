/*
 * Offset direction, numbered explicitly: Outward is 0 and Inward is 1.
 */
namespace ScanCanvas.Figure
{
    public enum OffsetDirection
    {
        Outward = 0,

        Inward = 1
    }
}
