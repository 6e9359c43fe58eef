namespace ScanCanvas
{
    /// <summary>
    /// Managerに属する各マネージャーの基底クラスです。Manager sets Owner and then calls Init.
    /// </summary>
    public abstract class ManagerBase : IManagerBase
    {
        /// <summary>
        /// 所属するManagerを取得または設定します。
        /// </summary>
        public IManager Owner { get; set; }

        /// <summary>
        /// The owner's order; before the owner is set (in constructors) the default order.
        /// </summary>
        public CollectionOrder ItemOrder => Owner?.Order ?? CollectionOrder.TopIsLast;

        /// <summary>
        /// Ownerが設定された後に呼ばれる初期化処理です。
        /// </summary>
        public virtual void Init()
        {
        }
    }
}
