/*
 * Builds, on first use, one list of font families that puts fonts embedded under the application's
 * Resources/Font folder before the installed system fonts. It records the Source names of the
 * embedded fonts so lookups can tell them apart. GetFontFamily resolves an embedded name against
 * the application pack base URI, and any other name as a plain family name. Without a current WPF
 * Application, no embedded fonts are loaded and only system fonts are listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ScanCanvas.Text
{
    public class FontFamilyManager
    {
        private const string uri = "pack://application:,,,/";
        private const string resourcePath = "./Resources/Font/";
        private ReadOnlyCollection<FontFamily> fonts;
        private HashSet<string> resourceFontSources;
        private static FontFamilyManager instance;
        /// <summary>
        /// The single instance is created the first time any static member is used.
        /// </summary>
        private static FontFamilyManager Instance => instance ?? (instance = new FontFamilyManager());

        public static ReadOnlyCollection<FontFamily> FontFamilyCollection => Instance.fonts;

        public static FontFamily GetFontFamily(string fontSource)
        {
            if (Instance.resourceFontSources.Contains(fontSource))
            {
                // Embedded fonts need the pack base URI, or the name would be looked up among
                // system fonts.
                return new FontFamily(new Uri(uri), fontSource);
            }

            return new FontFamily(fontSource);
        }

        public static bool HasFontFamily(string fontName)
        {
            if (Instance.resourceFontSources.Contains(fontName))
            {
                return true;
            }

            // Otherwise this is a linear scan comparing every family's Source with the name.
            return FontFamilyCollection.Select(font => font.Source).Contains(fontName);
        }
        

        private FontFamilyManager()
        {
            var list = new List<FontFamily>();

            resourceFontSources = new HashSet<string>();
            if (Application.Current != null)
            {
                var resourceFonts = Fonts.GetFontFamilies(new Uri(uri), resourcePath);
                list.AddRange(resourceFonts);

                // Replaces the empty set made above, so the set stays empty when no Application
                // exists.
                resourceFontSources = new HashSet<string>(resourceFonts.Select(f => f.Source));
            }
            list.AddRange(Fonts.SystemFontFamilies);

            fonts = new ReadOnlyCollection<FontFamily>(list);
        }
    }
}
