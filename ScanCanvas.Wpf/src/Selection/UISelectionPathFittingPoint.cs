/*
 * A WPF handle for path fitting. It builds a native path from a one-time copy of the base class's
 * geometry, styles and binds it, and forwards left-press, right-button and hover events to the
 * base-class handlers with event args resolved against the owning object's manager. The base class
 * places the handle through the Transform setter. Cursor work goes to UISelectionFrame's static
 * helpers, which show the Size cursor.
 */
using ScanCanvas.InputDevices;
using ScanCanvas.Vm;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// Handle for path fitting whose outline comes from the base class Data and is placed by a
    /// transform.
    /// </summary>
    public class UISelectionPathFittingPoint : UIBaseSelectionPathFittingPoint
    {
        /// <summary>
        /// Holds the style, geometry and mouse events; PathBinding.Bind ties it to Path, so visual
        /// changes are made here, not on Path.
        /// </summary>
        private PathVm pathVM { get; set; }
        public System.Windows.Shapes.Path Path { get; } = new System.Windows.Shapes.Path();
        public override object NativeShape { get => this.Path; }

        /// <summary>
        /// Passes the value straight through, with none of the mat-manager check that
        /// UISelectionPoint applies.
        /// </summary>
        public override bool IsVisible
        {
            get => this.pathVM.IsVisible;
            set => this.pathVM.IsVisible = value;
        }

        protected override Geometry.Transform Transform
        {
            // Sets the transform on whatever geometry is current, so pathVM.Data must already hold
            // one.
            set => this.pathVM.Data.Transform = Util.ToNativeTransform(value);
        }

        public UISelectionPathFittingPoint(IScanCanvasObject scobject) : base(scobject)
        {
            this.pathVM = new PathVm();
            
            this.pathVM.Stroke = 0xff0000ff;
            this.pathVM.StrokeThickness = 2.0;
            this.pathVM.StrokeThicknessExpand = 6.0;
            this.pathVM.Fill = 0xffffffff;
            this.pathVM.Transparency = false;
            // Copies base.Data once during construction; later changes to base.Data do not reach
            // this path.
            this.pathVM.Data = Util.ToNativePathGeometry(base.Data);
            this.pathVM.SnapsToDevicePixels = true;
            PathBinding.Bind(this.Path, this.pathVM);
            this.pathVM.MouseLeftButtonDown += (sender, e) => 
                e.Handled = this.OnMouseDown(sender, this.CreateArgs(e));
            this.pathVM.MouseRightButtonDown += (sender, e) => 
                e.Handled = this.OnMouseRightButtonDown(sender, this.CreateArgs(e));
            this.pathVM.MouseRightButtonUp += (sender, e) => 
                e.Handled = this.OnMouseRightButtonUp(sender, this.CreateArgs(e));
            this.pathVM.MouseEnter += (sender, e) => e.Handled = this.OnMouseEnter();
            this.pathVM.MouseLeave += (sender, e) => e.Handled = this.OnMouseLeave();
        }

        protected override void SetCursor(bool global)
        {
            UISelectionFrame.SetCursor(this, CursorTypes.Size, global);
        }

        /// <summary>
        /// Resets the global cursor whether or not SetCursor was called with global.
        /// </summary>
        protected override void ClearCursor()
        {
            UISelectionFrame.ClearCursor(this);
        }

        /// <summary>
        /// Reads SCObject.Manager, so a null SCObject throws a NullReferenceException on the first
        /// forwarded mouse event.
        /// </summary>
        private SCSelectionFramePathFittingPointMouseEventArgs CreateArgs(System.Windows.Input.MouseEventArgs e)
        {
            var args = new SCSelectionFramePathFittingPointMouseEventArgs(this.SCObject);
            MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, this.Path, e);
            return args;
        }
    }
}
