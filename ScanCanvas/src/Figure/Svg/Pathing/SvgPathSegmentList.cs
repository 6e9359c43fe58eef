using System.Collections.Generic;

namespace ScanCanvas.Figure.Svg.Pathing
{
    /// <summary>
    /// The segments of an SVG path in drawing order, all in absolute coordinates.
    /// </summary>
    public class SvgPathSegmentList : List<SvgPathSegment>
    {
    }
}
