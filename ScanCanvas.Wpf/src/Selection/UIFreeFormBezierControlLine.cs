/*
 * Draws the straight guide line between a path end point and its Bezier control point, as a WPF
 * Path bound to a PathVm in the constructor. The visibility, stroke and z-order setters write
 * through to the view model. Update rebuilds the line from both points' current positions.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Vm;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Selection
{
    public class UIFreeFormBezierControlLine : UIBaseFreeFormBezierControlLine
    {
        PathVm pathVM { get; }

        public Path Path { get; }

        public override bool IsVisible { set { pathVM.IsVisible = value; } }

        protected override long Stroke { set { pathVM.Stroke = value; } }

        internal int ZIndex { set { pathVM.ZIndex = value; } }

        public UIFreeFormBezierControlLine(IUIFreeFormElementStartEndPoint point1, IUIFreeFormElementControlPoint point2) : base(point1, point2)
        {
            Path = new Path();
            pathVM = new PathVm();

            pathVM.Stroke = BorderColor;
            pathVM.StrokeThickness = 1;
            pathVM.Transparency = true;
            pathVM.SnapsToDevicePixels = true;

            // Binds only after the view model is configured, so the Path reflects these settings
            // from the start.
            PathBinding.Bind(Path, pathVM);
        }
        
        /// <summary>
        /// 업데이트
        /// </summary>
        public override void Update()
        {
            // Call after either point moves. A new LineGeometry replaces the old one rather than
            // editing it in place.
            pathVM.Data = new LineGeometry(point1.Point.ToWinPoint(), point2.Point.ToWinPoint());
        }
    }
}
