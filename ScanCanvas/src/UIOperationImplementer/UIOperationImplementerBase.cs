namespace ScanCanvas.UIOperationImplementer
{
    /// <summary>
    /// UI操作を実装するクラスの基底クラスです。
    /// </summary>
    public abstract class UIOperationImplementerBase
    {
        /// <summary>
        /// 操作対象のManagerを取得または設定します。
        /// </summary>
        public IManager Manager { get; set; }
    }
}
