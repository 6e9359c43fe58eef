/*
 * SVG arc sweep flag: Negative is 0 and Positive is 1.
 */
namespace ScanCanvas.Figure.Svg.Pathing
{
    public enum SvgArcSweep
    {
        Negative,

        Positive
    }
}
