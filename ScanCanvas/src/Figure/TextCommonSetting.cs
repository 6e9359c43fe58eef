/*
 * A process-wide text pen with a default stroke color, thickness and fill. The private constructor
 * makes Instance the only object. Initialize resets the shared pen and leaves pierce size and pen
 * style untouched.
 */
namespace ScanCanvas.Figure {

    public class TextCommonSetting {
        public const int DefaultPenWidth = 100;
        public const long DefaultPenColor = 0xFF000000;
        public const long DefaultBrushColor = 0xFFFFFFFF;
        public Pen Pen { get; }

        public static TextCommonSetting Instance { get { return instance; } }
        static TextCommonSetting instance = new TextCommonSetting();

        TextCommonSetting() {
            Pen = new Pen();

            Initialize();
        }

        public void Initialize() {
            Pen.StrokeColor = DefaultPenColor;
            Pen.StrokeThickness = DefaultPenWidth;
            Pen.FillColor = DefaultBrushColor;
        }
    }
}
