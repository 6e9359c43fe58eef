/*
 * Exposes the CoreGraphics CGDisplayScreenSize function through P/Invoke; it returns a display's
 * physical size in millimetres.
 */
using System.Runtime.InteropServices;
using CoreGraphics;

namespace ScanCanvas.Geometry
{
	static class CGDisplay
	{
		public const string DllName = "/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics";

		[DllImport(DllName)]
		private extern static CGSize CGDisplayScreenSize(uint display);

		public static CGSize ScreenSize(uint display)
		{
			return CGDisplayScreenSize(display);
		}
	}
}
