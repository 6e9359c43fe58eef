/*
 * SVG arc size flag: Small is 0 and Large is 1.
 */
namespace ScanCanvas.Figure.Svg.Pathing
{
    public enum SvgArcSize
    {
        Small,

        Large
    }
}
