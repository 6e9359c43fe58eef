/*
 * Captures an NSFont as family name, weight, trait mask, point size and face name so the font can
 * be rebuilt later. It also checks bold and italic for both AppKit fonts and the program's
 * Windows-style weight and style values. FromNSFont finds the face name by matching weight and
 * traits against the family's members, and ToNSFont tries that face name before falling back to a
 * family lookup.
 */
using System;
using AppKit;
using Foundation;
using ScanCanvas.Geometry;

namespace ScanCanvas.Text
{
	public class FontInfo
	{
		public String Name { get; }
		public int Weight { get; }
		public NSFontTraitMask Traits { get; }
		public nfloat Size { get; }
		public String FaceName { get; }

		public static FontInfo FromNSFont(NSFont font)
		{
			var nsFontName = font.FamilyName;
			var nsFontWeight = (int)(NSFontManager.SharedFontManager.WeightOfFont(font));
			var nsFontTraits = NSFontManager.SharedFontManager.TraitsOfFont(font);
			var nsFontSize = font.PointSize;
			var nsFontFaceName = "";
			// Entries 0, 2 and 3 of each member are its face name, weight and trait mask. The
			// first member that matches both weight and traits wins, and with no match the face
			// name stays empty.
			var nsFontMembers = NSFontManager.SharedFontManager.AvailableMembersOfFontFamily(nsFontName);
			if (nsFontMembers != null && nsFontMembers.Length > 0)
			{
				foreach (var member in nsFontMembers)
				{
					var memberWeight = member.GetItem<NSNumber>(2).Int32Value;
					var memberTraits = member.GetItem<NSNumber>(3).Int32Value;
					if (memberWeight == nsFontWeight && memberTraits == (int)nsFontTraits)
					{
						nsFontFaceName = (string)member.GetItem<NSString>(0);
						break;
					}
				}
			}
			return new FontInfo(nsFontName, nsFontWeight, nsFontTraits, nsFontSize, nsFontFaceName);
		}

		public FontInfo(string name, int weight, NSFontTraitMask traits, nfloat fontSize, string faceName)
		{
			Name = name;
			Weight = weight;
			Traits = traits;
			Size = fontSize;
			FaceName = faceName;
		}

		public NSFont ToNSFont()
		{
			NSFont nsFont = null;
			// Tries the saved face first, and falls back to family, traits and weight if there is
			// no face or the face lookup returns null.
			if (!String.IsNullOrEmpty(FaceName))
			{
				nsFont = NSFont.FromFontName(FaceName, Size);
			}
			return nsFont ?? NSFontManager.SharedFontManager.FontWithFamily(Name, Traits, Weight, Size);
		}

		public static NSFont ToNSFont(TextPath textPath)
		{
			// The TextPath size goes through UnitConverter.SCToMM before it is used as the font
			// size.
			return new FontInfo(textPath.FontName, textPath.FontWeight.MacFontWeight, (NSFontTraitMask)textPath.FontStyle.MacFontStyle, (nfloat)UnitConverter.SCToMM(textPath.FontSize), textPath.FontFaceName).ToNSFont();
		}

		public static bool IsFontBold(NSFont font)
		{
			return (NSFontManager.SharedFontManager.TraitsOfFont(font) & NSFontTraitMask.Bold) != 0;
		}

		public static bool IsFontBold(WinFontWeight winFontWeight)
		{
			// A weight counts as bold only when it is heavier than Medium, so Medium itself is not
			// bold.
			return winFontWeight.ToOpenTypeWeight() > WinFontWeights.Medium.ToOpenTypeWeight();
		}

		public static bool IsFontItalic(NSFont font)
		{
			return (NSFontManager.SharedFontManager.TraitsOfFont(font) & NSFontTraitMask.Italic) != 0;
		}

		public static bool IsFontItalic(WinFontStyles font)
		{
			// Returns true only when the converted mask equals Italic exactly; a mask with any
			// other bits set as well gives false.
			return FontStyle.WinToMac(font) == (ulong)NSFontTraitMask.Italic;
		}
	}
}
