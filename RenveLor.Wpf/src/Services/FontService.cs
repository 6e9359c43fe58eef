/*
 * Builds the font list for a WPF font picker and converts font settings between WPF and the
 * ScanCanvas.Text library. GetFontDisplayInfoList puts a separator row first, then the fonts
 * bundled as application resources, then a second separator and the installed system fonts, with
 * each group sorted by display name. createFontDisplayInfo turns a WPF FontFamily into a
 * FontDisplayInfo holding its usable typefaces. It drops synthesized bold or oblique faces when
 * the family has real ones, and it picks a localized name through getDisplayName and
 * getRelatedness. Weight and style conversion goes through paired lookup methods, and text width
 * and baseline are measured with that library's font families. DefaultFontFamily is created once,
 * cached in a field, and reused for separators and for fonts whose names cannot be drawn in their
 * own glyphs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using RenveLor.Core.Models;

namespace RenveLor.Wpf.Services
{
    public class FontService : IFontService
    {
        /// <summary>
        /// Pack URI base for the application's own assembly; GetFontDisplayInfoList combines it
        /// with resourcePath to enumerate font files embedded under Resources/Font.
        /// </summary>
        private const string uri = @"pack://application:,,,/";
        private const string resourcePath = @"./Resources/Font/";

        /// <summary>
        /// Backing field for DefaultFontFamily; null until that property is first read.
        /// </summary>
        private System.Windows.Media.FontFamily defaultFontFamily;

        /// <summary>
        /// For a list from GetFontDisplayInfoList this is the first bundled font alphabetically, or
        /// the first system font when no bundled font loaded. Returns null for an empty or
        /// separator-only list.
        /// </summary>
        public FontDisplayInfo GetDefaultFont(List<RenveLor.Core.Services.FontDisplayInfo> fontList)
        {
            return fontList.FirstOrDefault(p => p.IsSeparator == false);
        }

        public FontTypefaceInfo GetDefaultFontTypeface(List<FontTypefaceInfo> typefaceList)
        {
            // WPF's Normal and Regular weights are both 400, so this prefers any upright face of
            // weight 400. Otherwise it takes the first face, or null for an empty list. The casts
            // require FontWeight and FontStyle to hold WPF values.
            var defaultWeights = new[] { FontWeights.Normal, FontWeights.Regular };
            return typefaceList.FirstOrDefault(p => defaultWeights.Contains((System.Windows.FontWeight)p.FontWeight) && (System.Windows.FontStyle)p.FontStyle == FontStyles.Normal) ?? typefaceList.FirstOrDefault();
        }

        /// <summary>
        /// Separator rows have an empty source name and use the UI's default family, so the header
        /// text always renders; consumers tell them apart only by IsSeparator.
        /// </summary>
        public FontDisplayInfo GetSeparatorFontDisplayInfo(string text)
        {
            return new FontDisplayInfo()
            {
                DisplayName = text,
                FontFamily = DefaultFontFamily,
                FontFamilySourceName = "",
                IsSeparator = true,
            };
        }

        public List<FontDisplayInfo> GetFontDisplayInfoList()
        {
            var fontDisplayList = new List<FontDisplayInfo>();

            fontDisplayList.Add(GetSeparatorFontDisplayInfo(RenveLor.Resources.Strings.Resources.LABEL_FONT_RECOMMEND));

            var recommendList = new List<FontDisplayInfo>();
            // Bundled fonts pass false, so faces WPF would synthesize (simulated bold or oblique)
            // are not offered for them.
            foreach (System.Windows.Media.FontFamily fontFamily in Fonts.GetFontFamilies(new Uri(uri), resourcePath))
            {
                var fontDisplayInfo = createFontDisplayInfo(fontFamily, false);
                if (fontDisplayInfo != null)
                {
                    recommendList.Add(fontDisplayInfo);
                }
            }
            // Sorting each group separately keeps the separators at the head of their groups.
            fontDisplayList.AddRange(recommendList.OrderBy(f => f.DisplayName).ToList());

            fontDisplayList.Add(GetSeparatorFontDisplayInfo(RenveLor.Resources.Strings.Resources.LABEL_FONT_ALL));

            var normalList = new List<FontDisplayInfo>();
            // System fonts keep simulated faces and must also pass IsFontShowable. Nothing removes
            // duplicates, so a family that is both bundled and installed appears in both groups.
            foreach (System.Windows.Media.FontFamily fontFamily in Fonts.SystemFontFamilies)
            {
                var fontDisplayInfo = createFontDisplayInfo(fontFamily);
                if (fontDisplayInfo != null && IsFontShowable(fontDisplayInfo) == true)
                {
                    normalList.Add(fontDisplayInfo);
                }
            }
            fontDisplayList.AddRange(normalList.OrderBy(f => f.DisplayName).ToList());

            return fontDisplayList;
        }

        public FontDisplayInfo GetFontDisplayInfo(string fontName)
        {
            // Matches by exact, case-sensitive display name, the same localized name that
            // createFontDisplayInfo produces.
            return FontManager.GetSystemFontCollection().Find((FontDisplayInfo font) => font.DisplayName == fontName);
        }

        /// <summary>
        /// Any exception while reading a family returns null, so a broken font is simply left out
        /// of the list rather than stopping the enumeration.
        /// </summary>
        private FontDisplayInfo createFontDisplayInfo(System.Windows.Media.FontFamily fontFamily, bool addSimulateStyle = true)
        {
            try
            {
                // The glyph typeface supplies the symbol flag and the character map used below; a
                // family with no loadable typeface is dropped.
                GlyphTypeface glyphTypeface = getGlyphTypeface(fontFamily);
                if (glyphTypeface == null)
                {
                    return null;
                }

                var fontTypefaceInfoList = new List<FontTypefaceInfo>();
                bool hasItalicNormal = false;
                bool hasBoldNormal = false;
                // Normal and Medium stretches get key 0 and the others their OpenType stretch
                // value. Distinct with TypefaceComparer then keeps the first face per style and
                // weight, so the normal width wins. Example: Bold Condensed (key 3) and Bold
                // Normal (key 0) give only Bold Normal.
                foreach (Typeface typeface in fontFamily.GetTypefaces().OrderBy(t =>
                        (t.Stretch == FontStretches.Normal || t.Stretch == FontStretches.Medium)? 0 : t.Stretch.ToOpenTypeStretch()).Distinct(new TypefaceComparer()))
                {
                    if (addSimulateStyle == false && (typeface.IsBoldSimulated == true || typeface.IsObliqueSimulated == true))
                    {
                        continue;
                    }

                    FontTypefaceInfo fontTypefaceInfo = new FontTypefaceInfo();
                    fontTypefaceInfo.FontWeight = typeface.Weight;
                    fontTypefaceInfo.FontStyle = typeface.Style;
                    fontTypefaceInfo.DisplayName = getDisplayName(typeface.FaceNames);
                    fontTypefaceInfo.isBoldSimulated = typeface.IsBoldSimulated;
                    fontTypefaceInfo.isItalicSimulated = typeface.IsObliqueSimulated;                   
                    fontTypefaceInfoList.Add(fontTypefaceInfo);

                    // Once either flag is true it stays true for the remaining faces.
                    if (hasItalicNormal == false)
                    {
                        hasItalicNormal = (typeface.Style == FontStyles.Italic);
                    }

                    if (hasBoldNormal == false)
                    {
                        // Only a bold face that WPF did not synthesize counts as a real bold.
                        hasBoldNormal = (typeface.Weight == FontWeights.Bold && typeface.IsBoldSimulated == false);
                    }
                }

                // システムフォント装飾（斜体）持ち判定
                if (hasItalicNormal == true || hasBoldNormal == true)
                {
                    // Walking backwards keeps RemoveAt from shifting entries that are still to be
                    // checked.
                    for (int i = fontTypefaceInfoList.Count - 1; i >= 0; i--)
                    {
                        // A real italic removes simulated-oblique and Oblique faces, and a real
                        // bold removes simulated-bold faces. Example: Regular, a real Italic and a
                        // simulated Bold set only hasItalicNormal, so the simulated Bold stays.
                        if ((hasBoldNormal == true && fontTypefaceInfoList[i].isBoldSimulated == true)
                            || (hasItalicNormal == true && fontTypefaceInfoList[i].isItalicSimulated == true)
                            || (hasItalicNormal == true && (System.Windows.FontStyle)fontTypefaceInfoList[i].FontStyle == System.Windows.FontStyles.Oblique))
                        {
                            // 擬似ボールド/擬似イタリック装飾の除去
                            fontTypefaceInfoList.RemoveAt(i);
                        }
                    }
                }

                // Every face may have been filtered out; such a family is not offered at all.
                if (fontTypefaceInfoList.Count == 0)
                {
                    return null;
                }

                FontDisplayInfo fontDisplayInfo = new FontDisplayInfo();
                fontDisplayInfo.DisplayName = getDisplayName(fontFamily.FamilyNames);
                fontDisplayInfo.FontFamilySourceName = fontFamily.Source;
                // Symbol fonts, and fonts lacking a glyph for any character of their own name, are
                // shown in the default family so the list entry stays readable.
                // FontFamilySourceName still holds the real family.
                fontDisplayInfo.FontFamily = (glyphTypeface.Symbol || !hasFontNameGlyphs(glyphTypeface, fontDisplayInfo.DisplayName)) ? DefaultFontFamily : fontFamily;
                fontDisplayInfo.FontTypefaceInfoList = fontTypefaceInfoList;
                fontDisplayInfo.IsSeparator = false;

                return fontDisplayInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Taken from a freshly created TextBlock, so it is whatever family WPF gives text by
        /// default.
        /// </summary>
        public System.Windows.Media.FontFamily DefaultFontFamily => defaultFontFamily ?? (defaultFontFamily = new TextBlock().FontFamily);

        /// <summary>
        /// Returns the glyph typeface of the first typeface that yields one, or null when none
        /// does.
        /// </summary>
        private GlyphTypeface getGlyphTypeface(System.Windows.Media.FontFamily fontFamily)
        {
            foreach (Typeface typeface in fontFamily.GetTypefaces())
            {
                if (typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface) == true)
                {
                    return glyphTypeface;
                }
            }
            return null;
        }

        private bool hasFontNameGlyphs(GlyphTypeface glyph, string displayName)
        {
            // Checks each UTF-16 code unit, so a character outside the BMP is looked up as two
            // surrogate halves. An empty name passes.
            return displayName.All(ch => (glyph.CharacterToGlyphMap.ContainsKey((int)ch)));
        }

        /// <summary>
        /// A font counts as showable when text drawn with it at size 72 produces non-empty outline
        /// geometry. When createFontDisplayInfo substituted the default family, this check draws
        /// with that family.
        /// </summary>
        private bool IsFontShowable(FontDisplayInfo fontDisplayInfo)
        {
            // 表示名を使用して、文字形状ジオメトリデータが空以外かチェック
            if (formatText(fontDisplayInfo.DisplayName, (System.Windows.Media.FontFamily)fontDisplayInfo.FontFamily, GetDefaultFontTypeface(fontDisplayInfo.FontTypefaceInfoList), 72).BuildGeometry(new Point()).IsEmpty() != true)
            {
                return true;
            }

            //基本文字を使用して、文字形状ジオメトリデータが空以外かチェック（フォント表示名が記号等非表示文字の場合に備えて）
            var basicText = new string(getGlyphTypeface((System.Windows.Media.FontFamily)fontDisplayInfo.FontFamily).CharacterToGlyphMap.Keys.Where(c => c < 128).Select(c => (char)c).ToArray());
            if (formatText(basicText, (System.Windows.Media.FontFamily)fontDisplayInfo.FontFamily, GetDefaultFontTypeface(fontDisplayInfo.FontTypefaceInfoList), 72).BuildGeometry(new Point()).IsEmpty() != true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every measurement uses Normal stretch, black brush and 1.0 pixels per DIP, so results
        /// are in device-independent units.
        /// </summary>
        private FormattedText formatText(string text, System.Windows.Media.FontFamily fontFamily, FontTypefaceInfo fontStyle, double fontSize)
        {
            return new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new Typeface(
                    fontFamily,
                    (System.Windows.FontStyle)fontStyle.FontStyle,
                    (System.Windows.FontWeight)fontStyle.FontWeight,
                    System.Windows.FontStretches.Normal),
                fontSize,
                System.Windows.Media.Brushes.Black,
                1.0);
        }

        public double GetTextActualWidth(string text, FontDisplayInfo fontFamily, FontTypefaceInfo fontStyle, double fontSize)
        {
            // Measures with the family that FontFamilyManager returns for the real source name,
            // not with FontDisplayInfo.FontFamily, so a substituted display family never changes
            // the width.
            return formatText(text, ScanCanvas.Text.FontFamilyManager.GetFontFamily(fontFamily.FontFamilySourceName), fontStyle, fontSize).WidthIncludingTrailingWhitespace;
        }

        public double GetTextBaseline(FontDisplayInfo fontFamily, double fontSize)
        {
            // WPF's FontFamily.Baseline is a fraction of the em size; for example 0.9 at size 20
            // gives 18.
            return ScanCanvas.Text.FontFamilyManager.GetFontFamily(fontFamily.FontFamilySourceName).Baseline * fontSize;
        }

        private string getDisplayName(LanguageSpecificStringDictionary nameDictionary)
        {
            // An exact match on the current UI culture's tag is tried first.
            var lang = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            if (nameDictionary.TryGetValue(lang, out string value) == true)
            {
                return value;
            }

            // Ver.2.1からシステムダイアログ言語に該当する言語のLanguageSpecificStringDictionaryキーがなかった場合の対応
            int score = -1;
            string maybe = string.Empty;
            // Scores start at -1, so any non-empty dictionary yields a name even when every score
            // is 0. Ties keep the earliest entry. An empty dictionary returns an empty string.
            foreach (var dict in nameDictionary)
            {
                // The score is 2 for the same language, 1 for the same language group, and 0 for
                // unrelated or unparsable tags.
                int my = getRelatedness(dict.Key, lang);

                if (score < my)
                {
                    score = my;
                    maybe = dict.Value;
                }
            }

            return maybe;
        }

        /// <summary>
        /// Example: user "en-GB" and key "en-US". The user culture becomes "en", which does not
        /// equal "en-US". TrimSuffix gives "en", which is a prefix of "en-US", so the score is 1.
        /// Key "en" would score 2.
        /// </summary>
        private int getRelatedness(XmlLanguage keyLang, XmlLanguage userLang)
        {
            try
            {
                var langCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(keyLang.IetfLanguageTag);
                var userCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(userLang.IetfLanguageTag);
                // A specific culture is reduced to its neutral parent, for example ja-JP to ja, so
                // a neutral key compares equal.
                if (userCulture.IsNeutralCulture == false)
                {
                    userCulture = userCulture.Parent;
                }

                // 言語がマッチする
                if (IsPrefixOf(keyLang.IetfLanguageTag, userLang.IetfLanguageTag) || userCulture.Equals(langCulture))
                {
                    return 2;
                }
                // 言語グループがマッチする
                if (IsPrefixOf(TrimSuffix(userLang.IetfLanguageTag), keyLang.IetfLanguageTag) || userCulture.Equals(langCulture.Parent))
                {
                    return 1;
                }
            }
            catch (ArgumentException)
            {
            }

            return 0;
        }

        private string TrimSuffix(string tag)
        {
            // A tag with no dash, or with one only at position 0, is returned unchanged;
            // "zh-Hant-TW" becomes "zh-Hant".
            var dashPos = tag.LastIndexOf('-');
            return dashPos > 0 ? tag.Substring(0, dashPos) : tag;
        }

        private bool IsPrefixOf(string prefix, string tag)
        {
            // True only when the tag continues with '-' right after the prefix: "en" matches
            // "en-US" but not "eng", and not "en" itself, since equal lengths fail.
            if (prefix.Length < tag.Length && tag[prefix.Length] == '-' 
                && string.CompareOrdinal(prefix, 0, tag, 0, prefix.Length) == 0)
            {
                return true;
            }

            return false;
        }

        public FontTypefaceInfo ConvertTypefaceFromLibraryValue(List<FontTypefaceInfo> typefaceList, ScanCanvas.Text.FontWeight weight, ScanCanvas.Text.FontStyle style, string faceName)
        {
            var uiWeight = covertFontWeightFromLibraryValue(weight.WinFontWeight);
            var uiStyle = covertFontStyleFromLibraryValue(style.WinFontStyle);
            // Looks for an exact weight and style match; when there is none, the default face rule
            // of GetDefaultFontTypeface applies.
            var ret = typefaceList.Where(p => (System.Windows.FontWeight)p.FontWeight == uiWeight && (System.Windows.FontStyle)p.FontStyle == uiStyle).FirstOrDefault();
            if(ret == null)
            {
                return GetDefaultFontTypeface(typefaceList);
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// Only weight and style are carried over; the returned FontInfo always gets an empty
        /// fourth argument.
        /// </summary>
        public ScanCanvas.Text.FontInfo CovertTypefaceToLibraryValue(FontTypefaceInfo typeface, string fontName)
        {
            var fontWeight = (System.Windows.FontWeight)typeface.FontWeight;
            var libraryFontWeight = ScanCanvas.Text.FontWeight.FromWin(covertFontWeightToLibraryValue(fontWeight));
            var fontStyle = (System.Windows.FontStyle)typeface.FontStyle;
            var libraryFontStyle = ScanCanvas.Text.FontStyle.FromWin(covertFontStyleToLibraryValue(fontStyle));
            // ウエイトと斜体を同時に持たない場合は必要ない処理だが、今後のため指定しておく
            return new ScanCanvas.Text.FontInfo(fontName, libraryFontStyle, libraryFontWeight, "");
        }

        /// <summary>
        /// WPF weights compare by numeric value, and several names share one value. The first
        /// matching line wins, so a Regular face maps to the library's Normal. Weights with no
        /// named value also map to Normal.
        /// </summary>
        private ScanCanvas.Text.WinFontWeight covertFontWeightToLibraryValue(System.Windows.FontWeight fontWeight)
        {
            if (fontWeight == System.Windows.FontWeights.Black)      return ScanCanvas.Text.WinFontWeights.Black;
            if (fontWeight == System.Windows.FontWeights.Bold)       return ScanCanvas.Text.WinFontWeights.Bold;
            if (fontWeight == System.Windows.FontWeights.DemiBold)   return ScanCanvas.Text.WinFontWeights.DemiBold;
            if (fontWeight == System.Windows.FontWeights.ExtraBlack) return ScanCanvas.Text.WinFontWeights.ExtraBlack;
            if (fontWeight == System.Windows.FontWeights.ExtraBold)  return ScanCanvas.Text.WinFontWeights.ExtraBold;
            if (fontWeight == System.Windows.FontWeights.ExtraLight) return ScanCanvas.Text.WinFontWeights.ExtraLight;
            if (fontWeight == System.Windows.FontWeights.Heavy)      return ScanCanvas.Text.WinFontWeights.Heavy;
            if (fontWeight == System.Windows.FontWeights.Light)      return ScanCanvas.Text.WinFontWeights.Light;
            if (fontWeight == System.Windows.FontWeights.Medium)     return ScanCanvas.Text.WinFontWeights.Medium;
            if (fontWeight == System.Windows.FontWeights.Normal)     return ScanCanvas.Text.WinFontWeights.Normal;
            if (fontWeight == System.Windows.FontWeights.Regular)    return ScanCanvas.Text.WinFontWeights.Regular;
            if (fontWeight == System.Windows.FontWeights.SemiBold)   return ScanCanvas.Text.WinFontWeights.SemiBold;
            if (fontWeight == System.Windows.FontWeights.Thin)       return ScanCanvas.Text.WinFontWeights.Thin;
            if (fontWeight == System.Windows.FontWeights.UltraBlack) return ScanCanvas.Text.WinFontWeights.UltraBlack;
            if (fontWeight == System.Windows.FontWeights.UltraBold)  return ScanCanvas.Text.WinFontWeights.UltraBold;
            if (fontWeight == System.Windows.FontWeights.UltraLight) return ScanCanvas.Text.WinFontWeights.UltraLight;
            return ScanCanvas.Text.WinFontWeights.Normal;
        }

        /// <summary>
        /// Library weights that match none of these fall back to WPF Normal.
        /// </summary>
        private System.Windows.FontWeight covertFontWeightFromLibraryValue(ScanCanvas.Text.WinFontWeight fontWeight)
        {
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Black)      return System.Windows.FontWeights.Black;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Bold)       return System.Windows.FontWeights.Bold;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.DemiBold)   return System.Windows.FontWeights.DemiBold;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.ExtraBlack) return System.Windows.FontWeights.ExtraBlack;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.ExtraBold)  return System.Windows.FontWeights.ExtraBold;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.ExtraLight) return System.Windows.FontWeights.ExtraLight;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Heavy)      return System.Windows.FontWeights.Heavy;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Light)      return System.Windows.FontWeights.Light;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Medium)     return System.Windows.FontWeights.Medium;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Normal)     return System.Windows.FontWeights.Normal;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Regular)    return System.Windows.FontWeights.Regular;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.SemiBold)   return System.Windows.FontWeights.SemiBold;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.Thin)       return System.Windows.FontWeights.Thin;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.UltraBlack) return System.Windows.FontWeights.UltraBlack;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.UltraBold)  return System.Windows.FontWeights.UltraBold;
            if (fontWeight == ScanCanvas.Text.WinFontWeights.UltraLight) return System.Windows.FontWeights.UltraLight;
            return System.Windows.FontWeights.Normal;
        }

        /// <summary>
        /// Any style other than the three named ones maps to Normal.
        /// </summary>
        private ScanCanvas.Text.WinFontStyles covertFontStyleToLibraryValue(System.Windows.FontStyle fontStyle)
        {
            if (fontStyle == System.Windows.FontStyles.Normal)      return ScanCanvas.Text.WinFontStyles.Normal;
            if (fontStyle == System.Windows.FontStyles.Italic)      return ScanCanvas.Text.WinFontStyles.Italic;
            if (fontStyle == System.Windows.FontStyles.Oblique)     return ScanCanvas.Text.WinFontStyles.Oblique;
            return ScanCanvas.Text.WinFontStyles.Normal;
        }
        private System.Windows.FontStyle covertFontStyleFromLibraryValue(ScanCanvas.Text.WinFontStyles fontStyle)
        {
            switch (fontStyle)
            {
                case ScanCanvas.Text.WinFontStyles.Normal: return System.Windows.FontStyles.Normal;
                case ScanCanvas.Text.WinFontStyles.Italic: return System.Windows.FontStyles.Italic;
                case ScanCanvas.Text.WinFontStyles.Oblique: return System.Windows.FontStyles.Oblique;
                default: return System.Windows.FontStyles.Normal;
            }
        }

        public Dictionary<string, string> GetOsFontCompatibilityValues()
        {
            // Each FontManager font name is mapped to its Windows font name; ToDictionary throws
            // if a name occurs twice.
            return FontManager.FontNames.ToDictionary(
                f => f,
                f => FontManager.GetWindowsFontName(f));
        }

        public Dictionary<string, string> GetSvgFontCompatibilityValues() 
        {
            var fonts = FontManager.FontNames.ToList();
            // One entry is replaced with the name variant meant for SVG import before the Windows
            // names are looked up.
            fonts[fonts.IndexOf(FontManager.CalgaryMediumItalicFontName)] = FontManager.CalgaryMediumItalicFontNameForWinSvgImport;
            var values = fonts.Select(f => FontManager.GetWindowsFontName(f));
            // Zip pairs SvgFontNames with the Windows names by position, so both sequences must be
            // in the same order; extra entries in the longer one are dropped.
            return FontManager.SvgFontNames.Zip(values).ToDictionary(p => p.First, p => p.Second);
        }
     }

    /// <summary>
    /// Treats typefaces as equal when family, style and weight match, ignoring stretch.
    /// createFontDisplayInfo relies on this to collapse width variants.
    /// </summary>
    class TypefaceComparer : IEqualityComparer<Typeface>
    {
        public bool Equals(Typeface x, Typeface y) => x.FontFamily == y.FontFamily && x.Style == y.Style && x.Weight == y.Weight;

        /// <summary>
        /// Hashes only the three fields that Equals compares, so equal typefaces always hash alike.
        /// </summary>
        public int GetHashCode(Typeface obj) => obj.FontFamily.GetHashCode() * 31 * 17 + obj.Style.GetHashCode() * 17 + obj.Weight.GetHashCode();
    }
}
