/*
 * Routes mouse input, while the select tool is active, to selection-frame points or, when the
 * element manager is active, to element-frame points. It tracks which item the pointer is over so
 * that enter and leave calls pair up. It draws through an SCLSelectionView (its Container) and an
 * SCLMainView taken from the owner's canvas view. Both views are looked up in Init, which must run
 * before frames are added, drawing happens or the selector is shown. Once RegisterMessageReception
 * has run, selection-change messages trigger a redraw and a fresh mouse move, so the hover state
 * follows the new frames. SelectingRect wraps the selecting rectangle that Init creates.
 */
using ScanCanvas.SCUIElements;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.InputDevices;
using AppKit;

namespace ScanCanvas.Canvas {
    public class SelectionCanvasContainer : CanvasContainer, ISelectionCanvasContainer {
        /// <summary>
        /// Follows the main canvas view's Hidden flag, not the selection view's flag.
        /// </summary>
        public bool IsVisible { get => !mCanvasView.Hidden; }

        Rectangle mSelectingRect = null;
        SCLMainView mCanvasView;
        SCLSelectionView mSelectionCanvas;

        public bool EnableSelection { get; set; } = true;

        public SelectionCanvasContainer(NSView canvas) : base(canvas) { }

        public SelectionCanvasContainer() { }

        public long SelectingBorderColor {
            // Reading before Init fails because the rectangle is still null; the setters ignore
            // values until then.
            get { return mSelectingRect.StrokeColor; }
            set {
                if (mSelectingRect != null) {
                    mSelectingRect.StrokeColor = value;
                }
            }
        }

        public long SelectingAreaColor {
            get { return mSelectingRect.FillColor; }
            set {
                if (mSelectingRect != null) {
                    mSelectingRect.FillColor = value;
                }
            }
        }

        public ISelectingRect SelectingRect {
            // Each read wraps the same Rectangle in a new SelectingRect, so changes made through
            // it reach mSelectingRect.
            get { return new SelectingRect(mSelectingRect); }
        }

        public IResizeToolTip ResizeToolTip { get; private set; }

        public void Init() {
            mCanvasView = Owner.CanvasView.GetContainer<SCLMainView>();
            mSelectionCanvas = Container as SCLSelectionView;
            // Starts at 1 by 1; the size is changed later through SelectingRect.SetSize.
            mSelectingRect = new Rectangle() {
                    Width = 1,
                    Height = 1,
                    StrokeColor = 0xFF6E51E7L,
                    FillColor = 0x406E51E7L,
                    StrokeThickness = 1L,
                    Visible = true,
                };
            ResizeToolTip = new ResizeToolTip(this);
        }

        internal override void OnToolModeChanged(SCMouseEventArgs e) {
            // Leaving select mode ends any selection-frame hover; staying in it reruns hover
            // detection with the given args.
            if (!Owner.Owner.ToolManager.ToolIsSelect) {
                OnMouseLeaveSelectionFrame(e);
                return;
            }

            OnMouseMove(null, e);
        }

        internal void ResetCursor() {
            (Container as ICursorView).ResetCursor();
        }

        internal DoublePoint GetOrigin() {
            // Origin scaled by Owner.Scale, e.g. origin (5, 8) at scale 1.5 gives (7.5, 12).
            DoublePoint mOrigin = ViewSize.GetOrigin(Owner);
            var scale = Owner.Scale;
            return new DoublePoint(mOrigin.X * scale, mOrigin.Y * scale);
        }

        public void Add(IUISelectionFrame frame) {
            mSelectionCanvas.AddSelectionFrame(frame);
        }

        public void Remove(IUISelectionFrame frame) {
            mSelectionCanvas.RemoveSelectionFrame(frame);
        }

        public void Add(IUIFreeFormElementFrame frame) {
            mSelectionCanvas.AddElementFrame(frame);
        }

        public void Remove(IUIFreeFormElementFrame frame) {
            // Clears whichever element frame is held, regardless of the frame passed in.
            mSelectionCanvas.RemoveElementFrame();
        }

        public void Draw() {
            // Only marks the selection view for redraw; AppKit repaints it on the next display
            // pass.
            mSelectionCanvas.NeedsDisplay = true;
        }


        public void Add(IUIFreeFormSelectedLine line) {
        }

        public void Remove(IUIFreeFormSelectedLine line) {
        }

        public void RegisterMessageReception() {
            Owner.Owner.MessageCenter.AddReceiver(OnSelectionChanged,
                (int)Messages.SCMessageType.Selection_Changed,
                (int)Messages.SCMessageType.Selection_ChangedByLibray
            );
        }

        void OnSelectionChanged(Messages.SCMessageBase msg) {
            Draw();
            // When no args can be built, the hover state is left unchanged.
            SCMouseEventArgs args = InputDevices.InputDevices.CreateMouseEventArgs(Owner.Owner);
            if (args != null) {
                OnMouseMove(this, args);
            }
        }

