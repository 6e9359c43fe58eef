using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// Lines objects up with each other, or spaces them out, by the bounds they are drawn with.
    /// </summary>
    public class FreeFormAlignment
    {
        /// <summary>
        /// The edge or centre to line up, or the direction to space out.
        /// </summary>
        public enum Position
        {
            Left,
            Right,
            Top,
            Bottom,
            CenterX,
            CenterY,
            Horizontal,
            Vertical
        }

        private readonly IList<IScanCanvasObject> mObjects;

        public FreeFormAlignment(IEnumerable<IScanCanvasObject> objects)
        {
            mObjects = objects.ToList();
        }

        /// <summary>
        /// Moves every object to the outermost edge, or to the centre, of all of them.
        /// </summary>
        public void Align(Position pos)
        {
            if (mObjects.Count < 2)
            {
                return;
            }
            var all = mObjects.Select(Bounds).Aggregate(Rect.Empty(), Rect.Union);
            foreach (var obj in mObjects)
            {
                var b = Bounds(obj);
                switch (pos)
                {
                    case Position.Left:
                        obj.MoveBy(all.Left - b.Left, 0);
                        break;
                    case Position.Right:
                        obj.MoveBy(all.Right - b.Right, 0);
                        break;
                    case Position.Top:
                        obj.MoveBy(0, all.Top - b.Top);
                        break;
                    case Position.Bottom:
                        obj.MoveBy(0, all.Bottom - b.Bottom);
                        break;
                    case Position.CenterX:
                    case Position.Horizontal:
                        obj.MoveBy(all.CenterX - b.CenterX, 0);
                        break;
                    case Position.CenterY:
                    case Position.Vertical:
                        obj.MoveBy(0, all.CenterY - b.CenterY);
                        break;
                }
            }
        }

        /// <summary>
        /// Spaces the objects out across or down. Without a spacing the first and last stay and
        /// the gaps between neighbours become equal; with one, each object follows the one before
        /// it at that gap.
        /// </summary>
        public void Distribute(Position pos, double? spacing)
        {
            bool across = pos == Position.Left || pos == Position.Right || pos == Position.CenterX || pos == Position.Horizontal;
            var sorted = mObjects.OrderBy(o => across ? Bounds(o).Left : Bounds(o).Top).ToList();
            if (sorted.Count < 2 || (spacing == null && sorted.Count < 3))
            {
                return;
            }
            double gap;
            if (spacing.HasValue)
            {
                gap = spacing.Value;
            }
            else
            {
                var first = Bounds(sorted[0]);
                var last = sorted.Select(Bounds).OrderBy(b => across ? b.Right : b.Bottom).Last();
                var sizes = sorted.Sum(o => across ? Bounds(o).Width : Bounds(o).Height);
                var span = across ? last.Right - first.Left : last.Bottom - first.Top;
                gap = (span - sizes) / (sorted.Count - 1);
            }
            var b0 = Bounds(sorted[0]);
            var next = across ? b0.Right + gap : b0.Bottom + gap;
            foreach (var obj in sorted.Skip(1))
            {
                var b = Bounds(obj);
                if (across)
                {
                    obj.MoveBy(next - b.Left, 0);
                    next += b.Width + gap;
                }
                else
                {
                    obj.MoveBy(0, next - b.Top);
                    next += b.Height + gap;
                }
            }
        }

        private static Rect Bounds(IScanCanvasObject obj)
        {
            return obj.ObjFrame.RotatedBounds.Rect;
        }
    }
}
