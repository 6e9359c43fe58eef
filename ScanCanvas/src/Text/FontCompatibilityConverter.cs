/*
 * Maps font names through a lookup table, returning the mapped name when one exists and the input
 * unchanged otherwise; a supplied table is copied.
 */
using System.Collections.Generic;

namespace ScanCanvas.Text
{
	public class FontCompatibilityConverter
	{
		protected Dictionary<string, string> Fonts { get; }
		public FontCompatibilityConverter()
		{
			Fonts = new Dictionary<string, string>();
		}

		public FontCompatibilityConverter(Dictionary<string, string> fonts)
		{
			Fonts = new Dictionary<string, string>(fonts);
		}

		public string Convert(string fontName)
		{
			if (Fonts.ContainsKey(fontName))
			{
				return Fonts[fontName];
			}

			return fontName;
		}
	}
}
