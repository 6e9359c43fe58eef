namespace ScanCanvas.Structures
{
    /// <summary>
    /// グループ編集開始イベント情報を提供します。
    /// </summary>
    public class GroupStartEditEventArgs : System.EventArgs
    {
        /// <summary>
        /// グループを取得または設定します。
        /// </summary>
        public IGroup Group { get; set; }
    }
}
