using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure;

namespace ScanCanvas
{
    /// <summary>
    /// Mapping of a turned rectangle by a matrix.
    /// </summary>
    public static class RotatedRectExtensions
    {
        /// <summary>
        /// The rectangle with each corner mapped by the affine matrix.
        /// </summary>
        public static RotatedRect TransformBy(this RotatedRect rect, Matrix<double> m)
        {
            return new RotatedRect(rect.TopLeft.TransformBy(m), rect.TopRight.TransformBy(m), rect.BottomLeft.TransformBy(m), rect.BottomRight.TransformBy(m));
        }
    }
}