        UISelectionFrameAndPoint FindSelectionFrameContainingPoint(SCMouseEventArgs args) {
            // Selection frames are hit-tested with SelectPosition, while element frames use
            // RootPosition.
            return mSelectionCanvas.FindSelectionFrameContainingPoint(args.SelectPosition);
        }

        void OnMouseLeaveSelectionFrame(SCMouseEventArgs args) {
            // Sends MouseLeave to the hovered point and forgets it; does nothing when no point is
            // hovered.
            if (currentSelectionAndPoint != null) {
                currentSelectionAndPoint.Point.MouseLeave(args);
                currentSelectionAndPoint = null;
            }
        }

        void OnMouseEnterSelectionFrame(UISelectionFrameAndPoint selectionFrameAndPoint, SCMouseEventArgs args) {
            if (selectionFrameAndPoint != null) {
                selectionFrameAndPoint.Point.MouseEnter(args);
                currentSelectionAndPoint = selectionFrameAndPoint;
            }
        }

        IUISelectionElementHavingMouseEvent FindElementFramePointContainingPoint(SCMouseEventArgs args) {
            return mSelectionCanvas.FindElementFramePointContainingPoint(args.RootPosition);
        }

        void OnMouseLeaveElementFrame(SCMouseEventArgs args) {
            if (currentElementPoint != null) {
                currentElementPoint.MouseLeave(args);
                currentElementPoint = null;
            }
        }

        void OnMouseEnterElementFrame(IUISelectionElementHavingMouseEvent selectionElementPoint, SCMouseEventArgs args) {
            if (selectionElementPoint != null) {
                selectionElementPoint.MouseEnter(args);
                currentElementPoint = selectionElementPoint;
            }
        }

        /// <summary>
        /// The item under the pointer in each mode; each is null while nothing of that kind is
        /// hovered.
        /// </summary>
        UISelectionFrameAndPoint currentSelectionAndPoint;
        IUISelectionElementHavingMouseEvent currentElementPoint;

        public override void OnMouseMove(object sender, SCMouseEventArgs args) {
            // An event already handled elsewhere ends the selection-frame hover, while any element
            // hover is left as it is.
            if (args.Handled) {
                OnMouseLeaveSelectionFrame(args);
                return;
            }

            if (!Owner.Owner.ToolManager.ToolIsSelect) return;

            if (Owner.Owner.ElementManager.IsActive()) {
                IUISelectionElementHavingMouseEvent elementPoint = FindElementFramePointContainingPoint(args);

                if (elementPoint != null) {
                    // Enter is sent only when the hit item has changed; here that is reference
                    // equality, while selection frames use IsSameObject.
                    if (elementPoint != currentElementPoint) {
                        OnMouseEnter(elementPoint, args);
                    }
                    // The hit item gets MouseMove on every move, then base handling runs;
                    // returning skips the leave branch.
                    elementPoint.MouseMove(args);
                    base.OnMouseMove(sender, args);
                    return;
                }
                else if (currentElementPoint != null) {
                    // The pointer is over no item, so the previous hover ends.
                    OnMouseLeaveElementFrame(args);
                }
            }
            else {
                UISelectionFrameAndPoint selectionFrameAndPoint = FindSelectionFrameContainingPoint(args);

                if (selectionFrameAndPoint != null) {
                    if (!selectionFrameAndPoint.IsSameObject(currentSelectionAndPoint)) {
                        OnMouseEnter(selectionFrameAndPoint, args);
                    }
                    selectionFrameAndPoint.MouseMove(args);
                    base.OnMouseMove(sender, args);
                    return;
                }
                else if (currentSelectionAndPoint != null) {
                    OnMouseLeaveSelectionFrame(args);
                }
            }
        }

        /// <summary>
        /// Like OnMouseMove, but a hit marks the event Handled and goes to base.OnMouseMove;
        /// base.OnMouseEnter runs only when nothing was hit.
        /// </summary>
        public override void OnMouseEnter(object sender, SCMouseEventArgs args) {
            if (args.Handled) {
                OnMouseLeaveSelectionFrame(args);
                return;
            }
            else if (!Owner.Owner.ToolManager.ToolIsSelect) {
                return;
            }

            if (Owner.Owner.ElementManager.IsActive()) {
                IUISelectionElementHavingMouseEvent elementPoint = FindElementFramePointContainingPoint(args);

                if (elementPoint != null) {
                    if (elementPoint != currentElementPoint) {
                        OnMouseEnter(elementPoint, args);
                    }
                    args.Handled = true;
                    base.OnMouseMove(sender, args);
                    return;
                }
            }
            else {
                UISelectionFrameAndPoint selectionFrameAndPoint = FindSelectionFrameContainingPoint(args);
                if (selectionFrameAndPoint != null) {
                    if (!selectionFrameAndPoint.IsSameObject(currentSelectionAndPoint)) {
                        OnMouseEnter(selectionFrameAndPoint, args);
                    }
                    args.Handled = true;
                    base.OnMouseMove(sender, args);
                    return;
                }
            }

            base.OnMouseEnter(sender, args);
        }

