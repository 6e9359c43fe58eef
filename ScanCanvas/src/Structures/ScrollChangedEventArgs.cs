namespace ScanCanvas.Structures
{
    /// <summary>
    /// スクロール変更イベント情報を提供します。
    /// </summary>
    public class ScrollChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// X座標を取得します。
        /// </summary>
        public double X { get; private set; }

        /// <summary>
        /// Y座標を取得します。
        /// </summary>
        public double Y { get; private set; }

        /// <summary>
        /// ScrollChangedEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public ScrollChangedEventArgs(double x, double y)
        {
            // The values stay doubles, so fractional scroll offsets reach handlers without
            // rounding.
            X = x;
            // No range check is made; negative offsets pass through unchanged.
            Y = y;
        }
    }
}
