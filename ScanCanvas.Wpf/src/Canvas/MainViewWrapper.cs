using System.Windows.Controls;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 図形を描くメインのキャンバスです。On WPF the main canvas needs nothing beyond a figure
    /// container; its origin is the canvas origin the figures are drawn from.
    /// </summary>
    public class MainViewWrapper : CanvasContainer
    {
        public MainViewWrapper(Panel canvas) : base(canvas)
        {
        }
    }
}
