using PointF = System.Drawing.PointF;
using System;
using FCMMatrix = ScanCanvas.Geometry.Matrix;
using ScanCanvas.Geometry;
using LinearAlgebra = MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.DataTypes;

namespace ScanCanvas.Figure.Svg.Transforms
{
    /// <summary>
    /// Rotates the tranformation matrix.
    /// </summary>
    public sealed class SvgRotate : ISvgTransform
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SvgRotate" /> class.
        /// </summary>
        /// <param name="angle">The rotation angle.</param>
        public SvgRotate(Double angle)
        {
            // The single-argument constructor leaves CenterX and CenterY at 0, so the rotation is
            // about the origin.
            this.Angle = angle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgRotate" /> class.
        /// </summary>
        /// <param name="angle">The rotation angle.</param>
        /// <param name="centerX">The center x.</param>
        /// <param name="centerY">The center y.</param>
        public SvgRotate(Double angle, Double centerX, Double centerY)
            : this(angle)
        {
            // Centre coordinates are in the same user space as the shape, not relative to it.
            this.CenterX = centerX;
            this.CenterY = centerY;
        }

        /// <summary>
        /// Gets or sets the rotation angle.
        /// </summary>
        /// <value>
        /// The angle.
        /// </value>
        public Double Angle { get; set; }

        /// <summary>
        /// Gets or sets the X center of rotation.
        /// </summary>
        /// <value>
        /// The center X.
        /// </value>
        public Double CenterX { get; set; }

        /// <summary>
        /// Gets or sets the Y center of rotation.
        /// </summary>
        /// <value>
        /// The center Y.
        /// </value>
        public Double CenterY { get; set; }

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
                // Angle is treated as degrees here. The matrix is rebuilt on every read, so setter
                // changes take effect the next time it is read.
                return FCMMatrix.Rotate(MathNet.Spatial.Units.Angle.FromDegrees(Angle), CenterX, CenterY);
            }
        }

        /// <summary>
        /// Returns the object as rotate transformation string.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // All three arguments are always written, even when the centre is (0,0). Invariant
            // culture keeps '.' as the decimal separator.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "rotate({0}, {1}, {2})", Angle, CenterX, CenterY);
        }

        /// <summary>
        /// Initializes a new instance of object with the same values.
        /// </summary>
        /// <returns>a new instance.</returns>
        public ISvgTransform Clone()
        {
            // Copies angle and centre, so changing the clone leaves this rotation untouched.
            return new SvgRotate(Angle, CenterX, CenterY);
        }

    }
}
