/*
 * Draws the whole figure's outline as a hit-testable WPF Path, configured through a PathVm that
 * PathBinding ties to the Path, and passes its mouse input to the base class. Each WPF mouse event
 * is wrapped in SCElementLineMouseEventArgs, and the base handler's result decides whether the WPF
 * event counts as handled. InnerUpdate swaps in new geometry, while SetCursor and ClearCursor set
 * and reset the cursors.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.Vm;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// Hit-testable outline of the whole figure, used to select and move it.
    /// </summary>
    public class UIFreeFormElementLines : UIBaseFreeFormElementLines
    {
        public Path Path { get; private set; }

        protected PathVm pathVM { get; }

        public override bool IsVisible { set { pathVM.IsVisible = value; } }


        public UIFreeFormElementLines(UIFreeFormElementFrame frame, IFreeForm form) : base(frame, form)
        {
            Path = new Path();
            pathVM = new PathVm();

            pathVM.Stroke = UIBaseFreeFormElementLines.PathStroke;
            pathVM.StrokeThickness = UIBaseFreeFormElementLines.BorderWidth;
            pathVM.StrokeThicknessExpand = UIBaseFreeFormElementLines.StrokeThicknessExpand;
            // Round joins stop sharp corners of the outline from spiking outward.
            Path.StrokeLineJoin = PenLineJoin.Round;

            pathVM.SnapsToDevicePixels = true;
            pathVM.Transparency = true;
            pathVM.MouseLeftButtonDown += (sender, e) => { e.Handled = base.OnMouseDown(sender, CreateArgs(e)); };
            // The right button goes through the same OnMouseDown as the left.
            pathVM.MouseRightButtonDown += (sender, e) => { e.Handled = base.OnMouseDown(sender, CreateArgs(e)); };
            pathVM.MouseEnter += (sender, e) => { e.Handled = base.OnMouseEnter(sender, CreateArgs(e)); };
            // MouseMove reuses the enter handler, so enter logic runs again on every move over the
            // path.
            pathVM.MouseMove += (sender, e) => { e.Handled = base.OnMouseEnter(sender, CreateArgs(e)); };
            pathVM.MouseLeave += (sender, e) => { e.Handled = base.OnMouseLeave(); };

            PathBinding.Bind(Path, pathVM);
        }

        protected override void InnerUpdate(ScanCanvas.Geometry.PathGeometry geometry)
        {
            // Each update converts the core geometry into a fresh WPF geometry.
            pathVM.Data = geometry.ToNativePathGeometry();
        }

        protected override void SetCursor(bool global)
        {
            // When global is false, only the path's own cursor is assigned.
            if (global)
            {
                Global.InputDevices.Mouse.Cursor = CursorTypes.Hand;
            }

            // The path gets the move cursor while the global cursor becomes Hand.
            Global.UserCursor.Assign(CursorTypes.Size, Path);
        }

        protected override void ClearCursor()
        {
            // Resets the global cursor to Arrow even if SetCursor was called with global false.
            Global.InputDevices.Mouse.Cursor = CursorTypes.Arrow;
            Global.UserCursor.Unassign(Path);
        }


        private SCElementLineMouseEventArgs CreateArgs(System.Windows.Input.MouseEventArgs e)
        {
            var args = new SCElementLineMouseEventArgs(FreeForm);
            // Fills the args from the WPF event relative to Path, using the figure's manager.
            MouseDevice.SetMouseArgsProperties(FreeForm.Manager, args, Path, e);
            return args;
        }

        /// <summary>
        /// Write-only; the value goes straight to the view model.
        /// </summary>
        internal int ZIndex
        {
            set
            {
                pathVM.ZIndex = value;
            }
        }
    }
}
