using ScanCanvas.Figure;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Whether one template, found by its UUID, is free, unpurchased or purchased.
    /// </summary>
    public struct TemplatePurchaseStatus
    {
        /// <summary>
        /// テンプレートの UUID
        /// </summary>
        public string TemplateUUID;

        /// <summary>
        /// 購入状態
        /// </summary>
        public AvailabilityStatus AvailabilityStatus;
    }
}
