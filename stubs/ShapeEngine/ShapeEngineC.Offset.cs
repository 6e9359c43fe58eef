// Stand-in for the maker's shape engine (not in the repository), written from its caller
// ScanCanvas Figure/FreeFormOffsetLine.cs: the offset line, computed by Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ScanCanvas.Figure.UnionDivide
{
    public partial class ShapeEngineC
    {
        /// <summary>
        /// Offset distance in millimetres.
        /// </summary>
        public double m_dOffsetSpacing;

        public OffsetDirection m_OffsetDirection;

        /// <summary>
        /// When set, figures lying inside another figure (holes and what is in them) are not offset.
        /// </summary>
        public bool m_OffsetOuteronly;

        /// <summary>
        /// Round: round corners; Bevel: sharp (mitred) corners, squared off only where a corner is
        /// sharper than the miter limit allows.
        /// </summary>
        public OffsetCornerType m_OffsetCornerType;

        /// <summary>
        /// Largest distance of a mitred corner from the original, in offset distances.
        /// </summary>
        private const double MiterLimit = 2;

        /// <summary>
        /// Offsets the closed figures of the pieces (even-odd filled) outward or inward by
        /// m_dOffsetSpacing, and draws the outline around open figures at that distance. The result
        /// is one SVGPathAttr holding every outline. Fails with ErrS13 when there is no figure or the
        /// distance is not positive, and with ErrS06 when the offset leaves nothing.
        /// </summary>
        public void CreateOffsetLine(ref SVGCommandHeader header, ref List<SVGElement> elems)
        {
            var contours = TakeContours();
            if (contours.Count == 0 || !(m_dOffsetSpacing > 0))
            {
                Fail(header, "ErrS13");
                return;
            }

            var closed = new PathsD(contours.Where(c => c.Closed).Select(c => c.Path));
            if (m_OffsetOuteronly)
            {
                closed = new PathsD(closed.Where(path => !closed.Any(other => other != path
                    && Math.Abs(Clipper.Area(other)) > Math.Abs(Clipper.Area(path))
                    && Clipper.PointInPolygon(path[0], other, Precision) == PointInPolygonResult.IsInside)));
            }
            var join = m_OffsetCornerType == OffsetCornerType.Round ? JoinType.Round : JoinType.Miter;
            var delta = m_OffsetDirection == OffsetDirection.Inward ? -m_dOffsetSpacing : m_dOffsetSpacing;
            var result = Clipper.InflatePaths(Clipper.Union(closed, FillRule.EvenOdd), delta, join, EndType.Polygon, MiterLimit, Precision);

            var open = new PathsD(contours.Where(c => !c.Closed).Select(c => c.Path));
            if (open.Count > 0)
            {
                var outline = Clipper.InflatePaths(open, m_dOffsetSpacing, join, join == JoinType.Round ? EndType.Round : EndType.Butt, MiterLimit, Precision);
                result = Clipper.Union(result, outline, FillRule.NonZero, Precision);
            }
            if (result.Count == 0)
            {
                Fail(header, "ErrS06");
                return;
            }

            Succeed(header);
            elems.Add(new SVGPathAttr()
            {
                d = string.Concat(result.Select(path => "M" + string.Join(" L", path.Select(p => new FPoint(p.x * SCPerMM, p.y * SCPerMM))) + " z "))
            });
        }
    }
}
