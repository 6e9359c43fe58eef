using System;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Structures;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// 2D affine matrices held as 3x3 MathNet matrices acting on column vectors (x, y, 1): rows
    /// [M11 M21 OffsetX], [M12 M22 OffsetY], [0 0 1], as in SVG's matrix(a, b, c, d, e, f).
    /// </summary>
    public class Matrix
    {
        /// <summary>Gets the x scale term a.</summary>
        public double M11 { get; }

        /// <summary>Gets the term b, which adds x to the new y.</summary>
        public double M12 { get; }

        /// <summary>Gets the term c, which adds y to the new x.</summary>
        public double M21 { get; }

        /// <summary>Gets the y scale term d.</summary>
        public double M22 { get; }

        /// <summary>Gets the x translation e.</summary>
        public double OffsetX { get; }

        /// <summary>Gets the y translation f.</summary>
        public double OffsetY { get; }

        /// <summary>
        /// Reads the six affine terms of a 3x3 matrix.
        /// </summary>
        public Matrix(Matrix<double> m)
        {
            M11 = m[0, 0];
            M12 = m[1, 0];
            M21 = m[0, 1];
            M22 = m[1, 1];
            OffsetX = m[0, 2];
            OffsetY = m[1, 2];
        }

        /// <summary>
        /// Returns the identity matrix.
        /// </summary>
        public static Matrix<double> Create()
        {
            return Matrix<double>.Build.DenseIdentity(3);
        }

        /// <summary>
        /// Builds the matrix from its six terms, in the order of SVG's matrix(a, b, c, d, e, f).
        /// </summary>
        public static Matrix<double> Create(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            return Matrix<double>.Build.DenseOfColumnMajor(3, 3, new[] { m11, m12, 0, m21, m22, 0, offsetX, offsetY, 1 });
        }

        /// <summary>
        /// Rotation about (centerX, centerY); positive angles turn +X towards +Y.
        /// </summary>
        public static Matrix<double> Rotate(Angle angle, double centerX, double centerY)
        {
            var cos = Math.Cos(angle.Radians);
            var sin = Math.Sin(angle.Radians);
            // Moving the centre to the origin, turning and moving back gives these offsets.
            return Create(cos, sin, -sin, cos,
                centerX - cos * centerX + sin * centerY,
                centerY - sin * centerX - cos * centerY);
        }

        /// <summary>
        /// Scale about the origin.
        /// </summary>
        public static Matrix<double> Scale(double scaleX, double scaleY)
        {
            return Create(scaleX, 0, 0, scaleY, 0, 0);
        }

        /// <summary>
        /// Translation by (x, y).
        /// </summary>
        public static Matrix<double> Translate(double x, double y)
        {
            return Create(1, 0, 0, 1, x, y);
        }

        /// <summary>
        /// Returns the point mapped by the matrix.
        /// </summary>
        public static DoublePoint TransformBy(DoublePoint p, Matrix<double> m)
        {
            return p.TransformBy(m);
        }
    }
}
