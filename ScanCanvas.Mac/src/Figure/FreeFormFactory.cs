/*
 * Creates the macOS implementations of the free-form support objects: the background image,
 * element frames and selection frames. Every call returns a new instance built from the given
 * arguments.
 */
using ImageIO;
using ScanCanvas.Fcmx;
using ScanCanvas.Geometry;
using ScanCanvas.ImageTrace;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using CoreGraphics;
using Foundation;

namespace ScanCanvas.Figure
{
    public class FreeFormFactory : IFreeFormFactory
    {
        public IBackgroundImage CreateBackgroundImage(byte[] imageData)
        {
            return new BackgroundImage(imageData);
        }

        public IUIFreeFormElementFrame CreateElementFrame(IFreeForm freeForm, Canvas.ISelectionCanvasContainer canvasContainer)
        {
            return new UIFreeFormElementFrame(freeForm, canvasContainer);
        }

        public IUISelectionFrame CreateSelectionFrame(IScanCanvasObject scobject, Canvas.ISelectionCanvasContainer canvasContainer)
        {
            return new UISelectionFrame(scobject, canvasContainer);
        }
    }
}
