using System.Windows;
using System.Windows.Media;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// 表示デバイスの解像度です。Read from the main window's presentation source; without a
    /// shown window the screen counts as 96 dpi.
    /// </summary>
    public class DeviceDependentParameter : IDeviceDependentParameters
    {
        /// <summary>
        /// 表示倍率。For example 1.5 at 144 dpi.
        /// </summary>
        public double ScreenScale
        {
            get
            {
                var window = Application.Current?.MainWindow;
                var source = window == null ? null : PresentationSource.FromVisual(window);
                return source?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            }
        }

        /// <summary>
        /// 解像度(dpi)
        /// </summary>
        public double DPI => ScreenScale * 96;
    }
}
