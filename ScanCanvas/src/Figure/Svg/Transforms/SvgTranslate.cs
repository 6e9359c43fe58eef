using System;
using LinearAlgebra = MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.DataTypes;
using FCMMatrix = ScanCanvas.Geometry.Matrix;

namespace ScanCanvas.Figure.Svg.Transforms
{

    /// <summary>
    /// Represents translate transformation to be applied.
    /// </summary>
    public sealed class SvgTranslate : ISvgTransform
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SvgTranslate"/> class.
        /// </summary>
        /// <param name="x">The dx.</param>
        public SvgTranslate(Double x)
            : this(x, 0)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgTranslate"/> class.
        /// </summary>
        /// <param name="x">The dx.</param>
        /// <param name="y">The dy.</param>
        public SvgTranslate(Double x, Double y)
        {
            // The single-argument constructor arrives here with y = 0, so it shifts horizontally
            // only.
            this.x = x;
            this.y = y;
        }

        private Double x;
        /// <summary>
        /// Gets or sets the x translation factor.
        /// </summary>
        /// <value>
        /// The x.
        /// </value>
        public Double X
        {
            get { return x; }
            set { x = value; }
        }

        private Double y;
        /// <summary>
        /// Gets or sets the Y translation factor.
        /// </summary>
        /// <value>
        /// The y.
        /// </value>
        public Double Y
        {
            get { return y; }
            set { y = value; }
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
                // Rebuilt from the current X and Y on every read, so setter changes apply to the
                // next matrix.
                return FCMMatrix.Translate(X, Y);
            }
        }

        /// <summary>
        /// Represents the transform as string.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override String ToString()
        {
            // Both offsets are always written. Invariant culture keeps '.' as the decimal
            // separator.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "translate({0}, {1})", X, Y);
        }

        /// <summary>
        /// Returns a new instance with the same values.
        /// </summary>
        /// <returns>ISvgTransform.</returns>
        public ISvgTransform Clone()
        {
            // Copies both offsets into an independent instance.
            return new SvgTranslate(x, y);
        }

    }
}
