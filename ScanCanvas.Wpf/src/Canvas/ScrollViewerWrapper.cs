/*
 * Wraps a WPF ScrollViewer for the canvas. It forwards its scroll and preview-wheel events as SC
 * events and reports its offsets along with physical, virtual and work-area sizes. Scroll commands
 * go to the viewer's offset methods. Owner is assigned after construction and is only read,
 * null-safely, when building wheel args. The work-area sizes subtract a scrollbar only when the
 * other axis can scroll, and Ruler uses them to size itself.
 */
using System.Windows.Controls;
using System.Windows;
using ScanCanvas;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// スクロールビューワのwrapper
    /// </summary>
    public class ScrollViewerWrapper : IScrollViewerWrapper
    {
        public ICanvasManager Owner { get; set; }
        public ScrollViewer ScrollViewer { get; private set; }

        /// <summary>
        /// 実ビュー取得
        /// </summary>
        public T GetContainer<T>() where T : class { return ScrollViewer as T; }

        #region ScrollViewer
        /// <summary>
        /// 有効/無効
        /// </summary>
        public bool Enabled
        {
            // The getter checks only the horizontal bar, while the setter switches both bars
            // between Auto and Disabled.
            get { return ScrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled; }
            set
            {
                if (value)
                {
                    ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }
        }

        /// <summary>
        /// スクロールビュー変更イベント
        /// </summary>
        public event Structures.ScrollChangedEventHandler ScrollChanged;
        /// <summary>
        /// マウスホイールイベント
        /// </summary>
        public event Structures.MouseWheelEventHandler PreviewMouseWheel;

        public ScrollViewerWrapper(ScrollViewer viewer)
        {
            // The handlers are subscribed once here and never removed.
            ScrollViewer = viewer;

            // キャンバススクロールイベント
            ScrollViewer.ScrollChanged += new System.Windows.Controls.ScrollChangedEventHandler(ScrollViewerScrollChanged);
            ScrollViewer.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(ScrollViewerPreviewMouseWheel);
        }

        /// <summary>
        /// マウスホイール
        /// </summary>
        private void ScrollViewerPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var args = new SCMouseWheelEventArgs(e.Delta);
            // Owner?.Owner passes null when Owner has not yet been assigned.
            InputDevices.MouseDevice.SetMouseArgsProperties(Owner?.Owner, args, ScrollViewer, e);
            PreviewMouseWheel?.Invoke(this, args);
            // Handled is copied back, so a subscriber can mark the preview event handled and stop
            // the viewer's own wheel scrolling.
            e.Handled = args.Handled;
        }

        /// <summary>
        /// スクロール
        /// </summary>
        private void ScrollViewerScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Only the offsets are forwarded, so a change in extent or viewport arrives with
            // unchanged offsets.
            ScrollChanged?.Invoke(this, new Structures.ScrollChangedEventArgs(e.HorizontalOffset, e.VerticalOffset));
        }

        /// <summary>
        /// ビューのスクロール座標
        /// </summary>
        public DoublePoint Position
        {
            get { return new DoublePoint(ScrollViewer.HorizontalOffset, ScrollViewer.VerticalOffset); }
        }

        /// <summary>
        /// ビューの物理的な幅（スクロールバーを除く）
        /// </summary>
        public double PhysicalWidth
        { get { return ScrollViewer.ActualWidth; } }

        /// <summary>
        /// ビューの物理的な高さ（スクロールバーを除く）
        /// </summary>
		public double PhysicalHeight
        { get { return ScrollViewer.ActualHeight; } }

        /// <summary>
        /// ビューの仮想的な幅（スクロールバーを除く）
        /// </summary>
        public double VirtualWidth
        { get { return PhysicalWidth + ScrollViewer.ScrollableWidth; } }

        /// <summary>
        /// ビューの仮想的な高さ（スクロールバーを除く）
        /// </summary>
        public double VirtualHeight
        { get { return PhysicalHeight + ScrollViewer.ScrollableHeight; } }

        /// <summary>
        /// ビューの作業領域の物理的な幅（スクロールバーを除く）
        /// </summary>
        public double PhysicalWorkAreaWidth
        {
            get
            {
                double width = PhysicalWidth;
                // A vertical scrollbar can appear only when vertical scrolling is possible, so the
                // check uses ScrollableHeight to decide whether to remove its system width.
                if (ScrollViewer.ScrollableHeight > 0)
                {
                    width -= SystemParameters.VerticalScrollBarWidth;
                }
                return width;
            }
        }

        /// <summary>
        /// ビューの作業領域の物理的な高さ（スクロールバーを除く）
        /// </summary>
        public double PhysicalWorkAreaHeight
        {
            get
            {
                double height = PhysicalHeight;
                // Mirrors the width case: the horizontal bar's height is removed only when
                // horizontal scrolling is possible.
                if (ScrollViewer.ScrollableWidth > 0)
                {
                    height -= SystemParameters.HorizontalScrollBarHeight;
                }
                return height;
            }
        }

        public bool IsRulerInScrollArea { get { return true; } }

        /// <summary>
        /// スクロールX
        /// </summary>
        /// <param name="x">水平方向の座標</param>
        public void ScrollX(double x)
        {
            ScrollViewer.ScrollToHorizontalOffset(x);
        }
        /// <summary>
        /// スクロールXY
        /// </summary>
        /// <param name="x">水平方向の座標</param>
        /// <param name="y">垂直方向の座標</param>
        public void ScrollXY(double x, double y)
        {
            // Horizontal is applied before vertical.
            ScrollX(x);
            ScrollY(y);
        }
        /// <summary>
        /// スクロールY
        /// </summary>
        /// <param name="y">垂直方向の座標</param>
        public void ScrollY(double y)
        {
            ScrollViewer.ScrollToVerticalOffset(y);
        }
        /// <summary>
        /// スクロール
        /// </summary>
        /// <param name="dx">水平方向の移動量</param>
        /// <param name="dy">垂直方向の移動量</param>
        public void ScrollDelta(double dx, double dy)
        {
            // Moves relative to the current offsets.
            ScrollX(ScrollViewer.HorizontalOffset + dx);
            ScrollY(ScrollViewer.VerticalOffset + dy);
        }
        /// <summary>
        /// スクロールを中心にスクロールする
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void ScrollToCenter(double dx, double dy)
        {
            // Half of each scrollable range is the centre. With 400 by 200 scrollable, the target
            // is (200 + dx, 100 + dy).
            ScrollXY(ScrollViewer.ScrollableWidth / 2 + dx, ScrollViewer.ScrollableHeight / 2 + dy);
        }

        public void ToolModeChanged()
        {
            //何もしない
        }
        #endregion
    }
}
