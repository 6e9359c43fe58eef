namespace ScanCanvas.Messages
{
    /// <summary>
    /// プラットフォームのイベント処理を表します。
    /// </summary>
    public interface IEvents
    {
        /// <summary>
        /// 溜まっているプラットフォームのイベントを処理します。
        /// </summary>
        void DoEvents();
    }
}
