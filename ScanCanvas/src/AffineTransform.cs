using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Geometry;

namespace ScanCanvas
{
    /// <summary>
    /// Affine transform of a cut file piece, given by its matrix.
    /// </summary>
    public class AffineTransform : MatrixTransform
    {
        /// <summary>
        /// Creates the transform from a 3x3 matrix.
        /// </summary>
        public AffineTransform(Matrix<double> matrix) : base(matrix) { }
    }
}
