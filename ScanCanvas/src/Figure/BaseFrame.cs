using System.Linq;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// Outline of a rectangle turned about its centre, as the selection frames draw it.
    /// </summary>
    public abstract class BaseFrame
    {
        /// <summary>
        /// The rectangle's outline turned by the angle in degrees, starting at the top left and
        /// running clockwise.
        /// </summary>
        public static PathGeometry GetPathGeometry(Rect bounds, double angle)
        {
            var figure = PathSegmentCollection.FromRect(bounds, true);
            figure.Rotate(bounds.CenterPoint, angle);
            return new PathGeometry(new[] { figure });
        }

        /// <summary>
        /// The corners of an outline made by <see cref="GetPathGeometry"/>.
        /// </summary>
        public static RotatedRect GetRotatedBounds(PathGeometry geometry)
        {
            var corners = geometry.Figures[0].Segments.Select(s => s.StartPoint).ToList();
            return new RotatedRect(corners[0], corners[1], corners[3], corners[2]);
        }
    }
}
