using System;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// Vector in the plane. Angles are measured from +X towards +Y.
    /// </summary>
    public struct Vector2D
    {
        /// <summary>
        /// Gets the X component.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Y component.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Creates a vector from its components.
        /// </summary>
        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Creates a vector of the given length pointing in the given direction.
        /// </summary>
        public Vector2D(double length, Angle angle)
            : this(length * Math.Cos(angle.Radians), length * Math.Sin(angle.Radians))
        {
        }

        /// <summary>
        /// Gets the length of the vector.
        /// </summary>
        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// Gets the direction of the vector, between -180 and 180 degrees.
        /// </summary>
        public Angle Angle => Angle.FromRadians(Math.Atan2(Y, X));

        /// <summary>
        /// Returns the vector of length 1 in the same direction.
        /// </summary>
        public Vector2D Normalize()
        {
            var length = Length;
            return new Vector2D(X / length, Y / length);
        }

        /// <summary>
        /// Returns this vector turned by the given angle.
        /// </summary>
        public Vector2D Rotate(Angle angle)
        {
            var cos = Math.Cos(angle.Radians);
            var sin = Math.Sin(angle.Radians);
            return new Vector2D(X * cos - Y * sin, X * sin + Y * cos);
        }

        /// <summary>
        /// Returns the z component of the cross product, X * other.Y - Y * other.X.
        /// </summary>
        public double CrossProduct(Vector2D other)
        {
            return X * other.Y - Y * other.X;
        }

        /// <summary>Scales a vector.</summary>
        public static Vector2D operator *(Vector2D v, double c)
        {
            return new Vector2D(v.X * c, v.Y * c);
        }
    }
}
