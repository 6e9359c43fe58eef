/*
 * Converts a TextPath's text into per-glyph outline data for drawing as paths. It tries the user's
 * font first, and falls back to the given system font if building that typeface throws
 * InvalidOperationException. It then lays out the text with FormattedText, draws it into a
 * DrawingGroup and reads the GlyphRuns back out. Each glyph's outline becomes an SVG string paired
 * with its advance width, with right-to-left runs reordered. The result is wrapped in a
 * GlyphCollection together with the baseline. TextUtils maps the app's style and weight values to
 * WPF values, defaulting to Normal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using ScanCanvas;

namespace ScanCanvas.Text
{
    public class TextGeometryCreator : ITextGeometryCreator
    {
        /// <summary>
        /// Names the font used by the last geometry: the TextPath's font, or the system font after
        /// a fallback.
        /// </summary>
        public string GeometryFontName { get; private set; }

        public TextGeometryCreator()
        {
        }

        public GlyphCollection CreateGeometryString(TextPath textPath, string sysFontName)
        {
            // Null or empty text gives null rather than an empty collection.
            if (string.IsNullOrEmpty(textPath.Text))
            {
                return null;
            }

            return CreateGeometry(textPath, sysFontName);
        }

        private GlyphCollection CreateGeometry(TextPath textPath, string sysFontName)
        {
            // Built before the try so the fallback typeface is ready. Errors from this call are
            // not caught.
            Typeface systemTypeface = GetSystemFontTypeface(textPath, sysFontName);
            Typeface typeface;

            try
            {
                // Set before the attempt and overwritten in the catch, so it names the user font
                // only when GetUserFontTypeface returns normally.
                GeometryFontName = textPath.FontName;
                typeface = GetUserFontTypeface(textPath);
            }
            catch (InvalidOperationException)
            {
                GeometryFontName = sysFontName;
                typeface = systemTypeface;
            }

            return GetGeometry(textPath, typeface);
        }

        private GlyphCollection GetGeometry(TextPath textPath, Typeface typeface)
        {
            // Uses a black brush and 1 pixel per DIP, because only the glyph shapes are read back.
            var systemText =
                new FormattedText(
                    textPath.Text,
                    Thread.CurrentThread.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    textPath.FontSize,
                    Brushes.Black,
                    1);

            var drawingGroup = new DrawingGroup();
            using (DrawingContext dc = drawingGroup.Open())
            {
                // Drawing at minus the baseline puts the baseline at y 0, so outlines are measured
                // from it. For example, a baseline of 12 places the text origin at -12.
                dc.DrawText(
                    systemText,
                    new Point(0, -systemText.Baseline));
            }

            // Drawn text can be nested inside groups. ExpandGroup walks their Children so every
            // GlyphRunDrawing is found.
            var glyphRuns =
                drawingGroup
                    .ExpandGroup<Drawing, DrawingGroup>(g => g.Children)
                    .OfType<GlyphRunDrawing>()
                    .Select(grd => grd.GlyphRun);

            var glyphs = GetGlyphs(glyphRuns);

            // If every glyph reports IsEmpty, the result is null, just as for empty text.
            if (glyphs.All(g => g.IsEmpty()))
            {
                return null;
            }

            return new GlyphCollection(glyphs, systemText.Baseline, textPath);
        }
        
        private List<GlyphInfo> GetGlyphs(IEnumerable<GlyphRun> glyphRuns)
        {
            var list = new List<GlyphInfo>();
            // Index in list where the current stretch of consecutive right-to-left runs begins, or
            // -1 while runs are left-to-right.
            int startOfRtl = -1;

            // "Path.Data" does not support bidirectional rendering.
            foreach (var glyphRun in glyphRuns)
            {
                // An odd bidi level marks a right-to-left run.
                if (glyphRun.BidiLevel % 2 == 1)
                {
                    if (startOfRtl == -1)
                    {
                        // Only the first right-to-left run of a stretch sets the start, so later
                        // runs in that stretch insert at the same place.
                        startOfRtl = list.Count;
                    }
                }
                else
                {
                    startOfRtl = -1;
                }

                for (int j = 0; j < glyphRun.GlyphIndices.Count; j++)
                {
                    // The em size is passed as both the rendering and the hinting size.
                    var item = new GlyphInfo(
                        glyphRun
                            .GlyphTypeface
                            .GetGlyphOutline(
                                glyphRun.GlyphIndices[j],
                                glyphRun.FontRenderingEmSize,
                                glyphRun.FontRenderingEmSize)
                            .ToSVG(),
                        glyphRun.AdvanceWidths[j]);

                    if (glyphRun.BidiLevel % 2 == 1)
                    {
                        // Inserting each glyph at the same index reverses the order. For example,
                        // with list [x,y] and start 2, glyphs a,b,c give [x,y,c,b,a], and a
                        // following right-to-left run d,e gives [x,y,e,d,c,b,a].
                        list.Insert(startOfRtl, item);
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }
        
        internal static Typeface GetUserFontTypeface(TextPath textPath)
        {
            // Embedded fonts resolve through the pack URI, and other names resolve as plain family
            // names.
            var family = FontFamilyManager.GetFontFamily(textPath.FontName);
            var style = TextUtils.GetFontStyle(textPath);
            var weight = TextUtils.GetFontWeight(textPath);

            // Stretch is always Medium. Only style and weight come from the TextPath.
            return new Typeface(family, style, weight, FontStretches.Medium);
        }

        private static Typeface GetSystemFontTypeface(TextPath textPath, string sysFontName)
        {
            var family = new FontFamily(sysFontName);
            var style = TextUtils.GetFontStyle(textPath);
            var weight = TextUtils.GetFontWeight(textPath);

            return new Typeface(family, style, weight, FontStretches.Medium);
        }
    }

    public sealed class TextUtils
    {
        private TextUtils()
        {
        }

        /// <summary>
        /// A null TextPath gives Normal.
        /// </summary>
        public static System.Windows.FontStyle GetFontStyle(TextPath textPath)
        {
            if (textPath == null)
            {
                return FontStyles.Normal;
            }

            return GetFontStyle(textPath.FontStyle.WinFontStyle);
        }

        public static System.Windows.FontStyle GetFontStyle(WinFontStyles? fontStyle)
        {
            if (fontStyle == null)
            {
                return FontStyles.Normal;
            }

            // Any value not listed here gives Normal.
            switch (fontStyle)
            {
                case WinFontStyles.Normal:
                    return FontStyles.Normal;
                case WinFontStyles.Italic:
                    return FontStyles.Italic;
                case WinFontStyles.Oblique:
                    return FontStyles.Oblique;
            }

            return FontStyles.Normal;
        }

        public static System.Windows.FontWeight GetFontWeight(TextPath textPath)
        {
            if (textPath == null)
            {
                return FontWeights.Normal;
            }

            return GetFontWeight(textPath.FontWeight.WinFontWeight);
        }

        /// <summary>
        /// A null weight gives Normal. Otherwise the app's weight is converted to an OpenType
        /// weight value for WPF.
        /// </summary>
        public static System.Windows.FontWeight GetFontWeight(WinFontWeight? fontWeight)
        {
            if (fontWeight == null)
            {
                return FontWeights.Normal;
            }

            return System.Windows.FontWeight.FromOpenTypeWeight(fontWeight.Value.ToOpenTypeWeight());
        }
    }
}
