/*
 * Paint coordinate units, named as in SVG: objectBoundingBox is 0 and userSpaceOnUse is 1.
 */
namespace ScanCanvas.Figure.Paint
{
    public enum SvgPaintUnit
    {
        objectBoundingBox,

        userSpaceOnUse
    }
}
