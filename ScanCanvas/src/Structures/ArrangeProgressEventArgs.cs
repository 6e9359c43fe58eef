namespace ScanCanvas.Structures
{
    /// <summary>
    /// 整列処理の進行イベント情報を提供します。
    /// </summary>
    public class ArrangeProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// 引数全体の数を取得します。
        /// </summary>
        public int Total { get; private set; }

        /// <summary>
        /// 処理済みの数を取得します。
        /// </summary>
        public int Processed { get; private set; }

        /// <summary>
        /// ArrangeProgressEventArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="total">引数全体の数</param>
        /// <param name="processed">処理済みの数</param>
        public ArrangeProgressEventArgs(int total, int processed)
        {
            // No check ties the two counts together; Processed is not forced to stay between zero
            // and Total.
            Total = total;
            // With Total 10 and Processed 4, a handler can show 40 percent, but it must guard
            // against Total being zero before dividing.
            Processed = processed;
        }
    }
}
