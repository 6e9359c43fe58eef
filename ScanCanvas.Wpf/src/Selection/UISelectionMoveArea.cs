/*
 * Shared base for the two parts that move the whole selection, the border and the centre point. It
 * owns a PathVm and the WPF Path that shows it. Mouse events raised by the view model are
 * translated into selection mouse arguments and passed to the base handlers. Because the base
 * constructor creates pathVM, derived constructors can style it safely.
 */
using ScanCanvas.Vm;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.InputDevices;

namespace ScanCanvas.Selection
{
    public abstract class UISelectionMoveArea : UIBaseSelectionMoveArea
    {
        protected PathVm pathVM { get; set; }
        public System.Windows.Shapes.Path Path { get; } = new System.Windows.Shapes.Path();
        public override object NativeShape { get => this.Path; }

        public override bool IsVisible
        {
            get => this.pathVM.IsVisible;
            set => this.pathVM.IsVisible = value;
        }

        public UISelectionMoveArea(IScanCanvasObject scobject) : base(scobject)
        {
            this.pathVM = new PathVm();

            // Only left-button down is forwarded here. Left-button up is not wired for move areas.
            this.pathVM.MouseLeftButtonDown += (sender, e) => 
                e.Handled = this.OnMouseDown(sender, this.CreateArgs(e));
            this.pathVM.MouseRightButtonDown += (sender, e) => 
                e.Handled = this.OnMouseRightButtonDown(sender, this.CreateArgs(e));
            this.pathVM.MouseRightButtonUp += (sender, e) => 
                e.Handled = this.OnMouseRightButtonUp(sender, this.CreateArgs(e));
            this.pathVM.MouseEnter += (sender, e) => e.Handled = this.OnMouseEnter();
            this.pathVM.MouseLeave += (sender, e) => e.Handled = this.OnMouseLeave();
            // Mouse moves over a move area are always marked handled, with nothing forwarded to a
            // handler.
            this.pathVM.MouseMove += (sender, e) => e.Handled = true;
        }

        protected override void SetCursor(bool global)
        {
            UISelectionFrame.SetCursor(this, CursorTypes.Size, global);
        }

        protected override void ClearCursor()
        {
            UISelectionFrame.ClearCursor(this);
        }

        /// <summary>
        /// The arguments carry SCObject. Their position fields are filled relative to this.Path
        /// through SCObject.Manager, so SCObject must not be null when an event arrives.
        /// </summary>
        private SCSelectionFrameMoveAreaMouseEventArgs CreateArgs(System.Windows.Input.MouseEventArgs e)
        {
            var args = new SCSelectionFrameMoveAreaMouseEventArgs(this.SCObject);
            MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, this.Path, e);
            return args;
        }
    }
}
