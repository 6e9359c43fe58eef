using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Svg.Pathing
{

    /// <summary>
    /// represents the cubic curve segment.
    /// </summary>
    public sealed class SvgCubicCurveSegment : SvgPathSegment
    {
        #region Properties

        /// <summary>
        /// Gets or sets the first control point.
        /// </summary>
        /// <value>
        /// The first control point.
        /// </value>
        public DoublePoint FirstControlPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the second control point.
        /// </summary>
        /// <value>
        /// The second control point.
        /// </value>
        public DoublePoint SecondControlPoint
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of object.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="firstControlPoint">The first control point.</param>
        /// <param name="secondControlPoint">The second control point.</param>
        /// <param name="end">The end point.</param>
        public SvgCubicCurveSegment(DoublePoint start, DoublePoint firstControlPoint, DoublePoint secondControlPoint, DoublePoint end)
        {
            // Uses the parameterless base constructor and sets every point itself. Nothing is
            // validated, so equal or coincident points are accepted.
            Start = start;
            End = end;
            FirstControlPoint = firstControlPoint;
            SecondControlPoint = secondControlPoint;
        }

        #region override

        /// <summary>
        /// Returns the svg string representation of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Writes the absolute "C" command with both control points and the end. Start is not
            // written, because it comes from the preceding segment's end.
            return ToString("C", FirstControlPoint, SecondControlPoint, End);
        }

        #endregion
    }
}
