using System;
using ScanCanvas.Structures;
using Math = System.Math;

namespace ScanCanvas.Figure.Svg.Pathing
{
    /// <summary>
    /// represents the arc segment.
    /// </summary>
    /// <remarks>http://www.w3.org/TR/SVG/paths.html#PathDataEllipticalArcCommands.</remarks>
    public sealed class SvgArcSegment : SvgPathSegment
    {
        /// <summary>
        /// Gets or sets the rx.
        /// </summary>
        /// <value>
        /// The x coordinate of the radius for the elliptical arc.
        /// </value>
        public float RadiusX
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ry.
        /// </summary>
        /// <value>
        /// The y coordinate of the radius for the elliptical arc.
        /// </value>
        public float RadiusY
        {
            get;
            set;
        }

        /// <summary>
        /// Gets /sets the x-axis rotation angle.
        /// </summary>
        /// <value>
        /// The x-axis rotation angle.
        /// </value>
        public float Angle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the sweep direction.
        /// </summary>
        /// <value>
        /// The sweep direction.
        /// </value>
        public SvgArcSweep Sweep
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the large arc flag. if the arc size is greatr than or equal to 180 degrees, set to 1, else set to 0.
        /// </summary>
        /// <value>
        /// The size of the arc.
        /// </value>
        public SvgArcSize Size
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgArcSegment"/> class.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="radiusX">The x-coordinate of the radius for the eliptical arc.</param>
        /// <param name="radiusY">The y-coordinate of the radius for the eliptical arc.</param>
        /// <param name="angle">The X axis rotation angle.</param>
        /// <param name="size">The large arc flag.</param>
        /// <param name="sweep">The sweep flag.</param>
        /// <param name="end">The end point.</param>
        public SvgArcSegment(DoublePoint start, float radiusX, float radiusY, float angle, SvgArcSize size, SvgArcSweep sweep, DoublePoint end) : base(start, end)
        {
            // Radii are stored as absolute values, so a negative radius acts like its positive, as
            // the SVG arc rules require. Setting the property directly bypasses this.
            RadiusX = Math.Abs(radiusX);
            RadiusY = Math.Abs(radiusY);
            // The rotation angle is kept exactly as given, with no normalisation.
            Angle = angle;
            Sweep = sweep;
            Size = size;
        }

        /// <summary>
        /// Returns the svg string representation of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override String ToString()
        {
            // Absolute arc command: radii, rotation, the large-arc and sweep flags, then the end
            // point. The start point is not written; it is the current point left by the previous
            // segment.
            String DataFormat = "A{0},{1} {2} {3},{4} {5}";
            // The flags are written as their enum numeric values.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, DataFormat, RadiusX, RadiusY, Angle, (int)Size, (int)Sweep, End);
        }
    }
}
