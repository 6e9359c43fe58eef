
namespace ScanCanvas
{
    /// <summary>
    /// マット(機械の座標)を基準にするキャンバスのManagerです。Its canvas puts the top-left of the
    /// cut area, the machine origin, at coordinate 0.
    /// </summary>
    public class MatManager : Manager
    {
        /// <param name="order">データの優先順</param>
        /// <param name="creator">キャンバスの生成インターフェース実装クラス</param>
        /// <param name="diService">Dependency Injection用インターフェース実装クラス</param>
        /// <param name="vec">プレビュー画面のマージン</param>
        /// <param name="historyCount">保持する履歴数</param>
        public MatManager(CollectionOrder order, ICanvasCreator creator, IDependencyInjectionService diService, UnitVec2 vec, int historyCount = HISTORY_COUNT_DEFAULT)
            : base(order, creator, diService, vec, historyCount)
        {
        }
    }
}
