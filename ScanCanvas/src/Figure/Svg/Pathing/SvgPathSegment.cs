using Point2 = ScanCanvas.Structures.DoublePoint;
using System.Linq;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Svg.Pathing
{
    /// <summary>
    /// Represents a pathResolover segment, consisting of start and end points and related path command over standard points.
    /// </summary>
    /// <remarks>http://www.w3.org/TR/SVG/paths.html#PathData</remarks>
    public abstract class SvgPathSegment
    {
        #region Properties

        /// <summary>
        /// Gets or sets the start point.
        /// </summary>
        /// <value>
        /// The start point.
        /// </value>
        public DoublePoint Start
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public DoublePoint End
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Initialize new instance of SvgPath.
        /// </summary>
        protected SvgPathSegment() { }

        #region ctor
        /// <summary>
        /// Initializes a new instance of <see cref="SvgPathSegment"/> class.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        protected SvgPathSegment(DoublePoint start, DoublePoint end)
        {
            // Stored as given, with no check that start follows the previous segment's end.
            Start = start;
            End = end;
        }
        #endregion

        #region Method

        /// <summary>
        /// Writes the path.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="points">The points.</param>
        protected string ToString(string command, params DoublePoint[] points)
        {
            // The command letter is followed directly by the points, separated by spaces. Each
            // point is written through its own ToString. With no points, only the letter is
            // returned.
            return command + string.Join<DoublePoint>(" ", points);
        }

        #endregion

    }
}
