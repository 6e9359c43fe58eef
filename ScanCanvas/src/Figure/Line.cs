/*
 * Models a straight segment of a free-form figure by its two endpoints. It supplies the geometry
 * the figure code needs: transforms, splitting, conversion to a cubic Bezier, intersection tests
 * and locating a point along the segment. Every transform goes through Convert, which builds a new
 * Line from mapped endpoints and leaves the original unchanged. Intersection with a Bezier is
 * passed to the Bezier's own test.
 */
using ScanCanvas.Collections;
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas.Figure
{
    public class Line : CollectableBase, IFreeFormSegment, ILine
    {
        /// <summary>
        /// This is an absolute tolerance on the cross product of the two direction vectors.
        /// Near-parallel or very short segments fall under it and are treated as not intersecting.
        /// </summary>
        const double COMPUTE_ERROR = 0.00001;

        #region IFreeFormSegment Members

        public FreeFormSegmentType Type
        {
            get { return FreeFormSegmentType.Line; }
        }

        #region private members

        private double X0
        {
            get { return StartPoint.X; }
        }

        private double X1
        {
            get { return EndPoint.X; }
        }

        private double Y0
        {
            get { return StartPoint.Y; }
        }

        private double Y1
        {
            get { return EndPoint.Y; }
        }
        #endregion

        /// <summary>
        /// Direction from start to end. Its length is the segment's length, and its angle is the
        /// segment's heading.
        /// </summary>
        ScanCanvas.Geometry.Vector2D Vector
        {
            get
            {
                return this.EndPoint.ToPoint2D() - this.StartPoint.ToPoint2D();
            }
        }

        public DoublePoint StartPoint { get; set; }

        public DoublePoint EndPoint { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Line()
            : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// コンストラクタ DoublePoint対応
        /// </summary>
        public Line(DoublePoint startPoint, DoublePoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Line(double x1, double y1, double x2, double y2)
            : this(new DoublePoint(x1, y1), new DoublePoint(x2, y2))
        {
        }

        /// <summary>
        /// Creates a new Line from the current coordinates, so later changes to this segment's
        /// points do not affect the clone.
        /// </summary>
        public IFreeFormSegment Clone()
        {
            return new Line(StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y);
        }

        /// <summary>
        /// Only another Line can be assigned. Any other segment type throws ArgumentException.
        /// </summary>
        public void Assign(IFreeFormSegment freeFormSegment)
        {
            if (freeFormSegment is Line)
            {
                var line = ((Line)freeFormSegment);
                this.StartPoint = line.StartPoint;
                this.EndPoint = line.EndPoint;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// 座標処理した値で新規線分オブジェクトを生成して返す
        /// </summary>
        public IFreeFormSegment Convert(Func<DoublePoint, DoublePoint> func)
        {
            // The mapping is applied separately to the two endpoints. This is enough for a
            // straight segment under linear or affine maps, which keep lines straight.
            return new Line(func(StartPoint), func(EndPoint));
        }

        /// <summary>
        /// 回転した新規線分オブジェクトを返す
        /// </summary>
        public IFreeFormSegment Rotate(DoublePoint centerPoint, double angle)
        {
            return Convert(p => p.RotateAround(angle, centerPoint));
        }

        /// <summary>
        /// ChangeScale後線分オブジェクトを返す
        /// </summary>
        public IFreeFormSegment ChangeScale(double scale)
        {
            return Convert(p => p.Scale(scale));
        }

        /// <summary>
        /// 移動後線分オブジェクトを返す
        /// </summary>
        public IFreeFormSegment MoveBy(double x, double y)
        {
            return Convert(p => new DoublePoint(p.X + x, p.Y + y));
        }

        /// <summary>
        /// 変換行列適用後クローンを返す
        /// </summary>
        public IFreeFormSegment TransformBy(Matrix<double> m)
        {
            return Convert(p => p.TransformBy(m));
        }

        /// <summary>
        /// アフィンTransform適用後線分オブジェクトを返す
        /// </summary>
        public IFreeFormSegment Convert(AffineTransform affineTransform)
        {
            return Convert(affineTransform.Convert);
        }

        /// <summary>
        /// True for a zero-length segment. GetPointAndAngle relies on this to avoid normalizing a
        /// zero vector.
        /// </summary>
        public bool IsPoint()
        {
            return StartPoint == EndPoint;
        }

        /// <summary>
        /// 中点で2分割した線分列を返す
        /// </summary>
        public IEnumerable<IFreeFormSegment> Divide()
        {
            // For example, (0,0)-(4,2) splits at (2,1) into (0,0)-(2,1) and (2,1)-(4,2).
            var centerPoint = DoublePoint.MidPoint(StartPoint, EndPoint);
            return new Line[]
            {
                new Line(StartPoint, centerPoint),
                new Line(centerPoint, EndPoint),
            };
        }

        /// <summary>
        /// ベジェ曲線への変換
        /// </summary>
        public Bezier ChangeSegmentType()
        {
            // The two control points are placed at one third and two thirds along the segment. The
            // resulting cubic Bezier traces the same straight line at even speed. For example,
            // (0,0)-(3,6) gives controls (1,2) and (2,4).
            var xoffset = (X1 - X0) / 3.0;
            var yoffset = (Y1 - Y0) / 3.0;
            return new Bezier(
                StartPoint,
                new DoublePoint(X0 + xoffset, Y0 + yoffset),
                new DoublePoint(X0 + (xoffset * 2), Y0 + (yoffset * 2)),
                EndPoint);
        }
        IFreeFormSegment IFreeFormSegment.ChangeSegmentType() { return ChangeSegmentType(); }

        public Rect Bounds
        {
            get
            {
                return new Rect(StartPoint, EndPoint);
            }
        }

        public Rect ControlPointBounds
        {
            get { return Bounds; }
        }

        /// <summary>
        /// 始点，終点のリスト
        /// </summary>
        public IEnumerable<DoublePoint> Points
        {
            get
            {
                return new DoublePoint[] { StartPoint, EndPoint };
            }
        }

        public Polygon2D Polygon
        {
            get
            {
                return new Polygon2D(new[] { StartPoint.ToPoint2D(), EndPoint.ToPoint2D() });
            }
            // The setter reads only indices 0 and 1, so the polygon needs at least two points. Any
            // further points are ignored.
            set
            {
                StartPoint = new DoublePoint(value[0]);
                EndPoint = new DoublePoint(value[1]);
            }
        }

        /// <summary>
        /// ベジェを平坦化した直線群
        /// </summary>
        public IEnumerable<Line> Flattened { get { return this.AsEnumerable(); } }

        /// <summary>
        /// 交差判定(重なった場合の結果は未定義)
        /// </summary>
        public bool IntersectsWith(IFreeFormSegment seg)
        {
            // Solves A + t·d1 = C + u·d2 with cross products, where A and d1 are this start and
            // direction and C and d2 are the other's. Taking cross as x1·y2 − y1·x2: for
            // (0,0)-(2,0) and (1,-1)-(1,1), S = 4, AC = (-1,1), T = 2 and U = 2, so t = u = 0.5
            // and the test is true.
            if (seg is Line)
            {
                var line = (Line)seg;
                var S = Vector.CrossProduct(line.Vector);
                var AC = StartPoint.ToPoint2D() - seg.StartPoint.ToPoint2D();
                var T = line.Vector.CrossProduct(AC);
                var U = Vector.CrossProduct(AC);

                // Parallel segments return false here, even collinear ones that overlap.
                if (Math.Abs(S) < COMPUTE_ERROR)
                {
                    return false;
                }

                var t = T / S;
                var u = U / S;

                // The crossing must lie within both segments. Touching at an endpoint (t or u
                // equal to 0 or 1) counts as an intersection.
                if (0 <= t && t <= 1 && 0 <= u && u <= 1)
                {
                    return true;
                }
                return false;
            }
            else if (seg is Bezier)
            {
                // The Bezier class performs the test with the arguments swapped. Any other segment
                // type gives false.
                return seg.IntersectsWith(this);
            }
            return false;
        }

        public double Length
        {
            get { return Vector.Length; }
        }
        #endregion

        public IFreeFormSegment Reverse()
        {
            return new Line(EndPoint, StartPoint);
        }

        /// <summary>
        /// position is a distance from the start along the segment and is not clamped to the
        /// segment's length. The angle returned is the segment's heading.
        /// </summary>
        public Tuple<DoublePoint, Angle> GetPointAndAngle(double position)
        {
            // 線分の長さが0だった時
            if (IsPoint())
            {
                return Tuple.Create(StartPoint, Angle.FromDegrees(0));
            }

            // For (0,0)-(4,0) with position 1, the unit vector times 1 gives (1,0) at angle 0.
            return Tuple.Create(new DoublePoint(StartPoint.ToPoint2D() + Vector.Normalize() * position), Vector.Angle);
        }

        /// <summary>
        /// Returns the distance along the segment to p's projection and the distance from p to the
        /// segment. Both are clamped to the endpoints when the projection falls outside.
        /// </summary>
        public Tuple<double, double> GetPosition(DoublePoint p)
        {
            p.SubXY(StartPoint);
            // Rotating by minus the heading lays the segment along the positive X axis. X is then
            // the distance along the segment and Y the perpendicular offset.
            p = p.RotateAround(-Vector.Angle.Degrees, new DoublePoint());
            var length = Length;
            // If the projection falls before the start, the position is 0 and the distance is
            // measured to the start point. If it falls past the end, the position is the segment's
            // length and the distance is measured to (length, 0), the end point.
            if (p.X < 0)
            {
                return Tuple.Create(0.0, Utils.Distance(p.X, p.Y));
            }
            else if (p.X > length)
            {
                return Tuple.Create(length, Utils.Distance(p.X, p.Y, length, 0));
            }
            // Inside the segment, the offset is |Y|. For (0,0)-(4,0) and p = (2,-3), this gives
            // (2, 3).
            return Tuple.Create(p.X, Math.Abs(p.Y));
        }

        /// <summary>
        /// Only the end point is written, after an L, so the start is taken from the preceding
        /// segment's end.
        /// </summary>
        public override string ToString()
        {
            return $"L{EndPoint}";
        }
    }
}
