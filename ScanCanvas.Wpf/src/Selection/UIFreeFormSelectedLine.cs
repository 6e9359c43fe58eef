/*
 * Draws the highlighted outline of one segment of a free-form figure as a bound WPF Path. The base
 * class builds the segment's geometry and calls InnerUpdate, which converts it to a WPF
 * PathGeometry and stores it on the view model. Stroke color and width come from base class
 * values.
 */
using System.Windows.Shapes;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Vm;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Selection
{
    public class UIFreeFormSelectedLine : UIBaseFreeFormSelectedLine
    {
        PathVm pathVM { get; }

        public Path Path { get; private set; }

        internal int ZIndex { set { pathVM.ZIndex = value; } }

        public UIFreeFormSelectedLine(ICanvasManager canvas, PathSegmentCollection figure, IFreeFormSegment segment) : base(canvas, figure, segment)
        {
            Path = new Path();
            pathVM = new PathVm();

            pathVM.Stroke = BorderColor;
            pathVM.StrokeThickness = BorderWidth;
            pathVM.Transparency = true;
            pathVM.SnapsToDevicePixels = true;

            PathBinding.Bind(Path, pathVM);
        }

        protected override void InnerUpdate(PathGeometry geometry)
        {
            // Each update replaces the whole geometry.
            pathVM.Data = geometry.ToNativePathGeometry();
        }
    }

}
