namespace ScanCanvas.Structures
{
    /// <summary>
    /// マウスホイールイベント情報を提供します。
    /// </summary>
    public class SCMouseWheelEventArgs : SCMouseEventArgs
    {
        /// <summary>
        /// マウスホイールの回転数を取得します。
        /// </summary>
        public int Delta { get; set; }

        /// <summary>
        /// SCMouseWheelEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="delta">マウスホイールの回転数</param>
        public SCMouseWheelEventArgs(int delta)
        {
            // Delta keeps its sign, so handlers can tell the turning direction from it; it has a
            // public setter and may be changed after construction.
            Delta = delta;
        }
    }
}
