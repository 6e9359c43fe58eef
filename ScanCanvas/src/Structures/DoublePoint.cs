using System;
using System.Collections.Generic;
using System.Globalization;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Geometry;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// Point with double coordinates, in SC units on the canvas.
    /// </summary>
    public struct DoublePoint : IEquatable<DoublePoint>
    {
        /// <summary>
        /// Returns the origin (0,0).
        /// </summary>
        public static DoublePoint Empty()
        {
            return new DoublePoint(0, 0);
        }

        /// <summary>
        /// Gets or sets the X coordinate.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the Y coordinate.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Creates a point from its coordinates.
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public DoublePoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Creates a point from a geometry point.
        /// </summary>
        /// <param name="p">Point2D value</param>
        public DoublePoint(Point2D p) : this(p.X, p.Y) { }

        /// <summary>
        /// Returns the point halfway between two points.
        /// </summary>
        public static DoublePoint MidPoint(DoublePoint p1, DoublePoint p2)
        {
            return new DoublePoint((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        }

        /// <summary>
        /// Returns this point turned by the given degrees about a centre. Positive angles turn from
        /// +X towards +Y, which is clockwise on a screen whose Y axis points down.
        /// </summary>
        /// <param name="degrees">Angle in degrees</param>
        /// <param name="center">Centre of rotation</param>
        public DoublePoint RotateAround(double degrees, DoublePoint center)
        {
            var rad = degrees * Math.PI / 180;
            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);
            var dx = X - center.X;
            var dy = Y - center.Y;
            return new DoublePoint(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
        }

        /// <summary>
        /// Returns this point mapped by a 3x3 affine matrix that acts on column vectors (x, y, 1).
        /// </summary>
        public DoublePoint TransformBy(Matrix<double> m)
        {
            return new DoublePoint(m[0, 0] * X + m[0, 1] * Y + m[0, 2], m[1, 0] * X + m[1, 1] * Y + m[1, 2]);
        }

        /// <summary>
        /// Returns this point with both coordinates multiplied by the scale.
        /// </summary>
        public DoublePoint Scale(double scale)
        {
            return new DoublePoint(X * scale, Y * scale);
        }

        /// <summary>
        /// Moves this point by the given amounts.
        /// </summary>
        public void AddXY(double dx, double dy)
        {
            X += dx;
            Y += dy;
        }

        /// <summary>
        /// Moves this point by minus the given point's coordinates.
        /// </summary>
        public void SubXY(DoublePoint p)
        {
            X -= p.X;
            Y -= p.Y;
        }

        /// <summary>
        /// Moves this point by the given point's coordinates.
        /// </summary>
        public void AddXY(DoublePoint p)
        {
            AddXY(p.X, p.Y);
        }

        /// <summary>
        /// Returns this point followed by the given points.
        /// </summary>
        public IEnumerable<DoublePoint> Concat(IEnumerable<DoublePoint> points)
        {
            yield return this;
            foreach (var p in points)
            {
                yield return p;
            }
        }

        /// <summary>
        /// Converts this point to a geometry point.
        /// </summary>
        public Point2D ToPoint2D()
        {
            return new Point2D(X, Y);
        }

        /// <summary>Adds the coordinates of two points.</summary>
        public static DoublePoint operator +(DoublePoint p1, DoublePoint p2)
        {
            return new DoublePoint(p1.X + p2.X, p1.Y + p2.Y);
        }

        /// <summary>Subtracts the coordinates of two points.</summary>
        public static DoublePoint operator -(DoublePoint p1, DoublePoint p2)
        {
            return new DoublePoint(p1.X - p2.X, p1.Y - p2.Y);
        }

        /// <summary>Multiplies both coordinates by a value.</summary>
        public static DoublePoint operator *(DoublePoint p, double c)
        {
            return new DoublePoint(p.X * c, p.Y * c);
        }

        /// <summary>Divides both coordinates by a value.</summary>
        public static DoublePoint operator /(DoublePoint p, double c)
        {
            return new DoublePoint(p.X / c, p.Y / c);
        }

        /// <summary>Tells whether two points have equal coordinates.</summary>
        public static bool operator ==(DoublePoint p1, DoublePoint p2)
        {
            return p1.Equals(p2);
        }

        /// <summary>Tells whether two points differ.</summary>
        public static bool operator !=(DoublePoint p1, DoublePoint p2)
        {
            return !p1.Equals(p2);
        }

        /// <summary>The shape engine's point with the same coordinates.</summary>
        public static implicit operator FPoint(DoublePoint p) => new FPoint(p.X, p.Y);

        /// <summary>The point with the same coordinates as the shape engine's point.</summary>
        public static implicit operator DoublePoint(FPoint p) => new DoublePoint(p.X, p.Y);

        /// <summary>
        /// Tells whether the given point has exactly the same coordinates.
        /// </summary>
        public bool Equals(DoublePoint other)
        {
            return X == other.X && Y == other.Y;
        }

        /// <summary>
        /// Tells whether the object is a DoublePoint with the same coordinates.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DoublePoint p && Equals(p);
        }

        /// <summary>
        /// Hash code from both coordinates.
        /// </summary>
        public override int GetHashCode()
        {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        /// <summary>
        /// The coordinates as "x,y" in the invariant culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
}
