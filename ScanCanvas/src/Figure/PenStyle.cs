/*
 * Pen styles, numbered explicitly: Solid is 0 and Dot is 1.
 */
namespace ScanCanvas.Figure
{
    public enum PenStyle
    {
        Solid = 0,

        Dot = 1
    }
}
