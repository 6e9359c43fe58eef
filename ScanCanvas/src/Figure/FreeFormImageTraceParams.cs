/*
 * An option bag that pairs fill color, stroke color and stroke thickness with Use flags. The flags
 * start false and StrokeThickness starts at 1.
 */
namespace ScanCanvas.Figure {
	public class FreeFormImageTraceParams {
		public long FillColor { get; set; }
		
		public bool UseFillColor { get; set; }
		
		public long StrokeColor { get; set; }

		public bool UseStrokeColor { get; set; }

		public int StrokeThickness { get; set; } = 1;

		public bool UseStrokeThickness { get; set; }

		public FreeFormImageTraceParams() {
		}
	}
}
