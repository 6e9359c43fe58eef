namespace ScanCanvas.Structures
{
    /// <summary>
    /// 履歴変更イベント情報を提供します。
    /// </summary>
    public class HistoryChangedEventArgs : System.EventArgs
    {
    }
}
