/*
 * Round marker for a path's start or end point, with a thicker border than control points. Update
 * only moves the ellipse center to the current point, so the size set in the constructor stays the
 * same.
 */
using System.Windows.Media;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    public class UIFreeFormElementStartEndPoint : UIFreeFormElementPoint, IUIFreeFormElementStartEndPoint
    {
        private const int BorderWidth = 2;
        private const int BorderSize = 4;

        public UIFreeFormElementStartEndPoint(UIFreeFormElementFrame elementFrame, IFreeForm form, ScanCanvas.Figure.PathSegmentCollection figure) : base(elementFrame, form, figure)
        {
            pathVM.StrokeThickness = BorderWidth;
            pathVM.StrokeThicknessExpand = 10;
            // Makes Data an EllipseGeometry, which Update casts to.
            pathVM.SetEllipseData(0, 0, 2 + BorderSize, 2 + BorderSize);
            NotSelected();
        }

        public override void Update()
        {
            (Data as EllipseGeometry).Center = Point.ToWinPoint();
        }
    }

}
