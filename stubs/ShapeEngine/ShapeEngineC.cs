// Stand-in for the maker's shape engine (not in the repository), written from its callers in ScanCanvas
// (Figure/FreeFormOffsetLine.cs, Figure/FreeFormRhinestoneBuilder.cs): the pieces it is given and how
// it reads them. The engine works in millimetres; the SVG it hands back is in SC units (1/100 mm).
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ScanCanvas.Figure.UnionDivide
{
    /// <summary>
    /// The shape engine: fill m_FPieceArrayList, set the parameters of one operation, call it.
    /// Each operation consumes the pieces, so one engine can be given the next shape's pieces.
    /// </summary>
    public partial class ShapeEngineC
    {
        /// <summary>
        /// SC units in a millimetre.
        /// </summary>
        public const double SCPerMM = 100;

        /// <summary>
        /// Decimal places Clipper keeps of a millimetre.
        /// </summary>
        private const int Precision = 4;

        /// <summary>
        /// Longest step, in millimetres, of a Bezier cut into lines.
        /// </summary>
        private const double FlattenStep = 0.25;

        /// <summary>
        /// The shapes the next operation works on, in millimetres.
        /// </summary>
        public List<FPiece> m_FPieceArrayList = new List<FPiece>();

        /// <summary>
        /// Every figure of the pieces as a polyline, Beziers cut into lines; empties the piece list.
        /// Figures with fewer than two points are left out.
        /// </summary>
        private List<(PathD Path, bool Closed)> TakeContours()
        {
            var contours = new List<(PathD Path, bool Closed)>();
            foreach (var segment in m_FPieceArrayList.SelectMany(piece => piece.m_FPathArrayList).SelectMany(path => path.m_SegmentArrayList))
            {
                if (segment.m_FLineArrayList.Count < 2)
                {
                    continue;
                }
                var previous = segment.m_FLineArrayList[0].m_EndFPoint;
                var path = new PathD { ToPointD(previous) };
                foreach (var line in segment.m_FLineArrayList.Skip(1))
                {
                    if (line.m_nLineType == (int)LineTypeEnum.C_TYPE)
                    {
                        AddBezier(path, previous, line.m_PrevCtrlFPoint, line.m_EndCtrlFPoint, line.m_EndFPoint);
                    }
                    else
                    {
                        path.Add(ToPointD(line.m_EndFPoint));
                    }
                    previous = line.m_EndFPoint;
                }
                contours.Add((path, !segment.m_bOpen));
            }
            m_FPieceArrayList.Clear();
            return contours;
        }

        private static PointD ToPointD(FPoint point)
        {
            return new PointD(point.m_fX, point.m_fY);
        }

        /// <summary>
        /// Adds the cubic Bezier p0-p3, less its start point, as lines of at most FlattenStep
        /// (4 to 64 of them).
        /// </summary>
        private static void AddBezier(PathD path, FPoint p0, FPoint p1, FPoint p2, FPoint p3)
        {
            var hull = Distance(p0, p1) + Distance(p1, p2) + Distance(p2, p3);
            var count = Math.Clamp((int)Math.Ceiling(hull / FlattenStep), 4, 64);
            for (int i = 1; i <= count; i++)
            {
                double t = (double)i / count, s = 1 - t;
                double a = s * s * s, b = 3 * s * s * t, c = 3 * s * t * t, d = t * t * t;
                path.Add(new PointD(a * p0.m_fX + b * p1.m_fX + c * p2.m_fX + d * p3.m_fX,
                                    a * p0.m_fY + b * p1.m_fY + c * p2.m_fY + d * p3.m_fY));
            }
        }

        private static double Distance(FPoint p, FPoint q)
        {
            return Math.Sqrt((p.m_fX - q.m_fX) * (p.m_fX - q.m_fX) + (p.m_fY - q.m_fY) * (p.m_fY - q.m_fY));
        }

        private static void Fail(SVGCommandHeader header, string message)
        {
            header.bSuccess = false;
            header.message = message;
        }

        private static void Succeed(SVGCommandHeader header)
        {
            header.bSuccess = true;
            header.message = "";
        }
    }
}
