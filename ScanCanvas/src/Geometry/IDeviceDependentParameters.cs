namespace ScanCanvas.Geometry
{
    /// <summary>
    /// 表示デバイスに依存するパラメータを表します。
    /// </summary>
    public interface IDeviceDependentParameters
    {
        /// <summary>
        /// 画面の拡大率を取得します。
        /// </summary>
        double ScreenScale { get; }

        /// <summary>
        /// 画面の解像度を取得します。
        /// </summary>
        double DPI { get; }
    }
}
