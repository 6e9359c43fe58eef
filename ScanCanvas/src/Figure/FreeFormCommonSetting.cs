/*
 * Holds one process-wide Pen whose stroke, fill, thickness, pierce size and style start at the
 * constants below. The private constructor and the static field make Instance the only object, and
 * Initialize restores the defaults on that shared pen for everyone who uses it.
 */
namespace ScanCanvas.Figure {
	public class FreeFormCommonSetting {
		public const int DefaultPenWidth = 100;
		public const int DefaultPierceSize = 100;
		public const long DefaultPenColor = 0xFF000000;
		public const long DefaultBrushColor = 0xFFFFFFFF;
		public const PenStyle DefaultPenStyle = PenStyle.Solid;
		public Pen Pen { get; }

		public static FreeFormCommonSetting Instance { get { return instance; } }
		static FreeFormCommonSetting instance = new FreeFormCommonSetting();

		FreeFormCommonSetting() {
			Pen = new Pen();

			Initialize();
		}

		public void Initialize() {
			Pen.StrokeColor = DefaultPenColor;
			Pen.StrokeThickness = DefaultPenWidth;
			Pen.PierceSize = DefaultPierceSize;
			Pen.FillColor = DefaultBrushColor;
			Pen.PenStyle = DefaultPenStyle;
		}
	}
}
