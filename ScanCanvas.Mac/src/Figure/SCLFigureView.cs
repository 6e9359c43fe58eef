/*
 * Hosts one figure element's drawing in a flipped view. The constructor links the element back to
 * this view through FigureView. DrawRect calls the element's Draw only while the element is
 * visible. Frame-change notifications are turned off for this view.
 */
using ScanCanvas.Canvas;
using ScanCanvas.SCUIElements;
using CoreGraphics;
using Foundation;

namespace ScanCanvas.Figure
{
    [Register("SCLFigureView")]
    public class SCLFigureView : SCLFlippedView
    {
        SCUIElement mElement = null;

        public SCLFigureView(IFigure fig)
        {
            mElement = fig as SCUIElement;
            mElement.FigureView = this;
            PostsFrameChangedNotifications = false;
        }

        ~SCLFigureView()
        {
            mElement = null;
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            if (mElement.Visible)
            {
                mElement?.Draw();
            }
        }
    }
}
