using ScanCanvas.Canvas;
using ScanCanvas.Selection;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// フリーフォームの周辺のプラットフォーム要素を生成するファクトリーです。
    /// </summary>
    public interface IFreeFormFactory
    {
        /// <summary>
        /// 背景画像を生成します。
        /// </summary>
        IBackgroundImage CreateBackgroundImage(byte[] imageData);

        /// <summary>
        /// 要素編集の枠を生成します。
        /// </summary>
        IUIFreeFormElementFrame CreateElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvasContainer);

        /// <summary>
        /// 選択枠を生成します。
        /// </summary>
        IUISelectionFrame CreateSelectionFrame(IScanCanvasObject scobject, ISelectionCanvasContainer canvasContainer);
    }
}
