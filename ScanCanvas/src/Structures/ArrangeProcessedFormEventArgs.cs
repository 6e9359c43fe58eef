namespace ScanCanvas.Structures
{
    /// <summary>
    /// 整列処理が終了した図形のイベント情報を提供します。
    /// </summary>
    public class ArrangeProcessedFormEventArgs : System.EventArgs
    {
        /// <summary>
        /// 処理が終了した図形の数を取得します。
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// ArrangeProcessedFormEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="count">処理が終了した図形の数</param>
        public ArrangeProcessedFormEventArgs(int count)
        {
            // Count is stored unchecked; zero or negative values reach handlers as they are.
            Count = count;
        }
    }
}
