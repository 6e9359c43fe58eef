using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Svg.Pathing
{
    /// <summary>
    /// represents the move to segment.
    /// </summary>
    public class SvgMoveToSegment : SvgPathSegment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SvgMoveToSegment" /> class.
        /// </summary>
        /// <param name="moveTo">To position.</param>
        public SvgMoveToSegment(DoublePoint moveTo)
        {
            // Start and End are the same point, so code reading either one gets the new current
            // point.
            Start = moveTo;
            End = moveTo;
        }

        #region override

        /// <summary>
        /// Returns the svg string representation of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Writes an absolute "M" with the target point.
            return ToString("M", End);
        }


        #endregion
    }
}
