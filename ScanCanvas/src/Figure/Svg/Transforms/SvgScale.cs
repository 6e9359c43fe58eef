using System;
using LinearAlgebra = MathNet.Numerics.LinearAlgebra;
using FCMMatrix = ScanCanvas.Geometry.Matrix;

namespace ScanCanvas.Figure.Svg.Transforms
{
    /// <summary>
    /// Scales the transformation matrix.
    /// </summary>
    public sealed class SvgScale : ISvgTransform
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SvgScale"/> class.
        /// </summary>
        /// <param name="x">The scale factor on the x-axis.</param>
        public SvgScale(Double x)
            : this(x, x)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgScale"/> class.
        /// </summary>
        /// <param name="x">The scale factor on the x-axis.</param>
        /// <param name="y">The scale factor on the y-axis.</param>
        public SvgScale(Double x, Double y)
        {
            // The single-argument constructor arrives here with y equal to x, which gives a
            // uniform scale. For example, scale(2) acts as scale(2, 2).
            scaleFactorX = x;
            scaleFactorY = y;
        }

        private Double scaleFactorX;
        /// <summary>
        /// Gets or sets the scale factor on the x-axis.
        /// </summary>
        /// <value>
        /// The x.
        /// </value>
        public Double X
        {
            get { return scaleFactorX; }
            set { scaleFactorX = value; }
        }

        private Double scaleFactorY;
        /// <summary>
        /// Gets or sets the scale factor on the y-axis.
        /// </summary>
        /// <value>
        /// The y.
        /// </value>
        public Double Y
        {
            get { return scaleFactorY; }
            set { scaleFactorY = value; }
        }

        /// <summary>
        /// Returns the related matrix transformation.
        /// </summary>
        /// <value>
        /// The transformation matrix.
        /// </value>
        public LinearAlgebra.Matrix<Double> Matrix
        {
            get
            {
                // Built from the current factors on every read, so changes made through X or Y
                // show up in the next matrix.
                return FCMMatrix.Scale(scaleFactorX, scaleFactorY);
            }
        }

        /// <summary>
        /// Returns the scale transformation definition of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override String ToString()
        {
            // Both factors are always written, even for a uniform scale. Invariant culture keeps
            // '.' as the decimal separator.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "scale({0}, {1})", X, Y);
        }

        /// <summary>
        /// Returns a new instance of object with same values.
        /// </summary>
        /// <returns>a new instance with same value.</returns>
        public ISvgTransform Clone()
        {
            // Copies both factors into an independent instance.
            return new SvgScale(scaleFactorX, scaleFactorY);
        }
    }
}
