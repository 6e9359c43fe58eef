namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// マウスホイールによるズームを行うかと、その倍率です。
    /// </summary>
    public class MouseWheelZoomActionParam
    {
        /// <param name="canZoom">ズームを行うか</param>
        /// <param name="scalePercent">ズーム後の倍率(%)</param>
        public MouseWheelZoomActionParam(bool canZoom, double scalePercent)
        {
            CanZoom = canZoom;
            ScalePercent = scalePercent;
        }

        /// <summary>
        /// ズームを行うかを取得します。
        /// </summary>
        public bool CanZoom { get; }

        /// <summary>
        /// ズーム後の倍率(%)を取得します。ズームしない場合は今の倍率です。
        /// </summary>
        public double ScalePercent { get; }
    }
}
