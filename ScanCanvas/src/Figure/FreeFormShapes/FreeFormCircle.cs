/*
 * Builds ellipses and circles as four cubic Bezier quarter-arcs. Both Create overloads reduce
 * their input to a bounding box, InnerCreate turns that box into a centre and two radii, and
 * CreateEllipse asks CreateArc for one arc per quadrant.
 */
using System;

namespace ScanCanvas.Figure.FreeFormShapes
{
    public sealed class FreeFormCircle
    {
        /// <summary>
        /// Control handles sit this fraction of each radius away from the arc's end points.
        /// </summary>
        const double r = 0.551970381;

        private FreeFormCircle() { }

        public static IFreeFormSegment[] Create(double x1, double y1, double x2, double y2)
        {
            return InnerCreate(x1, y1, x2, y2);
        }

        /// <summary>
        /// The parameter r hides the constant of the same name, so here it is the radius.
        /// </summary>
        public static IFreeFormSegment[] Create(double cx, double cy, double r)
        {
            return InnerCreate(cx - r, cy - r, cx + r, cy + r);
        }

        public static Bezier CreateArc(double x, double y, double rx, double ry, int pos)
        {
            double xr = rx * r;
            double yr = ry * r;

            var lx = x - rx;
            var mx = x;
            var rx2 = x + rx;
            var lxr = x - xr;
            var rxr = x + xr;

            var ty = y - ry;
            var my = y;
            var by = y + ry;
            var tyr = y - yr;
            var byr = y + yr;


            // With y growing downward, 1 runs top to right, 2 right to bottom, 3 bottom to left,
            // and any other value left to top.
            switch (pos)
            {
                case 1:
                    return new Bezier(mx, ty, rxr, ty, rx2, tyr, rx2, my);
                case 2:
                    return new Bezier(rx2, my, rx2, byr, rxr, by, mx, by);
                case 3:
                    return new Bezier(mx, by, lxr, by, lx, byr, lx, my);
                default:
                    return new Bezier(lx, my, lx, tyr, lxr, ty, mx, ty);
            }
        }

        public static IFreeFormSegment[] CreateEllipse(double cx, double cy, double rx, double ry)
        {
            // Order 2, 3, 0, 1 makes each arc start where the previous one ends, so the four form
            // one closed path from the rightmost point.
            IFreeFormSegment[] beziers = new Bezier[] { CreateArc(cx, cy, rx, ry, 2), CreateArc(cx, cy, rx, ry, 3), CreateArc(cx, cy, rx, ry, 0), CreateArc(cx, cy, rx, ry, 1) };
            return beziers;
        }


        static IFreeFormSegment[] InnerCreate(double x1, double y1, double x2, double y2)
        {
            var cx = (x1 + x2) / 2;
            var cy = (y1 + y2) / 2;

            // Abs lets the corners come in either order.
            var rx = Math.Abs(x1 - x2) / 2;
            var ry = Math.Abs(y1 - y2) / 2;
            return CreateEllipse(cx, cy, rx, ry);
        }
    }
}
