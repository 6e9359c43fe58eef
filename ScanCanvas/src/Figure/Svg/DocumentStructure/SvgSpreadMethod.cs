/*
 * Gradient spread methods as in SVG: Pad is 0, Reflect is 1 and Repeat is 2.
 */
namespace ScanCanvas.Figure.Svg.DocumentStructure
{
    public enum SvgSpreadMethod
    {
        Pad = 0,

        Reflect = 1,

        Repeat = 2
    }
}
