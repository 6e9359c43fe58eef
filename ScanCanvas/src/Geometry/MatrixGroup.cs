using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// Affine matrices applied one after another, in the order they are added.
    /// </summary>
    public class MatrixGroup
    {
        /// <summary>
        /// The product of the matrices so far; the identity while none is added.
        /// </summary>
        public Matrix<double> Value { get; private set; } = Matrix.Create();

        /// <summary>
        /// Applies the matrix after those already added. The matrices act on column vectors, so
        /// it is multiplied from the left.
        /// </summary>
        public void Add(Matrix<double> matrix)
        {
            Value = matrix * Value;
        }
    }
}
