using System;
using System.Globalization;
using PointF = System.Drawing.PointF;
using FCMMatrix = ScanCanvas.Geometry.Matrix;
using LinearAlgebra = MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.DataTypes;

namespace ScanCanvas.Figure.Svg.Transforms
{
    /// <summary>
    /// Represents the matrix transformation definiton class.
    /// </summary>
    public sealed class SvgMatrix : ISvgTransform
    {
        /// <summary>
        /// Initializes a new instance of object.
        /// </summary>
        /// <param name="m">A data collection of transform matrix.</param>
        public SvgMatrix(System.Collections.Generic.List<Double> m)
        {
            // The list is kept as given, not copied, so later changes by the caller change this
            // transform. It must hold at least six values, or Matrix and ToString will throw.
            points = m;
        }

        /// <summary>
        /// Initializes a new instance of object.
        /// </summary>
        /// <param name="matrix">A data collection of transform matrix.</param>
        public SvgMatrix(LinearAlgebra.Matrix<Double> matrix)
        {
            var m = new FCMMatrix(matrix);
            // Stored in the order matrix(a, b, c, d, e, f) that Matrix and ToString read back.
            points = new System.Collections.Generic.List<Double>() { m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY };
        }

        private System.Collections.Generic.List<Double> points;
        /// <summary>
        /// Gets the <see cref="MathNet.Numerics.LinearAlgebra.Matrix{T}"/> representing the transform value.
        /// </summary>
        public LinearAlgebra.Matrix<Double> Matrix
        {
            get
            {
                // Column-major, so the columns are (a,b,0), (c,d,0) and (e,f,1), giving rows [a c
                // e], [b d f], [0 0 1] for column vectors (x, y, 1). For example, matrix(1, 0, 0,
                // 1, 10, 20) moves (0,0) to (10,20).
                return LinearAlgebra.Matrix<Double>.Build.DenseOfColumnMajor(3, 3,
                    new Double[] {
                        points[0], points[1], 0.0f,
                        points[2], points[3], 0.0f,
                        points[4], points[5], 1.0f });
            }
        }

        /// <summary>
        /// Gets a string that represents the matrix.
        /// </summary>
        /// <returns>A string that represents the value.</returns>
        public override string ToString()
        {
            // Invariant format keeps '.' as the decimal separator whatever the current culture is.
            return String.Format(NumberFormatInfo.InvariantInfo, "matrix({0}, {1}, {2}, {3}, {4}, {5})",
                points[0], points[1], points[2], points[3], points[4], points[5]);
        }

        /// <summary>
        /// Create a new instance of this object filled with the same values.
        /// </summary>
        public ISvgTransform Clone()
        {
            // Copies the list so the clone and this instance never share storage.
            return new SvgMatrix(new System.Collections.Generic.List<Double>(points));
        }

        /// <summary>
        /// Convert a matrix to a svg matrix.
        /// </summary>
        /// <param name="matrix">MathNet.Matrix.</param>
        /// <returns>ScanCanvas.Figure.Svg.Transforms.SvgMatrix.</returns>
        public static implicit operator SvgMatrix(LinearAlgebra.Matrix<Double> matrix)
        {
            return new SvgMatrix(matrix);
        }

    }
}
