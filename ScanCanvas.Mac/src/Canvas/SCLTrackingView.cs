/*
 * Turns AppKit mouse, right-mouse and scroll callbacks into C# events, each carrying a
 * MouseEventArgs built from the NSEvent and this view. Enter, exit and move callbacks depend on
 * the NSTrackingArea that InitTracking installs, so they arrive only while IsTracking is on.
 * Setting IsTracking always removes the old area first, which keeps at most one area registered.
 * The mouse-down, right-mouse-down and scroll overrides call the base implementation before
 * raising their event, while the others only raise the event. Right-button presses go through
 * InnerRightMouseDown, which outside code can also call with isTouchEvent set to true.
 */
using AppKit;
using CoreGraphics;
using System;

namespace ScanCanvas.Canvas {
    public class SCLTrackingView : SCLFlippedView {
        NSTrackingArea trackingArea;

        public SCLTrackingView(IntPtr handle) : base(handle) {
            Initialize();
        }

        [Foundation.Export("initWithCoder:")]
        public SCLTrackingView(Foundation.NSCoder coder) : base(coder) {
            Initialize();
        }

        [Foundation.Export("init")]
        public SCLTrackingView() {
            Initialize();
        }

        void Initialize() {
            // Lets the view receive touch events as well as mouse events.
            AcceptsTouchEvents = true;
        }

        public bool IsTracking {
            get {
                return trackingArea != null;
            }
            set {
                // Removing before reinstalling keeps a single tracking area; setting true again
                // rebuilds the area from the current Bounds.
                RemoveTracking();
                if (value) InitTracking();
            }
        }

        public event EventHandler<MouseEventArgs> OnMouseEnter;
        public event EventHandler<MouseEventArgs> OnMouseLeave;
        public event EventHandler<MouseEventArgs> OnMouseMove;
        public event EventHandler<MouseEventArgs> OnMouseDown;
        public event EventHandler<MouseEventArgs> OnMouseUp;
        public event EventHandler<MouseEventArgs> OnMouseDragged;
        public event EventHandler<MouseEventArgs> OnRightMouseDown;
        public event EventHandler<MouseEventArgs> OnRightMouseUp;
        public event EventHandler<MouseEventArgs> OnRightMouseDragged;
        public event EventHandler<MouseEventArgs> OnScrollWheel;

        void InitTracking() {
            // InVisibleRect makes AppKit track the visible rect rather than the Bounds captured
            // here, and ActiveAlways delivers events even when the window is not key.
            trackingArea = new NSTrackingArea(Bounds,
                NSTrackingAreaOptions.MouseEnteredAndExited
                | NSTrackingAreaOptions.MouseMoved
                | NSTrackingAreaOptions.InVisibleRect
                | NSTrackingAreaOptions.ActiveAlways,
                this, null);
            AddTrackingArea(trackingArea);
        }

        void RemoveTracking() {
            if (trackingArea != null) {
                RemoveTrackingArea(trackingArea);
                trackingArea = null;
            }
        }

        public override void MouseEntered(NSEvent theEvent) {
            OnMouseEnter?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void MouseExited(NSEvent theEvent) {
            OnMouseLeave?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void MouseMoved(NSEvent theEvent) {
            OnMouseMove?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void MouseDown(NSEvent theEvent) {
            // Base handling runs before listeners are notified.
            base.MouseDown(theEvent);
            OnMouseDown?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void MouseUp(NSEvent theEvent) {
            OnMouseUp?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void MouseDragged(NSEvent theEvent) {
            OnMouseDragged?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void RightMouseDown(NSEvent theEvent) {
            base.RightMouseDown(theEvent);
            // Mouse presses from this override always report isTouchEvent as false.
            InnerRightMouseDown(theEvent, false);
        }

        public override void RightMouseUp(NSEvent theEvent) {
            OnRightMouseUp?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void RightMouseDragged(NSEvent theEvent) {
            OnRightMouseDragged?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        public override void ScrollWheel(NSEvent theEvent) {
            base.ScrollWheel(theEvent);
            OnScrollWheel?.Invoke(this, new MouseEventArgs(theEvent, this));
        }

        /// <summary>
        /// Public, so a press from another source can raise OnRightMouseDown with isTouchEvent set.
        /// </summary>
        public void InnerRightMouseDown(NSEvent theEvent, bool isTouchEvent) {
            OnRightMouseDown?.Invoke(this, new MouseEventArgs(theEvent, this, isTouchEvent));
        }

        protected bool IsVisibleRect(NSEvent theEvent) {
            // The window location is converted into this view's coordinates (a null view means the
            // window) before it is tested against VisibleRect.
            CGPoint point = ConvertPointFromView(theEvent.LocationInWindow, null);
            return VisibleRect().Contains(point.X, point.Y);
        }
    }
}
