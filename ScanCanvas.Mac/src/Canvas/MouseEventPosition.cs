/*
 * Holds one mouse event's position in two coordinate spaces, global and local, set once at
 * construction and read-only afterwards.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	public class MouseEventPosition : IMouseEventPosition
    {
        public DoublePoint GlobalPosition { get; }
        public DoublePoint LocalPosition { get; }

        /// <summary>
        /// Both points are stored as given, with no conversion between them.
        /// </summary>
        public MouseEventPosition(DoublePoint globalPosition, DoublePoint localPosition)
        {
            this.GlobalPosition = globalPosition;
            this.LocalPosition = localPosition;
        }
    }
}
