namespace ScanCanvas.Structures
{
    /// <summary>
    /// 図形を保持するイベント情報を提供します。
    /// </summary>
    public class SCObjectArgs : System.EventArgs
    {
        /// <summary>
        /// 図形を取得します。
        /// </summary>
        public IScanCanvasObject SCObject { get; private set; }

        /// <summary>
        /// SCObjectArgsクラスのコンストラクタです。
        /// </summary>
        public SCObjectArgs() { }

        /// <summary>
        /// SCObjectArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="obj">図形</param>
        public SCObjectArgs(IScanCanvasObject obj)
        {
            // The parameterless constructor leaves SCObject at its default of null, so handlers
            // must allow for a missing shape.
            SCObject = obj;
        }
    }
}
