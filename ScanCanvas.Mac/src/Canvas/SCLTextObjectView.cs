/*
 * A flipped view that only keeps the ViewSize passed to its constructor.
 */
using AppKit;
using CoreGraphics;

namespace ScanCanvas.Canvas {
    public class SCLTextObjectView : SCLFlippedView {
        public ViewSize ViewSize { get; }

        public SCLTextObjectView(ViewSize viewSize) {
            ViewSize = viewSize;
        }
    }
}
