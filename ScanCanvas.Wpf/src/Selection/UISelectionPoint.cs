/*
 * One resize handle of the selection frame, drawn as a 6×6 square and tagged with its
 * PointPosition. Mouse events from its PathVm go to the base handlers, carrying that position so
 * the handler knows which corner or edge was grabbed. Cursor handling goes through the shared
 * UISelectionFrame helpers, and the cursor type comes from the caller.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.InputDevices;
using ScanCanvas.Vm;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public class UISelectionPoint : UIBaseSelectionPoint
    {
        private PathVm pathVM { get; set; }
        public System.Windows.Shapes.Path Path { get; } = new System.Windows.Shapes.Path();
        public override object NativeShape { get => this.Path; }

        public override bool IsVisible
        {
            get => this.pathVM.IsVisible;
            // Every value passes through CheckIsVisible, so a handle that belongs to a mat manager
            // can never be shown, even when true is assigned.
            set => this.pathVM.IsVisible = this.CheckIsVisible(value);
        }

        /// <summary>
        /// Returns false when SCObject exists and its Manager reports IsMatManager. Otherwise it
        /// returns the value as given. A null SCObject skips the check.
        /// </summary>
        private bool CheckIsVisible(bool value)
        {
            if (this.SCObject != null && this.SCObject.Manager.IsMatManager)
            {
                value = false;
            }

            return value;
        }

        /// <summary>
        /// Relies on the constructor's SetRectangleData having made the data a RectangleGeometry.
        /// Only its Rect is replaced.
        /// </summary>
        protected override Structures.Rect Data
        {
            set => ((System.Windows.Media.RectangleGeometry)this.pathVM.Data).Rect = Util.ToWinRect(value);
        }

        public UISelectionPoint(IScanCanvasObject scobject, PointPosition pointPosition) : base(scobject, pointPosition)
        {
            this.pathVM = new PathVm();

            this.pathVM.Stroke = 0xff0000ff;
            this.pathVM.StrokeThickness = 2.0;
            this.pathVM.StrokeThicknessExpand = 6.0;
            this.pathVM.Fill = 0xffffffff;
            this.pathVM.Transparency = false;
            this.pathVM.SetRectangleData(0, 0, 6, 6);
            this.pathVM.SnapsToDevicePixels = true;
            PathBinding.Bind(this.Path, this.pathVM);

            this.pathVM.MouseLeftButtonDown += (sender, e) => 
                e.Handled = this.OnMouseDown(sender, this.CreateArgs(e, this.position)); 
            // Left-button up passes null instead of built arguments, so OnMouseUp receives no
            // position data.
            this.pathVM.MouseLeftButtonUp += (sender, e) => 
                e.Handled = this.OnMouseUp(sender, null);
            this.pathVM.MouseRightButtonDown += (sender, e) => 
                e.Handled = this.OnMouseRightButtonDown(sender, this.CreateArgs(e, this.position));
            this.pathVM.MouseRightButtonUp += (sender, e) => 
                e.Handled = this.OnMouseRightButtonUp(sender, this.CreateArgs(e, this.position));
            this.pathVM.MouseEnter += (sender, e) => e.Handled = this.OnMouseEnter();
            this.pathVM.MouseLeave += (sender, e) => e.Handled = this.OnMouseLeave();
        }

        protected override void SetCursor(bool global, CursorTypes cursor)
        {
            UISelectionFrame.SetCursor(this, cursor, global);
        }

        protected override void ClearCursor()
        {
            UISelectionFrame.ClearCursor(this);
        }

        /// <summary>
        /// Unlike the move area's version, this also stores pos so the handler can tell the eight
        /// handles apart.
        /// </summary>
        private SCSelectionFramePointMouseEventArgs CreateArgs(System.Windows.Input.MouseEventArgs e, PointPosition pos)
        {
            var args = new SCSelectionFramePointMouseEventArgs(this.SCObject, pos);
            MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, this.Path, e);
            return args;
        }
    }
}
