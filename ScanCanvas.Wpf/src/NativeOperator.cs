using System.Windows;
using ScanCanvas.Canvas;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;
using ScanCanvas.Tool;
using Point = System.Windows.Point;

namespace ScanCanvas
{
    /// <summary>
    /// ネイティブ操作。Points are converted between the figure canvas and the root grid, and the
    /// mouse is captured through WPF, which keeps sending events while the mouse is outside the
    /// window.
    /// </summary>
    public class NativeOperator : INativeOperator
    {
        /// <summary>
        /// キャンバスから表示座標に変換します。Without both panels the origin is returned.
        /// </summary>
        public DoublePoint CanvasToScreen(IManager manager, double x, double y)
        {
            var view = manager?.CanvasManager?.CanvasView?.GetContainer<UIElement>();
            var root = manager?.CanvasManager?.CanvasRoot?.GetContainer<UIElement>();
            if (view == null || root == null) return new DoublePoint();
            return view.TranslatePoint(new Point(x, y), root).ToDoublePoint();
        }

        /// <summary>
        /// 表示座標からキャンバス座標に変換します。The inverse of CanvasToScreen.
        /// </summary>
        public DoublePoint ScreenToCanvas(IManager manager, double x, double y)
        {
            var view = manager?.CanvasManager?.CanvasView?.GetContainer<UIElement>();
            var root = manager?.CanvasManager?.CanvasRoot?.GetContainer<UIElement>();
            if (view == null || root == null) return new DoublePoint();
            return root.TranslatePoint(new Point(x, y), view).ToDoublePoint();
        }

        /// <summary>
        /// カーソルキャプチャー。Only while the path input tool is active.
        /// </summary>
        public void CaptureMouse(ICanvasContainer canvas)
        {
            if (!(canvas.Owner.Owner.ToolManager.Current is ToolInputPath)) return;
            canvas.GetContainer<UIElement>()?.CaptureMouse();
        }

        /// <summary>
        /// カーソルキャプチャーを解除します。
        /// </summary>
        public void ReleaseMouseCapture(ICanvasContainer canvas)
        {
            var element = canvas.GetContainer<UIElement>();
            if (element != null && element.IsMouseCaptured)
            {
                element.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// パス入力中の点のマークを作ります。
        /// </summary>
        public IPathFigureMark CreatePathFigureMark(IManager manager)
        {
            return new PathFigureMark(manager);
        }
    }
}
