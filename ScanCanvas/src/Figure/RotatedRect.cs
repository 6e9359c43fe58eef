/*
 * Holds the four corners of a possibly rotated rectangle together with its edge midpoints and
 * center, and derives from them the axis-aligned box that encloses it. One constructor takes the
 * corners directly; the other rotates a Rect's corners around that Rect's center. GetPoint returns
 * one of the eight handle points, and Contains tests a point against the rotated outline itself,
 * not the enclosing box.
 */
using System;
using System.Linq;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    public class RotatedRect
    {
        /// <summary>
        /// Center is the midpoint of the TopLeft to BottomRight diagonal, which is the true center
        /// only when the four points form a parallelogram.
        /// </summary>
        public RotatedRect(DoublePoint topLeft, DoublePoint topRight, DoublePoint bottomLeft, DoublePoint bottomRight)
        {
            this.TopLeft = topLeft;
            this.TopCenter = new DoublePoint((topRight.X + topLeft.X) / 2d, (topRight.Y + topLeft.Y) / 2d);
            this.TopRight = topRight;
            this.CenterLeft = new DoublePoint((bottomLeft.X + topLeft.X) / 2d, (bottomLeft.Y + topLeft.Y) / 2d);
            this.Center = new DoublePoint((topLeft.X + bottomRight.X) / 2d, (topLeft.Y + bottomRight.Y) / 2d);
            this.CenterRight = new DoublePoint((bottomRight.X + topRight.X) / 2d, (bottomRight.Y + topRight.Y) / 2d);
            this.BottomLeft = bottomLeft;
            this.BottomCenter = new DoublePoint((bottomRight.X + bottomLeft.X) / 2d, (bottomRight.Y + bottomLeft.Y) / 2d);
            this.BottomRight = bottomRight;
        }

        /// <summary>
        /// Only the corners are rotated; the edge midpoints are taken between rotated corners, so
        /// they stay on the rotated edges.
        /// </summary>
        public RotatedRect(Rect rect, double angle)
        {
            this.Center = rect.CenterPoint;
            this.TopLeft = rect.TopLeft.RotateAround(angle, this.Center);
            this.TopRight = rect.TopRight.RotateAround(angle, this.Center);
            this.BottomLeft = rect.BottomLeft.RotateAround(angle, this.Center);
            this.BottomRight = rect.BottomRight.RotateAround(angle, this.Center);

            this.TopCenter = DoublePoint.MidPoint(this.TopLeft, this.TopRight);
            this.CenterLeft = DoublePoint.MidPoint(this.TopLeft, this.BottomLeft);
            this.CenterRight = DoublePoint.MidPoint(this.TopRight, this.BottomRight);
            this.BottomCenter = DoublePoint.MidPoint(this.BottomLeft, this.BottomRight);
        }

        #region Position

        public DoublePoint TopLeft { get; }
        public DoublePoint TopCenter { get; }
        public DoublePoint TopRight { get; }
        public DoublePoint CenterLeft { get; }
        public DoublePoint Center { get; }
        public DoublePoint CenterRight { get; }
        public DoublePoint BottomLeft { get; }
        public DoublePoint BottomCenter { get; }
        public DoublePoint BottomRight { get; }
        #endregion Position

        #region Edges

        /// <summary>
        /// Left, Right, Top and Bottom bound the corners on each axis, so Width and Height describe
        /// the enclosing box, not the rotated sides. Example: a 10 by 10 square centered at (5,5)
        /// with its corners turned 45 degrees gives Left and Top of about -2.07 and Width of about
        /// 14.14.
        /// </summary>
        public double Left
        {
            get
            {
                return Min(this.TopLeft.X, this.TopRight.X, this.BottomLeft.X, this.BottomRight.X);
            }
        }

        public double Right
        {
            get
            {
                return Max(this.TopLeft.X, this.TopRight.X, this.BottomLeft.X, this.BottomRight.X);
            }
        }

        public double Top
        {
            get
            {
                return Min(this.TopLeft.Y, this.TopRight.Y, this.BottomLeft.Y, this.BottomRight.Y);
            }
        }

        public double Bottom
        {
            get
            {
                return Max(this.TopLeft.Y, this.TopRight.Y, this.BottomLeft.Y, this.BottomRight.Y);
            }
        }

        public double CenterX
        {
            get { return (this.Left + this.Right) / 2d; }
        }

        public double CenterY
        {
            get { return (this.Top + this.Bottom) / 2d; }
        }

        public double Width
        {
            get { return this.Right - this.Left; }
        }

        public double Height
        {
            get { return this.Bottom - this.Top; }
        }

        /// <summary>
        /// The same enclosing box, as a Rect.
        /// </summary>
        public Rect Rect
        {
            get
            {
                return new Rect(this.Left, this.Top, this.Right - this.Left, this.Bottom - this.Top);
            }
        }

        private static double Min(params double[] values)
        {
            return values.Min();
        }

        private static double Max(params double[] values)
        {
            return values.Max();
        }

        #endregion Edges

        public DoublePoint GetPoint(PointPosition pos)
        {
            switch (pos)
            {
                case PointPosition.TopLeft:
                    return this.TopLeft;
                case PointPosition.CenterLeft:
                    return this.CenterLeft;
                case PointPosition.BottomLeft:
                    return this.BottomLeft;
                case PointPosition.TopCenter:
                    return this.TopCenter;
                case PointPosition.BottomCenter:
                    return this.BottomCenter;
                case PointPosition.TopRight:
                    return this.TopRight;
                case PointPosition.CenterRight:
                    return this.CenterRight;
                case PointPosition.BottomRight:
                    return this.BottomRight;
                // Any value besides these eight handles throws.
                default:
                    throw new ArgumentException("PointPositionに間違いがあります。");
            }
        }

        public bool Equals(RotatedRect rect)
        {
            // Compares only the four corners, since the midpoints and center follow from them.
            return rect.TopLeft == this.TopLeft && rect.TopRight == this.TopRight
                && rect.BottomLeft == this.BottomLeft && rect.BottomRight == this.BottomRight;
        }

        public override int GetHashCode()
        {
            // An XOR of the corner hashes, so the same corners in swapped roles hash alike while
            // Equals still tells them apart.
            return this.TopLeft.GetHashCode() ^ this.TopRight.GetHashCode() ^ this.BottomLeft.GetHashCode() ^ this.BottomRight.GetHashCode();
        }

        /// <summary>
        /// 点がこの矩形内に含まれているかどうかを判断する.
        /// </summary>
        /// <param name="x">判定する点の x 座標.</param>
        /// <param name="y">判定する点の y 座標.</param>
        public bool Contains(double x, double y)
        {
            // Counts how many edges a ray from the point toward larger x crosses; an odd count
            // means inside.
            int count = 0;
            // TopLeft repeats at the end to close the outline.
            var points = new[] { 
                this.TopLeft, this.TopRight, this.BottomRight, this.BottomLeft, this.TopLeft
            };
            for (var i = 0; i < points.Length - 1; i++)
            {
                var p1 = points[i];
                var p2 = points[i + 1];
                // An edge counts only when y lies in its half-open span, so a ray through a shared
                // corner is counted once and horizontal edges never count.
                if ((p1.Y <= y && p2.Y > y) || (p1.Y > y && p2.Y <= y))
                {
                    var intersection = (y - p1.Y) / (p2.Y - p1.Y);
                    // Example: corners (0,0) to (10,10) and point (5,5): only the right edge at x
                    // 10 lies past 5, so the count is 1 and the point is inside. A point on the
                    // left or top edge tests inside, and one on the right or bottom edge tests
                    // outside.
                    if (x < p1.X + intersection * (p2.X - p1.X))
                    {
                        count++;
                    }
                }
            }
            return count % 2 == 1;
        }
    }
}
