/*
 * Segment kinds: Line is 0 and Bezier is 1, implicitly by order.
 */
namespace ScanCanvas.Figure
{
    public enum FreeFormSegmentType
    {
        Line,

        Bezier
    }
}
