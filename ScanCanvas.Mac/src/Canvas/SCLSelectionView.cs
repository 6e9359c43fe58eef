/*
 * Draws the selection overlay: first the view's children in ascending ZIndex, then each registered
 * selection frame, then the single free-form element frame, all offset by the ViewSize origin
 * multiplied by its scale. Frames come and go through the Add and Remove methods, which other code
 * calls. The two hit-test methods give the mouse-handling code the item under a point. Selection
 * frames are checked in the order they were added, so the earliest matching frame wins.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Complex;
using ScanCanvas.SCUIElements;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Canvas {
    public class SCLSelectionView : SCLFlippedView {
        ViewSize viewSize;
        UIFreeFormElementFrame elementFrame;
        private List<UISelectionFrame> selectionFrameList = new List<UISelectionFrame>();

        public SCLSelectionView(IntPtr handle) : base(handle) {
            Initialize();
        }

        [Export("initWithCoder:")]
        public SCLSelectionView(NSCoder coder) : base(coder) {
            Initialize();
        }

        [Export("init")]
        public SCLSelectionView() {
            Initialize();
        }

        /// <summary>
        /// This constructor skips Initialize, and the other constructors leave viewSize null, in which
        /// case DrawRect draws nothing.
        /// </summary>
        public SCLSelectionView(ViewSize viewSize) {
            this.viewSize = viewSize;
        }

        void Initialize() {
        }

        public override void DrawRect(CGRect dirtyRect) {
            if (viewSize == null) {
                return;
            }
            double scale = viewSize.Scale;
            var origin = viewSize.Origin;
            // Origin times scale, e.g. origin (10, 20) at scale 2 gives (20, 40), the offset
            // passed to every Draw call below.
            var scaledOrigin = new DoublePoint(origin.X * scale, origin.Y * scale);
            // Children are drawn first, so selection frames and the element frame paint over them.
            foreach (var child in Children.OrderBy(s => s.ZIndex)) {
                child.Draw(scaledOrigin);
            }
            foreach (var frame in selectionFrameList) {
                frame.Draw(scaledOrigin);
            }
            elementFrame?.Draw(scaledOrigin);
        }

        public void AddSelectionFrame(IUISelectionFrame frame) {
            // Adding a frame that is already present keeps a single entry.
            if (!selectionFrameList.Contains(frame)) {
                selectionFrameList.Add(frame as UISelectionFrame);
            }
        }

        public void RemoveSelectionFrame(IUISelectionFrame frame) {
            selectionFrameList.Remove(frame as UISelectionFrame);
        }

        public void AddElementFrame(IUIFreeFormElementFrame frame) {
            // Only one element frame is held, so a new one replaces the previous one; unlike
            // RemoveElementFrame, this does not request a redraw.
            elementFrame = frame as UIFreeFormElementFrame;
        }

        public void RemoveElementFrame() {
            if (elementFrame != null) {
                elementFrame = null;
                // A redraw is requested only when a frame was actually cleared.
                NeedsDisplay = true;
            }
        }

        /// <summary>
        /// Returns the result of the first frame, in insertion order, whose ContainsPoint gives a
        /// non-null value, or null when none does.
        /// </summary>
        internal UISelectionFrameAndPoint FindSelectionFrameContainingPoint(DoublePoint point) {
            foreach (var frame in selectionFrameList) {
                UISelectionFrameAndPoint frameAndPoint = frame.ContainsPoint(point);
                if (frameAndPoint != null) {
                    return frameAndPoint;
                }
            }
            return null;
        }

        internal IUISelectionElementHavingMouseEvent FindElementFramePointContainingPoint(DoublePoint point) {
            // Null when no element frame is set.
            return elementFrame?.FindElement(point);
        }
    }
}
