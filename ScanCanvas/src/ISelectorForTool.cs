namespace ScanCanvas
{
    /// <summary>
    /// ツールの状態に応じたカーソルを表示する先です。
    /// </summary>
    public interface ISelectorForTool
    {
        /// <summary>
        /// 登録されたカーソルを表示します。
        /// </summary>
        void SetCursor(object cursor);
    }
}
