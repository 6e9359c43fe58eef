namespace ScanCanvas.Structures
{
    /// <summary>
    /// 図形追加イベント情報を提供します。
    /// </summary>
    public class AddingFreeFormArgs : System.EventArgs
    {
        /// <summary>
        /// 図形を取得します。
        /// </summary>
        public IFreeForm FreeForm { get; }

        /// <summary>
        /// UpdateStateフラグを取得します。
        /// </summary>
        public bool UpdateState { get; }

        /// <summary>
        /// AddingFreeFormArgsクラスのコンストラクタです。
        /// </summary>
        /// <param name="freeForm">図形</param>
        /// <param name="updateState">UpdateStateフラグ</param>
        public AddingFreeFormArgs(IFreeForm freeForm, bool updateState)
        {
            // Both properties are get-only and set once here, so the event data cannot be altered
            // by handlers.
            FreeForm = freeForm;
            // The flag is only passed through; this type gives it no meaning of its own.
            UpdateState = updateState;
        }
    }
}
