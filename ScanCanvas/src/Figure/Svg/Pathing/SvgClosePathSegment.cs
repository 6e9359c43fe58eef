using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Svg.Pathing
{
    /// <summary>
    /// represents the z svg command.
    /// </summary>
    public sealed class SvgClosePathSegment : SvgPathSegment
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SvgClosePathSegment" /> class.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="end">The end.</param>
        public SvgClosePathSegment(DoublePoint start, DoublePoint end)
            : base(start, end)
        { }
        #endregion

        #region override

        /// <summary>
        /// Returns the svg string representation of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Only the command letter is written. The closing line runs back to the subpath start,
            // so neither Start nor End is serialised.
            return "z";
        }

        #endregion

    }
}
