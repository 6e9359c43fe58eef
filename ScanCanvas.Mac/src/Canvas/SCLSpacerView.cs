/*
 * A flipped view that implements IScalableView by copying each new Scale into its ViewSize.
 */
using AppKit;
using CoreGraphics;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas {
    public class SCLSpacerView : SCLFlippedView, IScalableView {
        public ViewSize ViewSize { get; }

        public override double Scale {
            get { return base.Scale; }
            set {
                base.Scale = value;
                // The value is written into ViewSize only when Util.IsEqual, at tolerance 1e-16,
                // reports that the two scales differ.
                if (!Util.IsEqual(ViewSize.Scale, value, 1e-16)) {
                    ViewSize.Scale = value;
                }
            }
        }

        public SCLSpacerView(ViewSize viewSize) {
            ViewSize = viewSize;
        }
    }
}
