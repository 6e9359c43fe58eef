/*
 * Outline used to show a selection, drawn with a one-pixel stroke. It is left out of hit testing,
 * so clicks reach whatever lies beneath. Each assignment to Data converts the shared PathGeometry
 * into a WPF geometry. NativeShape exposes the Path so the caller can add it to a canvas.
 */
using System.Windows.Shapes;
using ScanCanvas.Geometry;
using ScanCanvas.Vm;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Selection
{
    public class UISelectionLine : UIBaseSelectionLine
    {
        PathVm pathVM { get; }

        public Path Path { get; }

        public override object NativeShape => Path;

        public override bool IsVisible { get { return pathVM.IsVisible; } set { pathVM.IsVisible = value; } }

        public UISelectionLine()
        {
            Path = new Path();
            pathVM = new PathVm();

            pathVM.Stroke = 0xff0000ffL;
            pathVM.StrokeThickness = 1;
            pathVM.Transparency = true;
            pathVM.SnapsToDevicePixels = true;
            pathVM.IsHitTestVisible = false;

            PathBinding.Bind(Path, pathVM);
        }

        /// <summary>
        /// Write-only, and it converts the geometry again on every assignment.
        /// </summary>
        public override PathGeometry Data { set { pathVM.Data = value.ToNativePathGeometry(); } }
    }
}
