using System.Collections.Generic;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// Ordered list of vertices; the last vertex connects back to the first.
    /// </summary>
    public class Polygon2D : List<Point2D>
    {
        /// <summary>
        /// Creates a polygon from its vertices in order.
        /// </summary>
        public Polygon2D(IEnumerable<Point2D> points) : base(points) { }

        /// <summary>
        /// Signed area by the shoelace formula: positive when the vertices turn from +X towards +Y,
        /// which is clockwise on a screen whose Y axis points down.
        /// </summary>
        public double GetArea()
        {
            double sum = 0;
            for (var i = 0; i < Count; i++)
            {
                var p = this[i];
                var q = this[(i + 1) % Count];
                sum += p.X * q.Y - q.X * p.Y;
            }
            return sum / 2;
        }

        /// <summary>
        /// Tells whether the vertices run clockwise on screen, i.e. the signed area is positive.
        /// </summary>
        public bool IsClockwise()
        {
            return GetArea() > 0;
        }
    }
}
