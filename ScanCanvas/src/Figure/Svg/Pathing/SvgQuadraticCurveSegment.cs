namespace ScanCanvas.Figure.Svg.Pathing
{
    using ScanCanvas.Structures;
    using Point2 = ScanCanvas.Structures.DoublePoint;

    /// <summary>
    /// Represents the quadratic curve segment definition.
    /// </summary>
    public sealed class SvgQuadraticCurveSegment : SvgPathSegment
    {
        #region Properties

        /// <summary>
        /// Gets or sets the control point.
        /// </summary>
        /// <value>
        /// The control point.
        /// </value>
        public DoublePoint ControlPoint
        {
            get;
            set;
        }



        /// <summary>
        /// Gets the first control point.
        /// </summary>
        /// <value>
        /// The first control point.
        /// </value>
        public DoublePoint FirstControlPoint
        {
            get
            {
                // Generate a cubic bezier curve of the quadratic one.
                // This formula can find in sitepoint.
                // <!--http://www.sitepoint.com/cubic-bezier-curves-are-easy-as-pie-with-svg-paths/-->
                Point2 start = Start;
                Point2 control = ControlPoint;

                // This is the first control point of the equivalent cubic: start + 2/3·(control −
                // start). For start (0,0) and control (3,3) it gives (2,2).
                var x = start.X + (control.X - start.X) * 2 / 3;
                var y = start.Y + (control.Y - start.Y) * 2 / 3;

                return new Point2(x, y);
            }
        }

        /// <summary>
        /// Gets the second point of the cubic segment.
        /// </summary>
        /// <value>
        /// The second control point.
        /// </value>
        public DoublePoint SecondControlPoint
        {
            get
            {
                // Generate a cubic bezier curve of the quadratic one.
                // This formula can find in sitepoint.
                // <!--http://www.sitepoint.com/cubic-bezier-curves-are-easy-as-pie-with-svg-paths/-->
                Point2 control = ControlPoint;
                Point2 end = End;

                // This is the second control point: control + 1/3·(end − control), which equals
                // end + 2/3·(control − end). For control (3,3) and end (6,0) it gives (4,2).
                var x = control.X + (end.X - control.X) / 3;
                var y = control.Y + (end.Y - control.Y) / 3;

                return new Point2(x, y);
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of object.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="controlPoint">The control point.</param>
        /// <param name="end">The end point.</param>
        public SvgQuadraticCurveSegment(DoublePoint start, DoublePoint controlPoint, DoublePoint end)
        {
            Start = start;
            // Only the single control point is stored. The cubic control points are derived from
            // it on every read.
            ControlPoint = controlPoint;
            End = end;
        }

        #region override

        /// <summary>
        /// Returns the svg string representation of the object.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            // Serialised as a quadratic "Q". The derived cubic control points are never written.
            return ToString("Q", ControlPoint, End);
        }
        #endregion
    }
}
