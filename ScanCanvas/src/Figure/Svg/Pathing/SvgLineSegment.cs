namespace ScanCanvas.Figure.Svg.Pathing
{
    using ScanCanvas.Structures;

    /// <summary>
    /// represents line segment definition class.
    /// </summary>
    public sealed class SvgLineSegment : SvgPathSegment
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgLineSegment"/> class.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="end">The end point.</param>
        public SvgLineSegment(DoublePoint start, DoublePoint end)
        {
            // All four coordinates are taken as given. A zero-length line is accepted.
            Start = start;
            End = end;
        }

        #region override

        /// <summary>
        /// Returns the svg string representation of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Only the end point is written. The start is the current point from the previous
            // segment.
            return ToString("L", End);
        }
        #endregion

    }
}
