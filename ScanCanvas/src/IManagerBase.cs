namespace ScanCanvas
{
    /// <summary>
    /// Managerに属する各マネージャーの共通インターフェースです。
    /// </summary>
    public interface IManagerBase
    {
        /// <summary>
        /// 所属するManagerを取得します。
        /// </summary>
        IManager Owner { get; }

        /// <summary>
        /// 管理するコレクションの並び順を取得します。
        /// </summary>
        CollectionOrder ItemOrder { get; }
    }
}
