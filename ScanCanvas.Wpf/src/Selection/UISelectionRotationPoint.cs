/*
 * Round rotation handle, an 8×8 ellipse, which the user drags to rotate the selected object.
 * Left-button down, right-button down and up, and enter and leave events are forwarded to the base
 * handlers with rotation-point arguments built relative to this Path. Left-button up is not wired
 * here. The cursor is a named string passed through the generic UISelectionFrame.SetCursor, not a
 * CursorTypes value. The constructor's ellipse data is what lets the Center setter cast to
 * EllipseGeometry.
 */
using ScanCanvas.InputDevices;
using ScanCanvas.Vm;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using System.Windows.Media;

namespace ScanCanvas.Selection
{
    public class UISelectionRotationPoint : UIBaseSelectionRotationPoint
    {
        private PathVm pathVM { get; set; }
        public System.Windows.Shapes.Path Path { get; private set; } = new System.Windows.Shapes.Path();
        public override object NativeShape { get => this.Path; }

        public override bool IsVisible
        {
            get => this.pathVM.IsVisible;
            set => this.pathVM.IsVisible = value;
        }

        /// <summary>
        /// Moves only the ellipse centre. The 8×8 radii given in the constructor stay the same, so
        /// the handle keeps its size wherever it is placed.
        /// </summary>
        public override DoublePoint Center
        {
            set => ((System.Windows.Media.EllipseGeometry)this.pathVM.Data).Center = Util.ToWinPoint(value);
        }

        public UISelectionRotationPoint(IScanCanvasObject scobject) : base(scobject)
        {
            this.pathVM = new PathVm();

            this.pathVM.Stroke = 0xff0000ff;
            this.pathVM.StrokeThickness = 2.0;
            this.pathVM.StrokeThicknessExpand = 4.0;
            this.pathVM.Fill = 0xffffffff;
            this.pathVM.Transparency = false;
            this.pathVM.SetEllipseData(0, 0, 8, 8);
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
            UISelectionFrame.SetCursor(this, "rotate_cursor", global);
        }

        protected override void ClearCursor()
        {
            UISelectionFrame.ClearCursor(this);
        }

        /// <summary>
        /// Needs a non-null SCObject, because its Manager is used to fill the mouse position
        /// fields.
        /// </summary>
        private SCSelectionFrameRotationPointMouseEventArgs CreateArgs(System.Windows.Input.MouseEventArgs e)
        {
            var args = new SCSelectionFrameRotationPointMouseEventArgs(this.SCObject);
            MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, this.Path, e);
            return args;
        }
    }
}
