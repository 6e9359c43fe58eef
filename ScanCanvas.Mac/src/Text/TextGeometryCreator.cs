/*
 * Turns the text of a TextPath into per-glyph outlines. It resolves a native font, lays the string
 * out with CoreText and then outlines each glyph. Every glyph path is flipped vertically and
 * stored as SVG path text together with its advance width. The result is wrapped in a
 * GlyphCollection along with the font ascender. GeometryFontName keeps the family of the font used
 * by the latest call.
 */
using CoreGraphics;
using CoreText;
using Foundation;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using ScanCanvas;
using ScanCanvas.Text;

namespace ScanCanvas.Text
{
    /// <summary>
    /// テキストのジオメトリを作成する
    /// </summary>
    public class TextGeometryCreator : ITextGeometryCreator
    {
        /// <summary>
        /// Overwritten on each successful font resolution, so it reflects only the most recent
        /// call.
        /// </summary>
        public string GeometryFontName { get; private set; }
     
        /// <summary>
        /// constructor
        /// </summary>
        public TextGeometryCreator()
        {
        }

        /// <summary>
        /// create geometry
        /// </summary>
        /// <param name="textPath"></param>
        /// <param name="sysFontName"></param>
        /// <returns></returns>
        public GlyphCollection CreateGeometryString(TextPath textPath, string sysFontName)
        {
            if (string.IsNullOrEmpty(textPath.Text))
            {
                return null;
            }

            var nativeString = new NSMutableAttributedString(textPath.Text);
            nfloat size = (nfloat)textPath.FontSize;

            // If the face and family from the TextPath resolve to no font, the same style and
            // weight are tried with the family named by sysFontName.
            var nsfont = MacFontInfo.ToNSFont(textPath);

            if (nsfont == null)
            {
                nsfont = AppKit.NSFontManager.SharedFontManager.FontWithFamily(
                    sysFontName,
                    (NSFontTraitMask)textPath.FontStyle.MacFontStyle,
                    textPath.FontWeight.MacFontWeight,
                    size);
            }

            nativeString.AddAttribute(AppKit.NSStringAttributeKey.Font, nsfont, new NSRange(0, textPath.Text.Length));
            // Records the font family that was actually used, which may differ from the requested
            // one after the fallback.
            this.GeometryFontName = nsfont.FamilyName;

            var glyphInfos = GetGeometry(nativeString, nsfont);
            // Returns null when every glyph outline is empty, as with text of only spaces.
            if (glyphInfos.All(g => g.IsEmpty())) return null;

            return new GlyphCollection(glyphInfos, nsfont.Ascender, textPath);
        }

        /// <summary>
        /// geometry must be displayed upside down. 
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public static List<GlyphInfo> GetGeometry(NSAttributedString text, NSFont font)
        {
            var result = new List<GlyphInfo>();
            var affine = new NSAffineTransform();
            // AppKit glyph outlines have Y pointing up; scaling Y by −1 yields the upside-down
            // form required by the output.
            affine.Scale(1, -1);

            var line = new CTLine(text);
            var glyphRuns = line.GetGlyphRuns();

            foreach (var run in glyphRuns)
            {
                // A run with attributes is outlined with that run's own font, so glyphs that
                // CoreText placed in a substitute font use it. Otherwise the requested font is
                // used.
                var runFont = run.GetAttributes() == null ? font : NSFont.FromFontName(run.GetAttributes().Font.FullName, run.GetAttributes().Font.Size);

                for (var i = 0; i < run.GlyphCount; i++)
                {
                    var glyph = run.GetGlyphs()[i];
                    var path = new NSBezierPath();
                    // Every glyph is outlined from the origin rather than its position in the
                    // line; callers place glyphs using the advance stored alongside.
                    path.MoveTo(CGPoint.Empty);

                    if (IsMac_10_13)
                    {
                        path.AppendPathWithCGGlyph(glyph, runFont);
                    }
                    else
                    {
                        path.AppendPathWithGlyphs(new uint[] { glyph }, runFont);
                    }

                    path.TransformUsingAffineTransform(affine);
                    result.Add(new GlyphInfo(path.ToSVG(), run.GetAdvances()[i].Width));
                }
            }

            return result;
        }

        static bool IsMacVersion_10_13()
        {
            var version = new NSOperatingSystemVersion(10, 13, 0);
            return NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(version);
        }

        /// <summary>
        /// The version check runs once, when the type is initialized, and picks the CGGlyph outline
        /// call on 10.13 or later.
        /// </summary>
        static bool IsMac_10_13 { get; } = IsMacVersion_10_13();
    }
}
