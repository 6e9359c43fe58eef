/*
 * Transform that exposes its MathNet matrix, with Clone returning another ISvgTransform.
 */
namespace ScanCanvas.Figure.Svg.Transforms
{
    using MathNet.Numerics.LinearAlgebra;

    public interface ISvgTransform
    {
        Matrix<double> Matrix { get; }

        ISvgTransform Clone();
    }
}
