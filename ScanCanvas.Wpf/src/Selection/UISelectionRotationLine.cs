/*
 * Draws the plain line that joins the selection to its rotation handle. It has no owning object
 * and no mouse handlers. Because IsHitTestVisible is false, clicks fall through it to whatever
 * lies beneath.
 */
using ScanCanvas.InputDevices;
using ScanCanvas.Vm;
using System.Windows.Media;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public class UISelectionRotationLine : UIBaseSelectionRotationLine
    {
        private PathVm pathVM { get; set; }
        public System.Windows.Shapes.Path Path { get; private set; } = new System.Windows.Shapes.Path();
        public override object NativeShape { get => this.Path; }

        public override bool IsVisible
        {
            get => this.pathVM.IsVisible;
            set => this.pathVM.IsVisible = value;
        }

        public UISelectionRotationLine()
        {
            this.pathVM = new PathVm();

            this.pathVM.Stroke = 0xff0000ff;
            this.pathVM.StrokeThickness = 2.0;
            this.pathVM.Transparency = true;
            this.pathVM.SnapsToDevicePixels = true;
            this.pathVM.IsHitTestVisible = false;
            PathBinding.Bind(this.Path, this.pathVM);
        }

        /// <summary>
        /// Replaces the whole geometry with a new LineGeometry from point1 to point2 on every call,
        /// instead of changing the existing one.
        /// </summary>
        public override void SetPoint(DoublePoint point1, DoublePoint point2)
        {
            this.pathVM.Data = new LineGeometry(Util.ToWinPoint(point1), Util.ToWinPoint(point2));
        }
    }
}
