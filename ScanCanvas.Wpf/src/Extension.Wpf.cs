/*
 * Translates engine colours, points, rects, transforms and path geometries to and from their WPF
 * counterparts, and turns a WPF geometry into an SVG path string. ToSVG first flattens any
 * geometry into WPF path figures. It then hands each segment to a helper that appends commands and
 * returns the new pen position, which the quadratic helper needs as the start of its next curve.
 * The figure-collection overload of ToNativePathGeometry wraps its figures in an engine
 * PathGeometry and reuses the single-geometry conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using WinPoint = System.Windows.Point;
using WinRect = System.Windows.Rect;
using WinColor = System.Windows.Media.Color;
using WinPathGeometry = System.Windows.Media.PathGeometry;
using WinPathFigure = System.Windows.Media.PathFigure;
using PathGeometry = ScanCanvas.Geometry.PathGeometry;
using FillRule = ScanCanvas.Geometry.FillRule;
using Rect = ScanCanvas.Structures.Rect;
using Transform = ScanCanvas.Geometry.Transform;
using MatrixTransform = ScanCanvas.Geometry.MatrixTransform;

namespace ScanCanvas
{
    /// <summary>
    /// エンジンの型とWPFの型の変換です。Colours are packed 0xAARRGGBB values.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// ARGBの色をWPFの色にします。
        /// </summary>
        public static WinColor ToWinColor(this long color)
        {
            // Each shift moves one channel to the low byte and the byte cast keeps just those 8
            // bits; e.g. 0x80FF0000 gives A 0x80, R 0xFF, G 0 and B 0, and any bits above the
            // lowest 32 are dropped.
            return WinColor.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);
        }

        /// <summary>
        /// ARGBの色をWPFの色にします。
        /// </summary>
        public static WinColor ToWinColor(this uint color)
        {
            // Widening a uint to long keeps all 32 bits as a positive value, so the shifts read
            // the same four channels.
            return ((long)color).ToWinColor();
        }

        /// <summary>
        /// WPFの色をARGBの色にします。
        /// </summary>
        public static long FromWinColor(WinColor color)
        {
            return Misc.ColorTranslator.FromARGB(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// ARGBの色の単色ブラシを作ります。
        /// </summary>
        public static SolidColorBrush ToBrush(this long color)
        {
            return new SolidColorBrush(color.ToWinColor());
        }

        /// <summary>
        /// 座標をWPFの座標にします。
        /// </summary>
        public static WinPoint ToWinPoint(this DoublePoint p)
        {
            return new WinPoint(p.X, p.Y);
        }

        /// <summary>
        /// WPFの座標を座標にします。
        /// </summary>
        public static DoublePoint ToDoublePoint(this WinPoint p)
        {
            return new DoublePoint(p.X, p.Y);
        }

        /// <summary>
        /// 矩形をWPFの矩形にします。An inverted rect is normalised, since WPF sizes cannot be negative.
        /// </summary>
        public static WinRect ToWinRect(this Rect rect)
        {
            // Building from two corners lets WPF take the minimum and maximum; e.g. Left 10 and
            // Right 4 give X 4 and Width 6.
            return new WinRect(new WinPoint(rect.Left, rect.Top), new WinPoint(rect.Right, rect.Bottom));
        }

        /// <summary>
        /// WPFの矩形を矩形にします。
        /// </summary>
        public static Rect ToRect(this WinRect rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// 破線の並びを作ります。
        /// </summary>
        public static DoubleCollection CreateDashArray(params double[] dashes)
        {
            return new DoubleCollection(dashes);
        }

        /// <summary>
        /// Geometry(ScanCanvas) -> PathGeometry(WPF)
        /// </summary>
        public static WinPathGeometry ToNativePathGeometry(this PathGeometry geometry, FillRule fillRule = FillRule.EvenOdd)
        {
            // Any fill rule other than EvenOdd becomes Nonzero, and EvenOdd is the default when
            // none is passed.
            var result = new WinPathGeometry
            {
                FillRule = fillRule == FillRule.EvenOdd ? System.Windows.Media.FillRule.EvenOdd : System.Windows.Media.FillRule.Nonzero
            };
            foreach (var figure in geometry.Figures)
            {
                // A figure without segments has no start point and draws nothing.
                if (figure.Segments.Count == 0) continue;
                // WPF segments hold only their end points and continue from the previous end, so
                // only the first segment's start point is read.
                var target = new WinPathFigure { StartPoint = figure.Segments[0].StartPoint.ToWinPoint(), IsClosed = figure.IsClosed };
                foreach (var segment in figure.Segments)
                {
                    // Only Line and Bezier segments exist in the engine's figures.
                    if (segment is Figure.Line line)
                    {
                        // The true flag makes the segment stroked.
                        target.Segments.Add(new LineSegment(line.EndPoint.ToWinPoint(), true));
                    }
                    else if (segment is Bezier bezier)
                    {
                        target.Segments.Add(new BezierSegment(bezier.ControlPoint1.ToWinPoint(), bezier.ControlPoint2.ToWinPoint(), bezier.EndPoint.ToWinPoint(), true));
                    }
                }
                result.Figures.Add(target);
            }
            return result;
        }

        /// <summary>
        /// Figures(ScanCanvas) -> PathGeometry(WPF)
        /// </summary>
        public static WinPathGeometry ToNativePathGeometry(this PathSegmentCollections figures)
        {
            // The figures are converted with the default even-odd fill rule.
            return new PathGeometry(figures.Figures).ToNativePathGeometry();
        }

        /// <summary>
        /// 変換をWPFの変換にします。
        /// </summary>
        public static System.Windows.Media.MatrixTransform ToNativeTransform(Transform transform)
        {
            // The six affine entries are passed in WPF's constructor order: M11, M12, M21, M22,
            // OffsetX, OffsetY.
            var m = new Geometry.Matrix(transform.Matrix);
            return new System.Windows.Media.MatrixTransform(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);
        }

        /// <summary>
        /// WPFのアフィン変換を変換にします。A transform that is not affine reads as identity.
        /// </summary>
        public static Transform ToTransform(this GeneralTransform transform)
        {
            // Transform.Value is the full matrix of any WPF Transform, including a TransformGroup;
            // other GeneralTransform types fall back to the identity.
            var m = (transform as System.Windows.Media.Transform)?.Value ?? System.Windows.Media.Matrix.Identity;
            return new MatrixTransform(Geometry.Matrix.Create(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY));
        }

        /// <summary>
        /// ジオメトリをSVGのパス表現に変換します。Quadratic curves are raised to cubic ones, so
        /// the result holds only M, L, C, A and Z.
        /// </summary>
        public static string ToSVG(this System.Windows.Media.Geometry geometry)
        {
            var result = new StringBuilder();
            // CreateFromGeometry turns any geometry, such as an ellipse or a combined geometry,
            // into path figures, so only segment types need handling below.
            var path = WinPathGeometry.CreateFromGeometry(geometry);
            foreach (var figure in path.Figures)
            {
                // The pen position is carried from segment to segment because a quadratic curve is
                // rewritten relative to the point it starts from.
                var current = figure.StartPoint;
                result.Append("M").Append(Format(current));
                foreach (var segment in figure.Segments)
                {
                    switch (segment)
                    {
                        case LineSegment line:
                            current = AppendLines(result, new[] { line.Point });
                            break;
                        case PolyLineSegment lines:
                            current = AppendLines(result, lines.Points);
                            break;
                        case BezierSegment bezier:
                            current = AppendBeziers(result, new[] { bezier.Point1, bezier.Point2, bezier.Point3 });
                            break;
                        case PolyBezierSegment beziers:
                            current = AppendBeziers(result, beziers.Points);
                            break;
                        case QuadraticBezierSegment quad:
                            current = AppendQuadratics(result, current, new[] { quad.Point1, quad.Point2 });
                            break;
                        case PolyQuadraticBezierSegment quads:
                            current = AppendQuadratics(result, current, quads.Points);
                            break;
                        case ArcSegment arc:
                            // The invariant culture keeps a dot as the decimal mark in the
                            // numbers. The arc fields follow SVG order: radii, rotation, large-arc
                            // flag, sweep flag (1 for clockwise) and end point.
                            result.Append(string.Format(CultureInfo.InvariantCulture, "A{0},{1} {2} {3} {4} {5}",
                                arc.Size.Width, arc.Size.Height, arc.RotationAngle, arc.IsLargeArc ? 1 : 0,
                                arc.SweepDirection == SweepDirection.Clockwise ? 1 : 0, Format(arc.Point)));
                            current = arc.Point;
                            break;
                    }
                }
                // Z closes the figure back to its start; the next figure opens with its own M.
                if (figure.IsClosed) result.Append("Z");
            }
            return result.ToString();
        }

        private static WinPoint AppendLines(StringBuilder result, IList<WinPoint> points)
        {
            // Each point gets its own L command, so a three-point polyline writes three L
            // commands, and the last point becomes the pen position.
            foreach (var p in points) result.Append("L").Append(Format(p));
            return points.Last();
        }

        private static WinPoint AppendBeziers(StringBuilder result, IList<WinPoint> points)
        {
            // Points are taken in triples of two controls and an end; e.g. 6 points give i = 0 and
            // 3, so two C commands.
            for (int i = 0; i + 2 < points.Count; i += 3)
            {
                result.Append("C").Append(Format(points[i])).Append(" ").Append(Format(points[i + 1])).Append(" ").Append(Format(points[i + 2]));
            }
            return points.Last();
        }

        /// <summary>
        /// A quadratic curve with control Q from P0 to P2 is the cubic with controls P0 + 2/3 (Q - P0)
        /// and P2 + 2/3 (Q - P2).
        /// </summary>
        private static WinPoint AppendQuadratics(StringBuilder result, WinPoint current, IList<WinPoint> points)
        {
            // Points come in pairs of a control and an end point.
            for (int i = 0; i + 1 < points.Count; i += 2)
            {
                var q = points[i];
                var end = points[i + 1];
                // E.g. current (0,0), control (3,3) and end (6,0) give c1 (2,2) and c2 (6,0) +
                // (-3,3) * 2/3 = (4,2).
                var c1 = current + (q - current) * 2.0 / 3.0;
                var c2 = end + (q - end) * 2.0 / 3.0;
                result.Append("C").Append(Format(c1)).Append(" ").Append(Format(c2)).Append(" ").Append(Format(end));
                // Moving the start forward makes the next pair of a poly-quadratic curve begin
                // where this one ended.
                current = end;
            }
            return current;
        }

        private static string Format(WinPoint p)
        {
            // Every point is written through DoublePoint's ToString, so all commands share that
            // one number format.
            return p.ToDoublePoint().ToString();
        }
    }
}
