namespace ScanCanvas
{
    /// <summary>
    /// 画像トレースの画面のManagerです。Its selection is the trace frame, which stays selected
    /// when the selection would otherwise be cleared.
    /// </summary>
    public class ImageTraceManager : Manager
    {
        /// <param name="order">データの優先順</param>
        /// <param name="creator">キャンバスの生成インターフェース実装クラス</param>
        /// <param name="diService">Dependency Injection用インターフェース実装クラス</param>
        /// <param name="vec">プレビュー画面のマージン</param>
        /// <param name="historyCount">保持する履歴数</param>
        public ImageTraceManager(CollectionOrder order, ICanvasCreator creator, IDependencyInjectionService diService, UnitVec2 vec, int historyCount = HISTORY_COUNT_DEFAULT)
            : base(order, creator, diService, vec, historyCount)
        {
        }
    }
}
