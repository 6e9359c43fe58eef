using ScanCanvas.Canvas;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// プラットフォームの座標変換とマウスキャプチャーを行うインターフェースです。
    /// </summary>
    public interface INativeOperator
    {
        /// <summary>
        /// キャンバス座標を画面座標に変換します。
        /// </summary>
        DoublePoint CanvasToScreen(IManager manager, double x, double y);

        /// <summary>
        /// 画面座標をキャンバス座標に変換します。
        /// </summary>
        DoublePoint ScreenToCanvas(IManager manager, double x, double y);

        /// <summary>
        /// マウスをキャプチャーします。
        /// </summary>
        void CaptureMouse(ICanvasContainer canvas);

        /// <summary>
        /// マウスのキャプチャーを解除します。
        /// </summary>
        void ReleaseMouseCapture(ICanvasContainer canvas);

        /// <summary>
        /// パス上の点の位置を示すマークを作成します。
        /// </summary>
        IPathFigureMark CreatePathFigureMark(IManager manager);
    }
}
