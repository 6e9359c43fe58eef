using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Text;

namespace ScanCanvas
{
    /// <summary>
    /// エンジン全体で共有する設定とプラットフォームのサービスです。The platform sets the
    /// services (InputDevices, NativeOperator, DDParameters) at start-up.
    /// </summary>
    public static partial class Global
    {
        /// <summary>
        /// 入力デバイスを取得または設定します。
        /// </summary>
        public static IInputDevices InputDevices { get; set; }

        /// <summary>
        /// プラットフォームの座標変換を取得または設定します。
        /// </summary>
        public static INativeOperator NativeOperator { get; set; }

        /// <summary>
        /// 表示デバイスに依存するパラメータを取得または設定します。
        /// </summary>
        public static IDeviceDependentParameters DDParameters { get; set; }

        /// <summary>
        /// マウスに登録されたカーソルを取得します。
        /// </summary>
        public static IUserCursor UserCursor => InputDevices?.Mouse?.UserCursor;

        /// <summary>
        /// SVGインポートの設定を取得または設定します。
        /// </summary>
        public static ISvgImportConfig SvgImportConfig { get; set; } = new SvgImportConfig();

        /// <summary>
        /// SVGのフォント名を置き換える変換を取得または設定します。
        /// </summary>
        public static FontCompatibilityConverter SvgFontCompatibilityConverter { get; set; } = new FontCompatibilityConverter();

        /// <summary>
        /// Windowsでテキストボックスに使うフォント名を取得または設定します。空の場合はシステムの既定です。
        /// </summary>
        public static string WindowsDefaultTextBoxFont { get; set; } = "";

        /// <summary>
        /// Macで使う既定のフォント名を取得または設定します。
        /// </summary>
        public static string MacDefaultFontName { get; set; }
    }
}
