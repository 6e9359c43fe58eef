using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ScanCanvas.Vm
{
    /// <summary>
    /// 選択枠の部品が描くパスの表示状態です。PathBinding copies each change to the WPF Path and
    /// raises the Path's mouse events here, so the selection classes never touch the Path itself.
    /// </summary>
    public class PathVm : INotifyPropertyChanged
    {
        bool mIsVisible = true;
        System.Windows.Media.Geometry mData;
        long mStroke;
        long mFill;
        double mStrokeThickness = 1;
        bool mTransparency;
        bool mSnapsToDevicePixels;
        bool mIsHitTestVisible = true;
        int mZIndex;

        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 表示するか。A hidden path keeps its place in the layout.
        /// </summary>
        public bool IsVisible { get => mIsVisible; set => Set(ref mIsVisible, value); }

        /// <summary>
        /// 形状
        /// </summary>
        public System.Windows.Media.Geometry Data { get => mData; set => Set(ref mData, value); }

        /// <summary>
        /// 線の色(ARGB)
        /// </summary>
        public long Stroke { get => mStroke; set => Set(ref mStroke, value); }

        /// <summary>
        /// 塗りの色(ARGB)。Unused while Transparency is set.
        /// </summary>
        public long Fill { get => mFill; set => Set(ref mFill, value); }

        /// <summary>
        /// 線の太さ
        /// </summary>
        public double StrokeThickness { get => mStrokeThickness; set => Set(ref mStrokeThickness, value); }

        /// <summary>
        /// 当たり判定を線の外へ広げる幅。WPF hit-tests the drawn stroke, so the width is kept for the
        /// callers but does not change what a click hits.
        /// </summary>
        public double StrokeThicknessExpand { get; set; }

        /// <summary>
        /// 塗らないか。An unfilled path lets clicks inside it through to what lies beneath.
        /// </summary>
        public bool Transparency { get => mTransparency; set => Set(ref mTransparency, value); }

        /// <summary>
        /// デバイスピクセルに合わせるか
        /// </summary>
        public bool SnapsToDevicePixels { get => mSnapsToDevicePixels; set => Set(ref mSnapsToDevicePixels, value); }

        /// <summary>
        /// マウスの当たり判定を行うか
        /// </summary>
        public bool IsHitTestVisible { get => mIsHitTestVisible; set => Set(ref mIsHitTestVisible, value); }

        /// <summary>
        /// 重なり順
        /// </summary>
        public int ZIndex { get => mZIndex; set => Set(ref mZIndex, value); }

        /// <summary>
        /// マウス左ボタン下げ
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonDown;
        /// <summary>
        /// マウス左ボタン上げ
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonUp;
        /// <summary>
        /// マウス右ボタン下げ
        /// </summary>
        public event MouseButtonEventHandler MouseRightButtonDown;
        /// <summary>
        /// マウス右ボタン上げ
        /// </summary>
        public event MouseButtonEventHandler MouseRightButtonUp;
        /// <summary>
        /// マウス侵入
        /// </summary>
        public event MouseEventHandler MouseEnter;
        /// <summary>
        /// マウス移動
        /// </summary>
        public event MouseEventHandler MouseMove;
        /// <summary>
        /// マウス退出
        /// </summary>
        public event MouseEventHandler MouseLeave;

        /// <summary>
        /// 形状を(x, y)から幅w、高さhの矩形にします。
        /// </summary>
        public void SetRectangleData(double x, double y, double w, double h)
        {
            Data = new RectangleGeometry(new Rect(x, y, w, h));
        }

        /// <summary>
        /// 形状を(x, y)から幅w、高さhの矩形に内接する楕円にします。
        /// </summary>
        public void SetEllipseData(double x, double y, double w, double h)
        {
            Data = new EllipseGeometry(new Rect(x, y, w, h));
        }

        internal void RaiseMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => MouseLeftButtonDown?.Invoke(sender, e);
        internal void RaiseMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => MouseLeftButtonUp?.Invoke(sender, e);
        internal void RaiseMouseRightButtonDown(object sender, MouseButtonEventArgs e) => MouseRightButtonDown?.Invoke(sender, e);
        internal void RaiseMouseRightButtonUp(object sender, MouseButtonEventArgs e) => MouseRightButtonUp?.Invoke(sender, e);
        internal void RaiseMouseEnter(object sender, MouseEventArgs e) => MouseEnter?.Invoke(sender, e);
        internal void RaiseMouseMove(object sender, MouseEventArgs e) => MouseMove?.Invoke(sender, e);
        internal void RaiseMouseLeave(object sender, MouseEventArgs e) => MouseLeave?.Invoke(sender, e);

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            // Raised even for an equal value: a geometry changed in place is set again to redraw.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
