/*
 * Serves as the macOS base for canvas figures that pair an IShape, which holds geometry and style,
 * with an SCLFigureView that shows it on screen. Style properties forward to the shape and call
 * UpdateFigureView. That method resizes and repositions the view around the shape's bounds plus a
 * stroke margin, then asks for a redraw. The layer order maps to the view's position among its
 * superview's subviews. Mouse input arrives through OnMouseEvent, which picks a handler by event
 * type and button. Each handler honours IgnoreEvent and the lock state, posts a message to the
 * manager and raises the matching event.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;

namespace ScanCanvas.SCUIElements {
    public abstract class SCUIElement : BaseFreeFormElement {
        /// <summary>
        /// The shape behind this element. Most style properties read and write it directly, so it
        /// must be set before any of them is used.
        /// </summary>
        protected IShape ag;
        public SCLFigureView FigureView {
            get;
            set;
        }
        public override FigureType Type {
            get {
                // The figure type comes from the runtime subclass: Path for PathElement, Image for
                // ImageElement, and Unknown for any other subclass.
                if (this is PathElement) {
                    return FigureType.Path;
                } else if (this is ImageElement) {
                    return FigureType.Image;
                }
                return FigureType.Unknown;
            }
        }
        public string Name {
            get;
            set;
        }
        double width;
        public override double Width {
            get { return width; }
            // A change goes through SetProperty, so a value equal within Util.IsEqual is ignored
            // and any other value records UpdateElement.All.
            set { SetProperty(ref width, value, UpdateElement.All); }
        }
        double height;
        public override double Height {
            get { return height; }
            set { SetProperty(ref height, value, UpdateElement.All); }
        }
        /// <summary>
        /// Angle is stored only; setting it neither transforms the shape nor refreshes the view.
        /// </summary>
        public override double Angle {
            get;
            set;
        }
        /// <summary>
        /// The layer index is the 1-based position of the view among its superview's subviews. For
        /// example, the third subview reports 3, and a view with no superview reports -1.
        /// </summary>
        public override int ZIndex {
            get {
                if (FigureView?.Superview == null) {
                    return -1;
                }
                return Array.IndexOf(FigureView.Superview.Subviews, FigureView) + 1;
            }
            set {
                if (FigureView?.Superview == null) {
                    return;
                }
                // This comparison uses the current order, before the view is removed.
                if (ZIndex == value) {
                    return;
                }
                // Index is 0-based and is applied to the subview list after this view has been
                // removed from it.
                var index = value - 1;
                var parent = FigureView.Superview;
                FigureView.RemoveFromSuperviewWithoutNeedingDisplay();
                // Index 0 or below sends the view to the start of Subviews (the back) when
                // Manager.TopIsFirst is set, and to the end otherwise. Below with a null relative
                // view places it behind all siblings.
                if (index <= 0) {
                    if (Manager.TopIsFirst) {
                        parent.AddSubview(FigureView, NSWindowOrderingMode.Below, null);
                    } else {
                        parent.AddSubview(FigureView);
                    }
                } else if (index >= parent.Subviews.Length) {
                    if (Manager.TopIsFirst) {
                        parent.AddSubview(FigureView);
                    } else {
                        parent.AddSubview(FigureView, NSWindowOrderingMode.Below, null);
                    }
                } else {
                    // Inserting just below the view now at this index puts this view at that
                    // index. For example, value 3 gives index 2, and ZIndex then reads back 3.
                    NSView upper = parent.Subviews[index];
                    parent.AddSubview(FigureView, NSWindowOrderingMode.Below, upper);
                }
            }
        }
        public override double StrokeMiterLimit {
            // The miter limit is forwarded without a redraw, unlike StrokeColor and Visible.
            get { return ag.StrokeMiterLimit; }
            set { ag.StrokeMiterLimit = value; }
        }
        public override long StrokeColor {
            get {
                return ag.StrokeColor;
            }
            set {
                ag.StrokeColor = value;
                UpdateFigureView();
            }
        }
        public override bool Visible {
            get {
                return ag.Visible;
            }
            set {
                ag.Visible = value;
                UpdateFigureView();
            }
        }
        public override CursorTypes Cursor {
            get {
                // A null cursor type means the element is locked, and it is reported here as the
                // default cursor.
                return GetCursorType() ?? CursorTypes.Default;
            }
        }
        /// <summary>
        /// When false, ContainsPoint always misses, so hit tests skip the element.
        /// </summary>
        private bool CanSelectable { get; set; } = true;
        #region Setter
        /// <summary>
        /// Stores the new value and records the update kind only when the value differs by more
        /// than Util.IsEqual allows.
        /// </summary>
        void SetProperty(ref double value, double newValue, UpdateElement element) {
            if (Util.IsEqual(value, newValue)) {
                return;
            }
            value = newValue;
            AddElement(element);
        }
        #endregion

        #region Event
        public override event SCMouseEventHandler MouseLeftButtonDown;
        public override event SCMouseEventHandler MouseLeftButtonUp;
        public override event SCMouseEventHandler MouseRightButtonDown;
        public override event SCMouseEventHandler MouseRightButtonUp;
        public override event SCMouseEventHandler MouseMove;
        public override event SCMouseEventHandler MouseEnter;
        public override event SCMouseEventHandler MouseLeave;
        /// <summary>
        /// These four events have empty accessors, so handlers added to them are dropped and never
        /// run.
        /// </summary>
        public override event SCMouseEventHandler MouseDoubleClick {
            add { }
            remove { }
        }
        public override event SCQueryCursorEventHandler SCQueryCursor {
            add { }
            remove { }
        }
        public override event SCKeyEventHandler KeyDown {
            add { }
            remove { }
        }
        public override event SCKeyEventHandler KeyUp {
            add { }
            remove { }
        }
        #endregion

        public IShape NativeShape {
            get { return ag; }
        }
        public override T GetNativeShape<T>() { return ag as T; }
        public SCUIElement(IManager manager, IShape shape) : base(manager) {
            // The shape must be assigned before StrokeMiterLimit is set on the next lines, because
            // that setter writes straight into the shape.
            ag = shape;
            Transparency = false;
            StrokeMiterLimit = 4.0;
            Locked = false;
        }
        ~SCUIElement() {
            FigureView = null;
        }
        /// <summary>
        /// The copy comes from AddFigure and can be added to the canvas before its properties are
        /// copied from this element.
        /// </summary>
        public override IFigure Clone(IManager manager, bool addToCanvas = true) {
            var ret = AddFigure(manager);
            if (addToCanvas) {
                manager.CanvasManager.Add(ret);
            }
            ret.Angle = Angle;
            ret.ZIndex = ZIndex;
            ret.Visible = Visible;
            ret.StrokeThickness = StrokeThickness;
            ret.StrokeColor = StrokeColor;
            ret.FillColor = FillColor;
            return ret;
        }
        public override void Destroy() {
            // Does nothing once FigureView is null, so a second call has no effect. Otherwise it
            // drops the element from the shared mUIElements list and detaches its view.
            if (FigureView != null) {
                BaseFreeFormElement.mUIElements.Remove(this);
                FigureView.RemoveFromSuperview();
                FigureView = null;
            }
        }
        public override void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e) {
            var context = Manager.CanvasManager.CanvasTop as TopCanvasContainer;
            // If Control was held when the button went down, the release is raised as a
            // right-button up instead. Args are synthesized when none were passed, and their
            // Button is changed to Right.
            if (context != null && context.ControlKeyWhenMouseDown) {
                if (e == null) {
                    e = MouseDevice.CreateMouseArgs(Manager, new MouseEventSelf());
                }
                e.Button = MouseButton.Right;
                MouseRightButtonUp?.Invoke(this, e);
            } else {
                MouseLeftButtonUp?.Invoke(this, e);
            }
        }
        public virtual void Draw() {
            ag.DrawOrigin();
        }
        /// <summary>
        /// Returns early when there is no view or no shape. A hidden shape only gets a redraw, and
        /// its frame is left where it was.
        /// </summary>
        public virtual void UpdateFigureView() {
            if (FigureView == null || ag == null) {
                return;
            }
            if (!ag.Visible) {
                FigureView.NeedsDisplay = true;
                return;
            }
            Structures.Rect r = ag.Bounds;
            // The frame is grown by StrokeThickness times StrokeMiterLimit, the same margin
            // DrawOrigin leaves around the path. For example, a thickness of 2 and a miter limit
            // of 4 give a margin of 8.
            double haf = ag.StrokeThickness * StrokeMiterLimit;
            r = Structures.Rect.Inflate(r, haf);
            r = r.Move(ViewSize.GetOrigin(Manager.CanvasManager));

            // Origin and size are only set when they differ, but a redraw is requested in every
            // case.
            if (!Util.IsEqual(FigureView.Frame.Top, r.Top) ||
                !Util.IsEqual(FigureView.Frame.Left, r.Left)) {
                FigureView.SetFrameOrigin(r.TopLeft.ToCGPoint());
            }

            CGRect frame = FigureView.Frame;
            if (!Util.IsEqual(frame.Width, r.Width) ||
                !Util.IsEqual(frame.Height, r.Height)) {
                var size = new CGSize(r.Width, r.Height);
                FigureView.SetFrameSize(size);
            }

            FigureView.NeedsDisplay = true;
        }

        /// <summary>
        /// Button events go to their handler only when args.Button matches the event type; Moved
        /// events always go through. The result is the handler's Handled flag, and false for any
        /// other case.
        /// </summary>
        internal bool OnMouseEvent(SCMouseEventArgs args, MouseEventType eventType) {
            bool ret = false;
            switch (eventType) {
            case MouseEventType.LeftButtonDown:
                if (args.Button == MouseButton.Left) {
                    ret = ShapeMouseLeftButtonDown(args);
                }
                break;
            case MouseEventType.RightButtonDown:
                if (args.Button == MouseButton.Right) {
                    ret = ShapeMouseRightButtonDown(args);
                }
                break;
            case MouseEventType.LeftButtonUp:
                if (args.Button == MouseButton.Left) {
                    ret = ShapeMouseLeftButtonUp(args);
                }
                break;
            case MouseEventType.RightButtonUp:
                if (args.Button == MouseButton.Right) {
                    ret = ShapeMouseRightButtonUp(args);
                }
                break;
            case MouseEventType.Moved:
                ret = ShapeMouseMove(args);
                break;
            }
            return ret;
        }
        bool ShapeMouseMove(SCMouseEventArgs args) {
            if (IgnoreEvent) {
                return false;
            }
            MouseMove?.Invoke(this, args);
            SetCursor();
            return args.Handled;
        }
        public void ShapeMouseLeave(SCMouseEventArgs args) {
            // The cursor is cleared even when events are ignored, so it never stays stuck on this
            // element.
            ClearCursor();
            if (IgnoreEvent) {
                return;
            }
            MouseLeave?.Invoke(this, args);
        }
        public void ShapeMouseEnter(SCMouseEventArgs args) {
            if (IgnoreEvent) {
                return;
            }
            SetCursor();
            MouseEnter?.Invoke(this, args);
        }
        bool ShapeMouseLeftButtonDown(SCMouseEventArgs args) {
            if (IgnoreEvent) {
                return false;
            }
            // The message is sent before the lock check, so it still goes out for a locked figure,
            // but the event is not raised.
            this.Manager.MessageCenter.Send(new SCObjectMessage_MouseLeftButtonDown());
            if (mFreeForm.Locked) {
                return false;
            }
            MouseLeftButtonDown?.Invoke(this, args);
            return args.Handled;
        }
        bool ShapeMouseRightButtonDown(SCMouseEventArgs args) {
            if (IgnoreEvent) {
                return false;
            }
            this.Manager.MessageCenter.Send(new SCObjectMessage_MouseRightButtonDown());
            if (mFreeForm.Locked) {
                return false;
            }
            MouseRightButtonDown?.Invoke(this, args);
            return args.Handled;
        }
        bool ShapeMouseLeftButtonUp(SCMouseEventArgs args) {
            if (IgnoreEvent) {
                return false;
            }
            // Unlike the other button handlers, the lock is checked before the message, so a
            // locked figure sends nothing on left button up.
            if (mFreeForm.Locked) {
                return false;
            }

            this.Manager.MessageCenter.Send(new SCObjectMessage_MouseLeftButtonUp());
            MouseLeftButtonUp?.Invoke(this, args);
            return args.Handled;
        }
        bool ShapeMouseRightButtonUp(SCMouseEventArgs args) {
            if (IgnoreEvent) {
                return false;
            }
            this.Manager.MessageCenter.Send(new SCObjectMessage_MouseRightButtonUp());
            if (mFreeForm.Locked) {
                return false;
            }
            MouseRightButtonUp?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>
        /// Returns Default while events are ignored or a selection frame is active, null when the
        /// element is locked, and Pointer otherwise.
        /// </summary>
        CursorTypes? GetCursorType() {
            if (IgnoreEvent) {
                return CursorTypes.Default;
            }
            if (Manager.SelectionManager.FrameOn != SelectingFrameOn.None) {
                return CursorTypes.Default;
            }
            if (Locked) {
                return null;
            }
            return CursorTypes.Pointer;
        }
        public void SetCursor() {
            var cursorType = GetCursorType();
            // A locked element or one with no view leaves the cursor unchanged.
            if (cursorType == null || FigureView == null) {
                return;
            }
            NSCursor cursor = Global.InputDevices.Mouse.UserCursor.GetCursor(cursorType) as NSCursor;
            FigureView.SetCursor(cursor);
        }
        void ClearCursor() {
            FigureView?.ResetCursor();
        }
        public override void SetSelectable(bool canSelect) {
            CanSelectable = canSelect;
        }
        public override bool ContainsPoint(DoublePoint pos) {
            if (!CanSelectable) {
                return false;
            }
            return ag.ContainsPoint(pos);
        }
    }
}
