/*
 * Creates the WPF background image, element edit frame and selection frame the engine asks for,
 * each by a plain constructor call that passes the arguments straight through.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Selection;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// WPFの背景画像、要素編集枠、選択枠を作ります。Each frame is tied to the given canvas.
    /// </summary>
    public class FreeFormFactory : IFreeFormFactory
    {
        public IBackgroundImage CreateBackgroundImage(byte[] imageData)
        {
            // The image's pixel size is read only later, on the first size request.
            return new BackgroundImage(imageData);
        }

        public IUIFreeFormElementFrame CreateElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvasContainer)
        {
            return new UIFreeFormElementFrame(freeForm, canvasContainer);
        }

        public IUISelectionFrame CreateSelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer)
        {
            return new UISelectionFrame(scobject, canvasContainer);
        }
    }
}
