
/*
 * Holds a horizontal and vertical resolution pair, narrowing double inputs to float when
 * constructed.
 */
namespace RenveLor.Core.Services
{
	public class Dpi {
		public float VerticalDpi { get; set; }
		public float HorizontalDpi { get; set; }

		/// <summary>
		/// Takes horizontal first, the reverse of the property order above.
		/// </summary>
		public Dpi (double horizontalDpi, double verticalDpi) {
			VerticalDpi = (float) verticalDpi;
			HorizontalDpi = (float) horizontalDpi;
		}
	}
}
