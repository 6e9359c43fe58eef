/*
 * Models one cubic Bezier segment as four mutable points: a start, two controls and an end. Every
 * geometric transform goes through Convert, which maps each point and builds a new Bezier, so the
 * receiver is never modified. Measuring and hit-testing rely on repeated midpoint subdivision
 * through Divide. IsStraight decides when a piece may be treated as its chord. Flattened caches
 * the resulting list of lines, which Length, GetPointAndAngle and GetPosition all walk. Assign
 * clears that cache when it copies in new points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using ScanCanvas.Collections;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas.Figure
{
    public class Bezier : CollectableBase, IFreeFormSegment, IBezier
    {
        public FreeFormSegmentType Type { get { return FreeFormSegmentType.Bezier; } }
        public DoublePoint StartPoint { get; set; }
        public DoublePoint EndPoint { get; set; }
        public DoublePoint ControlPoint1 { get; set; }
        public DoublePoint ControlPoint2 { get; set; }

        public Bezier()
            : this(0, 0, 0, 0, 0, 0, 0, 0)
        { }

        public Bezier(double x1, double y1, double cx1, double cy1, double cx2, double cy2, double x2, double y2)
        {

            StartPoint = new DoublePoint(x1, y1);
            EndPoint = new DoublePoint(x2, y2);
            ControlPoint1 = new DoublePoint(cx1, cy1);
            ControlPoint2 = new DoublePoint(cx2, cy2);
        }

        public Bezier(DoublePoint startPoint, DoublePoint controlPoint1, DoublePoint controlPoint2, DoublePoint endPoint)
        {

            StartPoint = startPoint;
            EndPoint = endPoint;
            ControlPoint1 = controlPoint1;
            ControlPoint2 = controlPoint2;
        }

        /// <summary>
        /// Converts a quadratic curve to the equivalent cubic by placing each cubic control two
        /// thirds of the way from its endpoint toward the quadratic control. Example: start (0,0),
        /// control (3,3) and end (6,0) give controls (2,2) and (4,2).
        /// </summary>
        public static ScanCanvas.Figure.Bezier FromQuad(DoublePoint startPoint, DoublePoint controlPoint, DoublePoint endPoint)
        {
            DoublePoint p = startPoint;
            DoublePoint qp = controlPoint;
            DoublePoint p2 = endPoint;
            DoublePoint bp;
            bp = new DoublePoint();
            DoublePoint cp;
            cp = new DoublePoint();
            double cvt = 2.0 / 3.0;
            bp.X = p.X + ((qp.X - p.X) * cvt);
            bp.Y = p.Y + ((qp.Y - p.Y) * cvt);
            cp.X = p2.X + ((qp.X - p2.X) * cvt);
            cp.Y = p2.Y + ((qp.Y - p2.Y) * cvt);
            return new Bezier(p, bp, cp, p2);
        }

        // IFreeFormSegment
        public Rect Bounds
        {
            get
            {
                // Each axis is handled on its own, using the curve's extreme values rather than
                // its control points, so this box can be smaller than ControlPointBounds.
                var xbound = GetBounds(StartPoint.X, ControlPoint1.X, ControlPoint2.X, EndPoint.X);
                var ybound = GetBounds(StartPoint.Y, ControlPoint1.Y, ControlPoint2.Y, EndPoint.Y);
                return new Rect(xbound.Item1, ybound.Item1, xbound.Item2 - xbound.Item1, ybound.Item2 - ybound.Item1);
            }
        }

        // IFreeFormSegment
        public Rect ControlPointBounds
        {
            get
            {
                // Box around all four points. Because the curve lies inside the convex hull of its
                // points, this box always contains the curve and is cheaper to get than Bounds.
                var xmin = Points.Select(p => p.X).Min();
                var ymin = Points.Select(p => p.Y).Min();
                var xmax = Points.Select(p => p.X).Max();
                var ymax = Points.Select(p => p.Y).Max();
                return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
            }
        }


        IEnumerable<DoublePoint> IFreeFormSegment.Points
        {
            get { return this.Points; }
        }
        /// <summary>
        /// A new array is built on each read, so writing into the returned array does not change
        /// the curve. The setter requires exactly four points in the order start, control 1,
        /// control 2, end, and throws ArgumentException otherwise.
        /// </summary>
        private DoublePoint[] Points
        {
            get { return new DoublePoint[] { StartPoint, ControlPoint1, ControlPoint2, EndPoint }; }
            set
            {
                if (value.Length != 4) throw new ArgumentException();

                StartPoint = value[0];
                ControlPoint1 = value[1];
                ControlPoint2 = value[2];
                EndPoint = value[3];
            }
        }

        public Polygon2D Polygon
        {
            get { return new Polygon2D(Points.Select(p => p.ToPoint2D())); }
            set { Points = value.Select(p => new DoublePoint(p)).ToArray(); }
        }


        /// <summary>
        /// Returns (min, max) of one coordinate of the curve for t in [0,1]. If both control values
        /// lie between the endpoints, the curve cannot leave that range, so the endpoints answer
        /// directly.
        /// </summary>
        private static Tuple<double, double> GetBounds(double x1, double cx1, double cx2, double x2)
        {
            var min1 = Math.Min(x1, x2);
            var max1 = Math.Max(x1, x2);

            if (min1 <= cx1 && cx1 <= max1 && min1 <= cx2 && cx2 <= max1)
                return Tuple.Create(min1, max1);

            // a, b and c are the t³, t² and t coefficients of the curve written as a·t³ + b·t² +
            // c·t + x1, so its derivative is 3a·t² + 2b·t + c.
            var a = x2 - 3 * (cx2 - cx1) - x1;
            var b = 3 * (cx2 - 2 * cx1 + x1);
            var c = 3 * (cx1 - x1);
            const double eps = 0.00001;
            var min = Math.Min(x1, x2);
            var max = Math.Max(x1, x2);
            // With a near zero the curve is the quadratic b·t² + c·t + x1, and its vertex value x1
            // − c²/(4b) is folded into the range. If b is also near zero, the range stays at the
            // endpoints.
            if (Math.Abs(a) < eps)
            {
                if (Math.Abs(b) > eps)
                {
                    var t = x1;
                    var p = -(c * c - 4 * b * t) / (4 * b);

                    if (p < min) min = p;
                    if (p > max) max = p;
                    return Tuple.Create(min, max);
                }
                else
                    return Tuple.Create(min, max);
            }
            // det is a quarter of the derivative's discriminant. When it is positive, the
            // stationary points are t = (−b ± √det)/(3a), and those inside [0,1] are evaluated in
            // Bernstein form. As written, the value at t1 can only lower min and the value at t2
            // can only raise max. When det ≤ 0, the endpoint range is returned.
            var det = b * b - 3 * a * c;
            if (det > 0)
            {
                var t1 = (-b + Math.Sqrt(det)) / (3.0 * a);
                if (0 <= t1 && t1 <= 1)
                {
                    var s = 1 - t1;
                    var p = s * s * s * x1 + 3 * s * s * t1 * cx1 + 3 * s * t1 * t1 * cx2 + t1 * t1 * t1 * x2;
                    if (p < min) min = p;
                }
                var t2 = (-b - Math.Sqrt(det)) / (3.0 * a);
                if (0 <= t2 && t2 <= 1)
                {
                    var s = 1 - t2;
                    var p = s * s * s * x1 + 3 * s * s * t2 * cx1 + 3 * s * t2 * t2 * cx2 + t2 * t2 * t2 * x2;
                    if (max < p) max = p;
                }
            }
            return Tuple.Create(min, max);
        }

        public IFreeFormSegment Clone()
        {

            return new Bezier(StartPoint, ControlPoint1, ControlPoint2, EndPoint);
        }

        public void Assign(IFreeFormSegment freeFormSegment)
        {
            // Only another Bezier is accepted; anything else throws ArgumentException and leaves
            // this curve unchanged.
            var bezier = freeFormSegment as Bezier;

            if (bezier != null)
            {
                StartPoint = bezier.StartPoint;
                ControlPoint1 = bezier.ControlPoint1;
                ControlPoint2 = bezier.ControlPoint2;
                EndPoint = bezier.EndPoint;

                // Clearing the cache makes the next Flattened read rebuild lines from the new
                // points instead of returning the old curve's lines.
                flattened = null;
                return;
            }
            throw new ArgumentException();
        }


        public IFreeFormSegment Convert(Func<DoublePoint, DoublePoint> func)
        {
            return new Bezier(func(StartPoint), func(ControlPoint1), func(ControlPoint2), func(EndPoint));
        }

        public IFreeFormSegment Rotate(DoublePoint centerPoint, double angle)
        {
            return Convert(p => p.RotateAround(angle, centerPoint));
        }

        public IFreeFormSegment ChangeScale(double scale)
        {
            // Scales about the origin (0,0), not about the curve itself.
            return Convert(p => new DoublePoint(p.X * scale, p.Y * scale));
        }

        public IFreeFormSegment MoveBy(double x, double y)
        {
            return Convert(p => new DoublePoint(p.X + x, p.Y + y));
        }


        public IFreeFormSegment TransformBy(Matrix<double> m)
        {
            return Convert(p => p.TransformBy(m));
        }

        public IFreeFormSegment Convert(AffineTransform affineTransform)
        {
            return Convert(affineTransform.Convert);
        }

        public bool IsPoint()
        {
            // True when all four points collapse to a single distinct value. GetPointAndAngle uses
            // this to skip flattening.
            return Points.Distinct().Count() == 1;
        }

        /// <summary>
        /// Splits at t = 0.5 by de Casteljau's construction: take midpoints of the control polygon,
        /// then midpoints of those. list[3], the midpoint of list[2] and list[4], is the curve
        /// point at t = 0.5. It ends the first half and starts the second, and together the halves
        /// trace the same curve.
        /// </summary>
        public IEnumerable<IFreeFormSegment> Divide()
        {
            DoublePoint mc = DoublePoint.MidPoint(ControlPoint1, ControlPoint2);

            var list = new DoublePoint[7];

            list[0] = StartPoint;
            list[1] = DoublePoint.MidPoint(StartPoint, ControlPoint1);
            list[2] = DoublePoint.MidPoint(list[1], mc);

            list[6] = EndPoint;
            list[5] = DoublePoint.MidPoint(ControlPoint2, EndPoint);
            list[4] = DoublePoint.MidPoint(mc, list[5]);

            list[3] = DoublePoint.MidPoint(list[2], list[4]);

            var halves = new List<IFreeFormSegment>();
            halves.Add(new Bezier(list[0], list[1], list[2], list[3]));
            halves.Add(new Bezier(list[3], list[4], list[5], list[6]));

            return halves;
        }



        /// <summary>
        /// The curve counts as straight when each control point lies strictly within d, per axis,
        /// of the chord point one third (ControlPoint1) or two thirds (ControlPoint2) along; evenly
        /// spaced collinear controls give exactly the line. Example: start (0,0) and end (3,0)
        /// expect controls near (1,0) and (2,0).
        /// </summary>
        public bool IsStraight(double d = 1.0)
        {
            var pt = Points;

            var tx1 = (+2.0 * pt[0].X + pt[3].X) / 3.0;
            var tx2 = (pt[0].X + 2.0 * pt[3].X) / 3.0;
            var ty1 = (+2.0 * pt[0].Y + pt[3].Y) / 3.0;
            var ty2 = (pt[0].Y + 2.0 * pt[3].Y) / 3.0;

            return Math.Abs(tx1 - pt[1].X) < d &&
                     Math.Abs(tx2 - pt[2].X) < d &&
                     Math.Abs(ty1 - pt[1].Y) < d &&
                     Math.Abs(ty2 - pt[2].Y) < d;
        }

        private IList<Line> flattened = null;
        /// <summary>
        /// Built lazily on the first read and kept until Assign clears it.
        /// </summary>
        public IEnumerable<Line> Flattened { get { return flattened ?? (flattened = GetFlattened().ToList()); } }
        /// <summary>
        /// Always divides at least once, so the result holds at least two lines. A half that is
        /// straight within d becomes its chord; otherwise it is divided again. The recursive call
        /// uses the default tolerance, not d.
        /// </summary>
        private IEnumerable<Line> GetFlattened(double d = 1.0)
        {
            foreach (var bezier in this.Divide().Cast<Bezier>())
            {
                if (bezier.IsStraight(d))
                {
                    yield return bezier.ChangeSegmentType();
                }
                else
                {
                    foreach (Line line in bezier.GetFlattened())
                    {
                        yield return line;
                    }
                }
            }
        }

        /// <summary>
        /// Check if this curve intersects the given segment.
        /// </summary>
        public bool IntersectsWith(IFreeFormSegment seg)
        {
            // Check if bounding boxes collide. If there's no collision, the curves don't either.
            if (!this.ControlPointBounds.IntersectsWith(seg.ControlPointBounds, 1)) return false;
            // If the curve is straight, simply check collision for a line.
            if (IsStraight(1))
            {
                return ChangeSegmentType().IntersectsWith(seg);
            }
            // If neither condition are satisfied, split the curve and try collision detection again.
            return Divide().Any(part => part.IntersectsWith(seg));
        }




        public Line ChangeSegmentType()
        {
            return new Line(StartPoint, EndPoint);
        }

        // IFreeFormSegment
        IFreeFormSegment IFreeFormSegment.ChangeSegmentType()
        {
            return ChangeSegmentType();
        }

        public double Length
        {
            // Sum of chord lengths of the flattened pieces. A chord is never longer than its arc,
            // so this never exceeds the true arc length.
            get { return Flattened.Sum(part => part.Length); }
        }




        public IFreeFormSegment Reverse()
        {
            // Swapping the control points too keeps the same curve shape, traced from the other
            // end.
            return new Bezier(EndPoint, ControlPoint2, ControlPoint1, StartPoint);
        }


        /// <summary>
        /// position is a distance along the flattened polyline from StartPoint. Each line's length
        /// is subtracted until position falls within a line, and that line supplies the point and
        /// angle.
        /// </summary>
        public Tuple<DoublePoint, Angle> GetPointAndAngle(double position)
        {
            if (IsPoint())
            {
                return Tuple.Create(StartPoint, Angle.FromDegrees(0));
            }

            foreach (var segment in Flattened)
            {
                if (position > segment.Length)
                {
                    position -= segment.Length;
                    continue;
                }
                return segment.GetPointAndAngle(position);
            }
            // When position exceeds the total length, the leftover distance is extrapolated from
            // EndPoint along the direction from ControlPoint2 to EndPoint, the end tangent. That
            // same angle is returned.
            var a = Angle.FromRadians(Math.Atan2(EndPoint.Y - ControlPoint2.Y, EndPoint.X - ControlPoint2.X));
            return Tuple.Create(new DoublePoint((EndPoint.ToPoint2D() + new Vector2D(position, a))), a);
        }

        /// <summary>
        /// Picks the flattened line whose GetPosition gives the smallest second item. It then adds
        /// the lengths of all lines before it to that line's first item, turning a position on one
        /// line into one along the whole curve. The second item is passed through unchanged.
        /// </summary>
        public Tuple<double, double> GetPosition(DoublePoint point)
        {
            var list = Flattened.ToList();

            var target = list.OrderBy(part => part.GetPosition(point).Item2).First();

            double offset = 0;

            foreach (var part in list)
            {
                if (part != target)
                {
                    offset += part.Length;
                }
                else
                {
                    var tmp = part.GetPosition(point);
                    return Tuple.Create(tmp.Item1 + offset, tmp.Item2);
                }
            }
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            // Written as a cubic "C" path command with no start point, since such a command
            // continues from the current point.
            return string.Format("C{0} {1} {2}", ControlPoint1, ControlPoint2, EndPoint);
        }
    }
}
