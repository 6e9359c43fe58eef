/*
 * Builds the small round marker shown where a new point could be added to a free-form path. It is
 * a WPF Path bound to a PathVm holding an ellipse. It takes no part in hit testing, so it never
 * catches the mouse, and it starts hidden until the base class sets IsVisible. Moving it changes
 * only the ellipse center, so its size and colors stay as set here.
 */
using System.Windows.Shapes;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.Vm;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Selection
{
    public class UIFreeFormElementAddPoint : UIBaseFreeFormElementAddPoint
    {
        public Path Path { get; private set; }

        protected PathVm pathVM { get; }

        public override bool IsVisible { set { pathVM.IsVisible = value; } }

        public override DoublePoint Center
        {
            set
            {
                (pathVM.Data as System.Windows.Media.EllipseGeometry).Center = value.ToWinPoint();
            }
        }

        internal int ZIndex { set { pathVM.ZIndex = value; } }

        public UIFreeFormElementAddPoint()
        {
            Path = new Path();
            pathVM = new PathVm();

            pathVM.IsHitTestVisible = false;
            pathVM.SnapsToDevicePixels = true;
            pathVM.StrokeThickness = UIBaseFreeFormElementAddPoint.BorderWidth;
            pathVM.Stroke = UIBaseFreeFormElementAddPoint.PathStroke;
            pathVM.Fill = UIBaseFreeFormElementAddPoint.FillStroke;
            pathVM.SetEllipseData(0, 0, UIBaseFreeFormElementAddPoint.BorderWidth + UIBaseFreeFormElementAddPoint.BorderSize, UIBaseFreeFormElementAddPoint.BorderWidth + UIBaseFreeFormElementAddPoint.BorderSize);
            // The negative z-index keeps the marker under the point markers, which use 0 or 1.
            pathVM.ZIndex = -4;

            PathBinding.Bind(Path, pathVM);

            // Starts hidden.
            this.IsVisible = false;
        }
    }
}
