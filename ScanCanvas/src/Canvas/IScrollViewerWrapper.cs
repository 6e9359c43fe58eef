using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// キャンバスを収めるスクロールビューを包むインターフェースです。
    /// </summary>
    public interface IScrollViewerWrapper : IViewWrapper
    {
        /// <summary>
        /// オーナーのキャンバスマネージャーを取得または設定します。
        /// </summary>
        ICanvasManager Owner { get; set; }

        /// <summary>
        /// スクロールが有効かを取得または設定します。
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// スクロール変更イベントです。
        /// </summary>
        event ScrollChangedEventHandler ScrollChanged;

        /// <summary>
        /// マウスホイールのプレビューイベントです。
        /// </summary>
        event MouseWheelEventHandler PreviewMouseWheel;

        /// <summary>
        /// ビューのスクロール座標を取得します。
        /// </summary>
        DoublePoint Position { get; }

        /// <summary>
        /// ビューの物理的な幅を取得します。
        /// </summary>
        double PhysicalWidth { get; }

        /// <summary>
        /// ビューの物理的な高さを取得します。
        /// </summary>
        double PhysicalHeight { get; }

        /// <summary>
        /// ビューの仮想的な幅を取得します。
        /// </summary>
        double VirtualWidth { get; }

        /// <summary>
        /// ビューの仮想的な高さを取得します。
        /// </summary>
        double VirtualHeight { get; }

        /// <summary>
        /// ビューの作業領域の物理的な幅を取得します。
        /// </summary>
        double PhysicalWorkAreaWidth { get; }

        /// <summary>
        /// ビューの作業領域の物理的な高さを取得します。
        /// </summary>
        double PhysicalWorkAreaHeight { get; }

        /// <summary>
        /// ルーラーがスクロール領域内にあるかを取得します。
        /// </summary>
        bool IsRulerInScrollArea { get; }

        /// <summary>
        /// 水平方向にスクロールします。
        /// </summary>
        void ScrollX(double x);

        /// <summary>
        /// 垂直方向にスクロールします。
        /// </summary>
        void ScrollY(double y);

        /// <summary>
        /// 指定の位置にスクロールします。
        /// </summary>
        void ScrollXY(double x, double y);

        /// <summary>
        /// 現在の位置から指定量スクロールします。
        /// </summary>
        void ScrollDelta(double dx, double dy);

        /// <summary>
        /// 中心から指定量ずらした位置にスクロールします。
        /// </summary>
        void ScrollToCenter(double dx, double dy);

        /// <summary>
        /// ツールの変更を通知します。
        /// </summary>
        void ToolModeChanged();
    }
}
