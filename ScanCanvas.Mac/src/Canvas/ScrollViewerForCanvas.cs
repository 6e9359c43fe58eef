/*
 * An NSScrollView for the canvas that adds rulers, a preview hook for wheel events and a saved
 * scroll position, plus a wrapper that exposes it through IScrollViewerWrapper. The constructor
 * registers the viewer on the ViewSize. SetCanvasBack must run before ruler units can change,
 * because ChangeUnit returns early while canvasBack or its Owner is null. Each scroll through the
 * wheel or ScrollXY stores the visible origin in prevPosition. A frame change restores that
 * position after the ViewSize recomputes its frame size. Changes to the content view's bounds
 * raise ScrollChanged, which the wrapper passes on to its own listeners and then to the document
 * view.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.Canvas {
    public class ScrollViewerForCanvas : NSScrollView {
        Unit mRulerUnit = Unit.Point;
        ViewSize viewSize;
        CanvasBack canvasBack;
        CGPoint prevPosition;

        public bool RulerVisible {
            get {
                return RulersVisible;
            }
            set {
                RulersVisible = value;
            }
        }

        public double OnePixel { get; private set; }

        public Unit RulerUnit {
            get { return mRulerUnit; }
            set {
                // ChangeUnit runs before the field is stored, and it has no effect until
                // SetCanvasBack has supplied a canvasBack that has an Owner.
                ChangeUnit(value);
                mRulerUnit = value;
            }
        }

        public RulerIndicaterPosition RulerIndicaterPositionForVertical { get; set; }

        public int RulerScale {
            // Without a horizontal ruler the scale reads as 1; a new value is ignored unless both
            // rulers exist.
            get { return HorizontalRulerView == null ? 1 : ((Ruler)HorizontalRulerView).Scale; }
            set {
                if (HorizontalRulerView != null && VerticalRulerView != null) {
                    ((Ruler)HorizontalRulerView).Scale = value;
                    ((Ruler)VerticalRulerView).Scale = value;
                }
            }
        }

        public override bool IsFlipped {
            get {
                // Flipped coordinates make y grow downward from the top edge.
                return true;
            }
        }

        public event ScrollChangedEventHandler ScrollChanged;
        public event MouseWheelEventHandler PreviewMouseWheel;

        public ScrollViewerForCanvas(ViewSize viewSize) {
            BorderType = NSBorderType.None;
            this.viewSize = viewSize;
            // Back-reference so the ViewSize can reach this viewer.
            this.viewSize.ScrollView = this;
            // Frame changes are observed only for this view.
            NSView.Notifications.ObserveFrameChanged(this, (sender, e) => {
                OnFrameChanged(e);
            });
            // Bounds changes are observed for every view, so OnBoundsChanged filters them down to
            // this viewer's ContentView.
            NSView.Notifications.ObserveBoundsChanged((sender, e) => {
                OnBoundsChanged(e);
            });
        }

        public void SetCanvasBack(CanvasBack canvasBack) {
            this.canvasBack = canvasBack;

            // Rulers are created once; later calls keep the existing rulers but still reset the
            // unit to Point and set the background colour again.
            if (HorizontalRulerView == null) {
                HorizontalRulerView = new Ruler(canvasBack, true);
            }
            if (VerticalRulerView == null) {
                VerticalRulerView = new Ruler(canvasBack, true);
            }

            ChangeUnit(Unit.Point);

            ContentView.BackgroundColor = canvasBack.Owner.BackColor.ToNSColor();
        }

        public void ChangeUnit(Unit unit) {
            if (canvasBack?.Owner == null) return;

            // Both rulers convert units relative to the origin of the SCLBackView container.
            var container = (canvasBack.Container as SCLBackView);

            ((Ruler)HorizontalRulerView).ChangeUnit(unit, container.Origin);
            ((Ruler)VerticalRulerView).ChangeUnit(unit, container.Origin);
        }

        private void OnBoundsChanged(NSNotificationEventArgs e) {
            if (e.Notification.Object != ContentView) return;
            // The clip view's bounds origin is the current scroll offset.
            CGPoint clipPos = (e.Notification.Object as NSView).Bounds.Location;
            // The position is saved before listeners run, so a later frame change restores this
            // scroll.
            UpdateScrollPos();
            ScrollChanged?.Invoke(this, new ScrollChangedEventArgs(clipPos.X, clipPos.Y));
        }

        private void OnFrameChanged(NSNotificationEventArgs e) {
            if (DocumentView == null) return;

            // The ViewSize updates its frame size before the saved scroll point is reapplied and
            // the back factors are rebuilt.
            viewSize.UpdateFrameSize();

            // Scrolls back to the position saved by UpdateScrollPos, so a resize does not move the
            // view to another place in the document.
            ApplyScrollPos();

            canvasBack?.CreateBackFactors();
        }

        void ApplyScrollPos() {
            (DocumentView as NSView).ScrollPoint(prevPosition);
        }

        internal void UpdateScrollPos() {
            prevPosition = DocumentVisibleRect.Location;
        }

        public override void ScrollWheel(NSEvent theEvent) {
            // While scrolling is disabled, wheel events are dropped entirely rather than passed to
            // the base class.
            if (!scrollEnabled) return;

            // DeltaY times 100, truncated to an int, e.g. 1.25 becomes 125 and -0.004 becomes 0.
            SCMouseWheelEventArgs args = new SCMouseWheelEventArgs((int)(theEvent.DeltaY * 100));
            args.Handled = false;
            // Listeners can set Handled to suppress the default scroll; the same args object is
            // read afterwards.
            PreviewMouseWheel?.Invoke(this, args);
            if (!args.Handled) {
                base.ScrollWheel(theEvent);
                // Saved after the scroll so that a later frame change restores this position.
                UpdateScrollPos();
            }
        }

        bool scrollEnabled = true;
        public bool ScrollEnabled {
            get {
                return scrollEnabled;
            }

            set {
                // The flag, the scroller presence and the scrollers' enabled state all change
                // together.
                scrollEnabled = value;
                HasHorizontalScroller = value;
                HasVerticalScroller = value;
                HorizontalScroller.Enabled = value;
                VerticalScroller.Enabled = value;
            }
        }
    }

    /// <summary>
    /// Adapts ScrollViewerForCanvas to IScrollViewerWrapper and relays the viewer's ScrollChanged
    /// and PreviewMouseWheel events.
    /// </summary>
    public class ScrollViewerWrapper : IScrollViewerWrapper {
        ICanvasManager owner;
        public ScrollViewerForCanvas ScrollViewer { get; }
        public T GetContainer<T>() where T : class => ScrollViewer as T;
        public SCLCanvasGroupDocumentView DocumentView { get => ScrollViewer.DocumentView as SCLCanvasGroupDocumentView; }
        public MenuDelegate MenuDelegate { get => DocumentView.MenuDelegate; }

        public ScrollViewerWrapper(ScrollViewerForCanvas viewer) {
            ScrollViewer = viewer;
            ScrollViewer.ScrollChanged += ScrollViewerScrollChanged;
            ScrollViewer.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        ~ScrollViewerWrapper() {
            ScrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
            ScrollViewer.PreviewMouseWheel -= OnPreviewMouseWheel;
        }

        public ICanvasManager Owner {
            get {
                return owner;
            }

            set {
                owner = value;
                // Setting Owner also passes it to the document view, which must already be an
                // SCLCanvasGroupDocumentView at that point.
                DocumentView.CanvasManager = value;
            }
        }

        public DoublePoint Position {
            get {
                // The content view's bounds origin is the current scroll offset.
                var bound = ScrollViewer.ContentView.Bounds;
                return new DoublePoint(bound.X, bound.Y);
            }
        }

        public double PhysicalWidth {
            get {
                // Physical sizes add the thickness of a scroller when one is present, e.g. a
                // visible width of 800 with a 15-wide vertical scroller gives 815; the work-area
                // sizes below leave the scroller out.
                nfloat width = ScrollViewer.DocumentVisibleRect.Size.Width;
                if (ScrollViewer.HasVerticalScroller) width += ScrollViewer.VerticalScroller.Frame.Width;
                return width;
            }
        }

        public double PhysicalHeight {
            get {
                nfloat height = ScrollViewer.DocumentVisibleRect.Size.Height;
                if (ScrollViewer.HasHorizontalScroller) height += ScrollViewer.HorizontalScroller.Frame.Height;
                return height;
            }
        }

        /// <summary>
        /// Virtual sizes are the full document bounds, not just the part that is visible.
        /// </summary>
        public double VirtualWidth { get => (ScrollViewer.DocumentView as NSView).Bounds.Width; }
        public double VirtualHeight { get => (ScrollViewer.DocumentView as NSView).Bounds.Height; }

        public double PhysicalWorkAreaWidth {
            get {
                return ScrollViewer.DocumentVisibleRect.Size.Width;
            }
        }

        public double PhysicalWorkAreaHeight {
            get {
                return ScrollViewer.DocumentVisibleRect.Size.Height;
            }
        }

        public bool IsRulerInScrollArea { get => false; }

        public event ScrollChangedEventHandler ScrollChanged;
        public event MouseWheelEventHandler PreviewMouseWheel;

        public void ScrollDelta(double dx, double dy) {}

        public void ScrollToCenter(double dx, double dy) {
            CGRect documentFrame = (ScrollViewer.DocumentView as NSView).Frame;
            CGRect rect = ScrollViewer.ContentView.Bounds;

            // Centres the document in the clip view and then adds the offset, e.g. a document 2000
            // wide, a clip 800 wide and dx 10 give x = 610.
            double x = (documentFrame.Width - rect.Width) / 2 + dx;
            double y = (documentFrame.Height - rect.Height) / 2 + dy;

            ScrollXY(x, y);
        }

        public void ScrollX(double x) {}

        public void ScrollXY(double x, double y) {
            (ScrollViewer.DocumentView as NSView).ScrollPoint(new CGPoint(x, y));
            // Records the new position so that a later frame change restores it.
            ScrollViewer.UpdateScrollPos();
        }

        public void ScrollY(double x) {}

        void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e) {
            ScrollChanged?.Invoke(this, e);
            // The wrapper's listeners are raised before the document view is told.
            DocumentView?.ScrollChanged(e);
        }

        void OnPreviewMouseWheel(object sender, SCMouseWheelEventArgs e) {
            // The same args object is passed on, so a Handled flag set by these listeners reaches
            // the viewer's ScrollWheel check.
            PreviewMouseWheel?.Invoke(sender, e);
        }

        public void ToolModeChanged() {
            DocumentView.ToolModeChanged();
        }

        public bool Enabled {
            get { return ScrollViewer.ScrollEnabled; }
            set { ScrollViewer.ScrollEnabled = value; }
        }
    }
}
