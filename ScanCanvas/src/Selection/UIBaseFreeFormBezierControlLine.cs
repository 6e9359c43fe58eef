/*
 * Draws the line between an end point and a control point of a free-form path. The constructor
 * adds the line to the Lines list of both points, so either point can reach it. Subclasses supply
 * visibility, the stroke setter and redraw. Selecting the line only swaps its stroke colour.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Structures;


namespace ScanCanvas.Selection
{
    public abstract class UIBaseFreeFormBezierControlLine : IUIFreeFormBezierControlLine
    {
        protected IUIFreeFormElementStartEndPoint point1;
        protected IUIFreeFormElementControlPoint point2;

        protected static readonly long BorderColor = ElementLineColor.CONTROL_LINE;
        protected static readonly long SelectedBorderColor = ElementLineColor.SELECTED_CONTROL_LINE;
        protected const int BorderWidth = 1;
        public abstract bool IsVisible { set; }
        protected abstract long Stroke { set; }
        public abstract void Update();

        public UIBaseFreeFormBezierControlLine(IUIFreeFormElementStartEndPoint point1, IUIFreeFormElementControlPoint point2)
        {
            this.point1 = point1;
            this.point2 = point2;
            // Both registrations happen before any subclass constructor body runs, so the points
            // hold the line even while its subclass is still being built.
            point1.Lines.Add(this);
            point2.Lines.Add(this);
        }

        public bool HasPoint(IUIFreeFormElementPoint point)
        {
            return point1 == point || point2 == point;
        }

        /// <summary>
        /// Only the colour changes here; the width stays at BorderWidth whichever state is chosen.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            long sc = isSelected ? SelectedBorderColor : BorderColor;
            Stroke = sc;
        }
    }
}
