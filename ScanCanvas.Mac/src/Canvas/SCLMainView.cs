/*
 * A flipped view that holds the canvas ViewSize and takes its default clipping from one static
 * flag shared by every instance, which starts as true.
 */
using AppKit;
using CoreGraphics;

namespace ScanCanvas.Canvas {

    public class SCLMainView : SCLFlippedView {

        public ViewSize ViewSize { get; }

        public SCLMainView(ViewSize viewSize) {
            ViewSize = viewSize;
        }

        public override bool WantsDefaultClipping {
            get {
                return IsDefaultClipping;
            }
        }

        /// <summary>
        /// Static, so changing it affects every SCLMainView at once.
        /// </summary>
        public static bool IsDefaultClipping = true;
    }
}