        void OnMouseEnter(UISelectionFrameAndPoint selectionFrameAndPoint, SCMouseEventArgs args) {
            // Leave on the previous point comes before enter on the new one, so at most one point
            // is hovered.
            OnMouseLeaveSelectionFrame(args);
            OnMouseEnterSelectionFrame(selectionFrameAndPoint, args);
        }

        void OnMouseEnter(IUISelectionElementHavingMouseEvent selectionElementPoint, SCMouseEventArgs args) {
            OnMouseLeaveElementFrame(args);
            OnMouseEnterElementFrame(selectionElementPoint, args);
        }


        public override void OnMouseLeave(object sender, SCMouseEventArgs args) {
            // Only the hover state of the current mode is cleared.
            if (Owner.Owner.ElementManager.IsActive()) {

                OnMouseLeaveElementFrame(args);
            }
            else {
                OnMouseLeaveSelectionFrame(args);
            }
        }

        public override void OnMouseDown(object sender, SCMouseEventArgs args) {
            // Presses that are already handled, or that are made with another tool, are ignored.
            if (args.Handled) return;
            if (!Owner.Owner.ToolManager.ToolIsSelect) return;

            if (Owner.Owner.ElementManager.IsActive()) {
                OnMouseDownInElementEditMode(args);
            }
            else {
                OnMouseDownInSelectMode(args);
            }
        }

        void OnMouseDownInSelectMode(SCMouseEventArgs args) {
            UISelectionFrameAndPoint selectionFrameAndPoint = FindSelectionFrameContainingPoint(args);

            if (selectionFrameAndPoint != null) {
                if (args.Button == MouseButton.Right) {
                    selectionFrameAndPoint.Point.RightMouseDown(args);
                }
                else {
                    selectionFrameAndPoint.Point.MouseDown(args);
                }
                // Marked Handled only on a hit, so a press outside every frame stays unhandled.
                args.Handled = true;
            }
        }

        void OnMouseDownInElementEditMode(SCMouseEventArgs args) {
            IUISelectionElementHavingMouseEvent elementPoint = FindElementFramePointContainingPoint(args);

            if (elementPoint != null) {
                if (args.Button == MouseButton.Right) {
                    elementPoint.RightMouseDown(args);
                }
                else {
                    elementPoint.MouseDown(args);
                }
                args.Handled = true;
            }
        }

        public override void OnMouseUp(object sender, SCMouseEventArgs args) {
            // Releases are ignored while the tool manager reports that a selection is in progress.
            if (Owner.Owner.ToolManager.IsSelecting()) return;
            if (!Owner.Owner.ToolManager.ToolIsSelect) return;

            // Releases are hit-tested against element frame points in element edit mode and
            // against selection frames otherwise, and the event is not marked Handled.
            if (Owner.Owner.ElementManager.IsActive()) {
                IUISelectionElementHavingMouseEvent elementPoint = FindElementFramePointContainingPoint(args);
                if (elementPoint != null) {
                    if (args.Button == MouseButton.Right) {
                        elementPoint.RightMouseUp(args);
                    }
                    else {
                        elementPoint.MouseUp(args);
                    }
                }
                return;
            }

            UISelectionFrameAndPoint selectionFrameAndPoint = FindSelectionFrameContainingPoint(args);

            if (selectionFrameAndPoint != null) {
                if (args.Button == MouseButton.Right) {
                    selectionFrameAndPoint.Point.RightMouseUp(args);
                }
                else {
                    selectionFrameAndPoint.Point.MouseUp(args);
                }
            }
        }

        public void VisibleSelector() {
            mCanvasView.Hidden = false;
            mSelectionCanvas.Hidden = false;
        }

        public void HiddenSelector() {
            // Shows and hides both views together.
            mCanvasView.Hidden = true;
            mSelectionCanvas.Hidden = true;
        }
    }

    /// <summary>
    /// Exposes the selecting Rectangle both as an ISelectingRect and as a native shape.
    /// </summary>
    class SelectingRect : ISelectingRect, INativeShapeOwner {
        Rectangle shape;
        public object NativeShape => shape;

        public SelectingRect(Rectangle shape) {
            this.shape = shape;
        }

        public Rect Bounds => shape.Bounds;

        public void SetSize(double width, double height) {
            // Keeps the current X and Y and changes only the size.
            shape.SetData(shape.X, shape.Y, width, height);
        }
    }
}
