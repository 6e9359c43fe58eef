/*
 * Square marker for a Bezier control point, built on the shared point base with a thinner border
 * than start and end points. Update recomputes the square's origin from the current point. For
 * example, at point (10,10), s is 3, so it passes x 8, y 8 and a size of 5 by 5.
 */
using System.Windows.Media;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    public class UIFreeFormElementControlPoint : UIFreeFormElementPoint, IUIFreeFormElementControlPoint
    {
        public const int BorderWidth = 1;
        public const int BorderSize = 4;
        public IUIFreeFormElementStartEndPoint StartEndPoint { get; set; }

        public UIFreeFormElementControlPoint(UIFreeFormElementFrame elementFrame, IFreeForm form, ScanCanvas.Figure.PathSegmentCollection figure) : base(elementFrame, form, figure)
        {
            pathVM.StrokeThickness = BorderWidth;
            pathVM.StrokeThicknessExpand = 10;
            pathVM.SetRectangleData(0, 0, BorderSize + BorderWidth, BorderSize + BorderWidth);
            // Starts with the unselected stroke, fill and z-order.
            NotSelected();
        }

        public override void Update()
        {
            System.Windows.Point p = Point.ToWinPoint();
            double s = 2 + BorderWidth;
            pathVM.SetRectangleData(p.X - s + 1, p.Y - s + 1, BorderSize + BorderWidth, BorderSize + BorderWidth);
        }
    }

}
