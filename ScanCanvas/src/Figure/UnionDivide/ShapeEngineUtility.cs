using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure.UnionDivide
{
    /// <summary>
    /// Hands free forms to the shape engine, which works in millimetres and cannot see ScanCanvas's types.
    /// </summary>
    public static class ShapeEngineUtility
    {
        /// <summary>
        /// One piece per free form: one path holding each figure as a segment whose first FLine
        /// carries the start point, lines as straight FLines and Beziers as curved ones.
        /// </summary>
        /// <param name="freeForms">free forms</param>
        /// <param name="actual">true: the figures as placed on the canvas; false: before the shape's own transform</param>
        public static IEnumerable<FPiece> CreatePieces(IEnumerable<IFreeForm> freeForms, bool actual)
        {
            return freeForms.Select(freeForm =>
            {
                var path = new FPath();
                var figures = actual ? freeForm.Figure.ActualFigures : freeForm.Figure.Figures;
                foreach (var figure in figures.Figures.Where(figure => figure.Count > 0))
                {
                    var segment = new FSegment() { m_bOpen = !figure.Closed };
                    segment.m_FLineArrayList.Add(new FLine(ToFPoint(figure.Items[0].StartPoint)));
                    segment.m_FLineArrayList.AddRange(figure.Items.Select(item => item is Bezier bezier
                        ? new FLine(ToFPoint(bezier.ControlPoint1), ToFPoint(bezier.ControlPoint2), ToFPoint(bezier.EndPoint))
                        : new FLine(ToFPoint(item.EndPoint))));
                    path.m_SegmentArrayList.Add(segment);
                }
                var piece = new FPiece();
                piece.m_FPathArrayList.Add(path);
                return piece;
            }).ToList();
        }

        private static FPoint ToFPoint(DoublePoint point)
        {
            return new FPoint(UnitConverter.SCToMM(point.X), UnitConverter.SCToMM(point.Y));
        }
    }
}
