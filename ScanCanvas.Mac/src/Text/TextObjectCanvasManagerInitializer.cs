/*
 * Sets the text manager's defaults: the label font at DefaultTextSize points, a size converted
 * with UnitConverter.MMToSC, style mask 0, Normal weight, zero letter spacing in millimetres and
 * an empty face name.
 */
using System;
using AppKit;
using ScanCanvas.Geometry;

namespace ScanCanvas.Text
{
	public static class TextObjectCanvasManagerInitializer
	{
		private const double DefaultTextSize = (double)25.4;

		public static void Init(IManager manager)
		{
			var mFont = NSFont.LabelFontOfSize((nfloat)DefaultTextSize);
			var textMgr = manager.TextObjectCanvasManager;
			textMgr.FontName = mFont.FontName;
			textMgr.FontSize = UnitConverter.MMToSC(DefaultTextSize);
			textMgr.FontStyle = FontStyle.FromMac(0);
			textMgr.FontWeight = FontWeight.FromMac(MacFontWeights.Normal);
			textMgr.LetterSpacing = 0;
			textMgr.LetterSpacingUnit = UnitConverter.Unit.Millimeter;
			textMgr.MacFontFaceName = "";
		}

	}
}
