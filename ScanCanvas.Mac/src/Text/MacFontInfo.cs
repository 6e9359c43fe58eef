using System;
using AppKit;
using CoreGraphics;
using CoreText;
using Foundation;

namespace ScanCanvas.Text
{
    /// <summary>
    /// Macのフォント
    /// </summary>
    public class MacFontInfo
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// ウェイト
        /// </summary>
        public int Weight { get; }

        /// <summary>
        /// トレイト
        /// </summary>
        public NSFontTraitMask Traits { get; }

        /// <summary>
        /// サイズ
        /// </summary>
        public nfloat Size { get; }

        /// <summary>
        /// フェイス名
        /// </summary>
        public string FaceName { get; }

        /// <summary>
        /// Win互換のフォントへ変換する
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static MacFontInfo FromNSFont(NSFont font)
        {
            // The family name is kept so the font can later be rebuilt by family, weight and
            // traits.
            string name = font.FamilyName;
            int weight = (int)AppKit.NSFontManager.SharedFontManager.WeightOfFont(font);
            var traits = AppKit.NSFontManager.SharedFontManager.TraitsOfFont(font);
            var size = font.PointSize;

            // Each member entry is read as face name at index 0, weight at index 2 and traits at
            // index 3.
            NSArray[] nsfont = AppKit.NSFontManager.SharedFontManager.AvailableMembersOfFontFamily(name);

            // The face name stays empty when no family member matches both weight and traits
            // exactly.
            string faceName = "";
            if (!(nsfont == null || nsfont.Length == 0))
            {
                foreach (var element in nsfont)
                {
                    var wght = element.GetItem<NSNumber>(2).Int32Value;
                    var trts = element.GetItem<NSNumber>(3).Int32Value;

                    // Only the first member with matching weight and traits is used.
                    if (wght == weight && trts == (int)traits)
                    {
                        faceName = (string)element.GetItem<NSString>(0);
                        break;
                    }
                }
            }

            return new MacFontInfo(name, weight, traits, size, faceName);
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name"></param>
        /// <param name="weight"></param>
        /// <param name="traits"></param>
        /// <param name="fontSize"></param>
        /// <param name="faceName"></param>
        public MacFontInfo(string name, int weight, AppKit.NSFontTraitMask traits, nfloat fontSize, string faceName)
        {
            this.Name = name;
            Weight = weight;
            Traits = traits;
            Size = fontSize;
            FaceName = faceName;
        }

        /// <summary>
        /// <see cref="MacFontInfo"/> を <see cref="NSFont"/> に変換する
        /// </summary>
        /// <returns></returns>
        public NSFont ToNSFont()
        {
            NSFont font = null;
            // The face name is tried first; the family, traits and weight route is a fallback.
            if (!string.IsNullOrEmpty(this.FaceName))
            {
                // FromFontName is given the face name, so the font may be null if no font
                // has that exact name.
                font = AppKit.NSFont.FromFontName(this.FaceName, this.Size);
            }

            // Both routes may return null; callers must handle a missing font.
            return font ?? AppKit.NSFontManager.SharedFontManager.FontWithFamily(this.Name, this.Traits, this.Weight, this.Size);
        }

        /// <summary>
        /// <see cref="TextPath"/> を <see cref="NSFont"/> へ変換する
        /// </summary>
        /// <param name="textPath"></param>
        /// <returns></returns>
        public static NSFont ToNSFont(TextPath textPath)
        {
            var font = new MacFontInfo(
                textPath.FontName,
                textPath.FontWeight.MacFontWeight,
                (NSFontTraitMask)textPath.FontStyle.MacFontStyle,
                (nfloat)textPath.FontSize,
                textPath.FontFaceName);
            return font.ToNSFont();
        }

        /// <summary>
        /// フォントが太字かどうか
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static bool IsFontBold(NSFont font)
        {
            return (AppKit.NSFontManager.SharedFontManager.TraitsOfFont(font) & NSFontTraitMask.Bold) != 0;
        }

        /// <summary>
        /// WindowsのWinFontWeightを考慮してフォントが太字かどうか
        /// </summary>
        /// <param name="winFontWeight"></param>
        /// <returns></returns>
        public static bool IsFontBold(WinFontWeight winFontWeight)
        {
            // Only weights strictly above Medium count as bold.
            return winFontWeight.ToOpenTypeWeight() > WinFontWeights.Medium.ToOpenTypeWeight();
        }

        /// <summary>
        /// フォントが斜体かどうか
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static bool IsFontItalic(NSFont font)
        {
            return (AppKit.NSFontManager.SharedFontManager.TraitsOfFont(font) & NSFontTraitMask.Italic) != 0;
        }

        /// <summary>
        /// WindowsのWinFontStylesを考慮してフォントが斜体かどうか
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static bool IsFontItalic(WinFontStyles font)
        {
            // A converted style value of 1 means italic.
            return FontStyle.WinToMac(font) == 1;
        }
    }
}
