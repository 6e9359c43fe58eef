/*
 * Converts between ScanCanvas geometry, color and matrix types and their SkiaSharp equivalents:
 * colors, points, rects, fill rules and transforms. Path geometry is converted in both directions.
 * A PathGeometry becomes one SKPath by turning each figure into a sub-path and appending them all.
 * The reverse walks the SKPath's verbs, rebuilding figures and expressing quads and conics as
 * cubic Beziers.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MathNet.Numerics.LinearAlgebra;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.Skia
{
    public static class Util
    {
        public static bool IsEqual(double v1, double v2, double precision = 0.001)
        {
            // Strictly less than the precision, so with the default 0.001, 1.0 and 1.002 differ.
            return Math.Abs(v1 - v2) < precision;
        }

        public static SKColor ToSKColor(long color)
        {
            // On a little-endian machine, bytes 0 to 3 hold blue, green, red and alpha, so the low
            // 32 bits are read as AARRGGBB.
            var bytes = BitConverter.GetBytes(color);
            return new SKColor(bytes[2], bytes[1], bytes[0], bytes[3]);
        }

        public static long FromSKColor(SKColor color)
        {
            return ColorTranslator.FromARGB(color.Alpha, color.Red, color.Green, color.Blue);
        }

        public static bool Contains(this SKPath path, DoublePoint p)
        {
            var pt = p.ToSKPoint();
            // An empty path never contains a point; the bounds check rejects points outside
            // cheaply before the exact test.
            return !path.IsEmpty && (path.Bounds.Contains(pt) && path.Contains(pt.X, pt.Y));
        }

        public static SKPoint ToSKPoint(this DoublePoint p)
        {
            return new SKPoint((float)p.X, (float)p.Y);
        }

        public static SKRect ToSKRect(this Rect rect)
        {
            return new SKRect((float)rect.Left, (float)rect.Top, (float)rect.Right, (float)rect.Bottom);
        }

        /// <summary>
        /// SKRect is a struct, so only this copy is scaled; the caller's rect is left unchanged.
        /// </summary>
        public static SKRect Scale(this SKRect rect, double value)
        {
            var v = (float)value;
            rect.Left *= v;
            rect.Top *= v;
            rect.Right *= v;
            rect.Bottom *= v;
            return rect;
        }

        public static SKRect ToSKRect(this SKSize size)
        {
            return new SKRect(0, 0, size.Width, size.Height);
        }

        public static void Concat(this SKCanvas canvas, SKMatrix matrix)
        {
            canvas.Concat(ref matrix);
        }

        public static DoublePoint ToDoublePoint(this SKPoint p)
        {
            return new DoublePoint(p.X, p.Y);
        }

        public static Rect ToRect(this SKRect rect)
        {
            return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        internal static double[] ToStrokeDashArray(LineProperty.LineType line, double scale)
        {
            // A solid line has no dash pattern and returns null.
            if (line == LineProperty.LineType.Line) return null;
            var dashedLineLength = LineProperty.DashedLineLength(line);
            // Uses the first two entries of the line type's pattern, each multiplied by scale and
            // by 10000.
            return new double[] { dashedLineLength[0] * scale * 10000, dashedLineLength[1] * scale * 10000 };
        }

        // FC固有のPathGeometryからSkiaSharpのPathへの変換
        public static SKPath ToSkiaPathGeometry(PathGeometry geometry, FillRule fillRule = FillRule.EvenOdd)
        {
            var path = ToSKPath(geometry);
            // Even-odd is the default; any other rule becomes winding.
            path.FillType = ToFillType(fillRule);
            return path;
        }

        public static SKPathFillType ToFillType(this FillRule fillRule)
        {
            return (fillRule == FillRule.EvenOdd) ? SKPathFillType.EvenOdd : SKPathFillType.Winding;
        }

        public static FillRule ToFillRule(this SKPathFillType fillType)
        {
            // Any Skia fill type other than EvenOdd, inverse types included, maps to Nonzero.
            return (fillType == SKPathFillType.EvenOdd) ? FillRule.EvenOdd : FillRule.Nonzero;
        }

        internal static SKPath ToSKPath(this PathGeometry geometry)
        {
            var result = new SKPath();
            // Every figure becomes its own sub-path, appended without joining to the previous one.
            foreach (var item in geometry.ToSKPaths())
            {
                result.AddPath(item, SKPathAddMode.Append);
            }
            return result;
        }

        internal static List<SKPath> ToSKPaths(this PathGeometry geometry)
        {
            return geometry.Figures.Select(ToSKPath).ToList();
        }

        internal static SKPath ToSKPath(this PathFigure figure)
        {
            var path = new SKPath();
            // Expects at least one segment. Only the first segment's start point is used; later
            // segments add their end points, so the segments are treated as continuous.
            path.MoveTo(figure.Segments[0].StartPoint.ToSKPoint());
            foreach (var segment in figure.Segments)
            {
                // Segments that are neither Line nor Bezier add nothing.
                var line = segment as Line;
                if (line != null) path.LineTo(line.EndPoint.ToSKPoint());

                var bezier = segment as Bezier;
                if (bezier != null) path.CubicTo(bezier.ControlPoint1.ToSKPoint(), bezier.ControlPoint2.ToSKPoint(), bezier.EndPoint.ToSKPoint());
            }
            if (figure.IsClosed) path.Close();
            return path;
        }

        public static PathGeometry ToPathGeometry(this SKPath skPath)
        {
            var figures = new List<PathFigure>();
            var currentPathFigure = new PathFigure();
            // Passing false means unclosed contours are not force-closed; a figure is marked
            // closed only when a Close verb appears.
            var it = skPath.CreateIterator(false);
            SKPoint[] pts = new SKPoint[4];
            while (true)
            {
                var verb = it.Next(pts);
                if (verb == SKPathVerb.Done)
                    break;
                // Every verb yields all four slots, but only as many points as the verb uses are
                // read, starting with the segment's start point in slot 0.
                var points = pts.Select(ToDoublePoint).ToArray();
                switch (verb)
                {
                    case SKPathVerb.Move:
                        // A Move ends the current figure and starts a new one; a figure is kept
                        // only if it has segments.
                        if (currentPathFigure.Segments.Count > 0)
                            figures.Add(currentPathFigure);
                        currentPathFigure = new PathFigure();
                        break;
                    case SKPathVerb.Line:
                        currentPathFigure.Segments.Add(new Line(points[0], points[1]));
                        break;
                    case SKPathVerb.Quad:
                        currentPathFigure.Segments.Add(Bezier.FromQuad(points[0], points[1], points[2]));
                        break;
                    case SKPathVerb.Conic:
                        // With power 2 a conic is split into 4 quads sharing 9 points. The loop
                        // steps by 2 from 0 to 6, so points i, i+1 and i+2 form each quad.
                        var conicPoints = SKPath.ConvertConicToQuads(pts[0], pts[1], pts[2], it.ConicWeight(), 2).Select(ToDoublePoint).ToArray();
                        for (var i = 0; i < conicPoints.Length - 1; i += 2)
                            currentPathFigure.Segments.Add(Bezier.FromQuad(conicPoints[i], conicPoints[i + 1], conicPoints[i + 2]));
                        break;
                    case SKPathVerb.Cubic:
                        currentPathFigure.Segments.Add(new Bezier(points[0], points[1], points[2], points[3]));
                        break;
                    case SKPathVerb.Close:
                        if (currentPathFigure.Segments.Count > 0)
                        {
                            currentPathFigure.IsClosed = true;
                            figures.Add(currentPathFigure);
                        }
                        currentPathFigure = new PathFigure();
                        break;
                    default:
                        throw new Exception();
                }
            }
            // A trailing figure that has segments but no Close verb is kept as an open figure.
            if (currentPathFigure.Segments.Count > 0)
                figures.Add(currentPathFigure);
            return new PathGeometry(figures);
        }

        public static SKMatrix ToMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            // Skia's value array is row-major (ScaleX, SkewX, TransX, SkewY, ScaleY, TransY, then
            // perspective). So m21 fills SkewX and m12 fills SkewY, and the perspective row is
            // left as 0, 0, 1.
            return new SKMatrix()
            {
                Values = new float[]
                {
                    (float)m11,(float)m21,(float)offsetX,
                    (float)m12,(float)m22,(float)offsetY,
                    0,0,1
                }
            };
        }

        public static SKMatrix ToMatrix(this Matrix m)
        {
            return new SKMatrix()
            {
                Values = new float[]
                {
                    (float)m.M11,(float)m.M21,(float)m.OffsetX,
                    (float)m.M12,(float)m.M22,(float)m.OffsetY,
                    0,0,1
                }
            };
        }

        public static SKMatrix ToMatrix(this Matrix<double> m)
        {
            return new Matrix(m).ToMatrix();
        }

        /// <summary>
        /// Reads ScaleX, SkewY, SkewX, ScaleY, TransX, TransY, reversing the field mapping that the
        /// ToMatrix overloads above write.
        /// </summary>
        public static Matrix<double> ToMatrix(this SKMatrix m)
        {
            return Matrix.Create(
                (double)m.ScaleX, (double)m.SkewY, (double)m.SkewX,
                (double)m.ScaleY, (double)m.TransX, (double)m.TransY);
        }
    }
}
