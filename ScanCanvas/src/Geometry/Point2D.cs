using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// Point in the plane, paired with <see cref="Vector2D"/> for the vector arithmetic of segments.
    /// </summary>
    public struct Point2D
    {
        /// <summary>
        /// Gets the X coordinate.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Y coordinate.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Creates a point from its coordinates.
        /// </summary>
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Returns this point mapped by a 3x3 affine matrix that acts on column vectors (x, y, 1).
        /// </summary>
        public Point2D TransformBy(Matrix<double> m)
        {
            return new Point2D(m[0, 0] * X + m[0, 1] * Y + m[0, 2], m[1, 0] * X + m[1, 1] * Y + m[1, 2]);
        }

        /// <summary>Moves a point by a vector.</summary>
        public static Point2D operator +(Point2D p, Vector2D v)
        {
            return new Point2D(p.X + v.X, p.Y + v.Y);
        }

        /// <summary>The vector from the second point to the first.</summary>
        public static Vector2D operator -(Point2D p1, Point2D p2)
        {
            return new Vector2D(p1.X - p2.X, p1.Y - p2.Y);
        }
    }
}
