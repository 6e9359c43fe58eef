/*
 * Holds the fixed set of twenty bundled font names in two parallel forms, caches the platform's
 * font display list, and keeps a recent-fonts list capped at five. Font data and compatibility
 * maps come from the font service, resolved through CDI on each call. Only the display list is
 * cached, in a static field shared by all callers. Static members work without the singleton; only
 * RecentFonts needs Instance.
 */
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using TORMENEX.Core.Model;
using System.Collections.Generic;
using RenveLor.Resources.Strings;

namespace RenveLor.Core.Models
{
    public class FontManager
    {
        /// <summary>
        /// SVG-side names carry the FO_ prefix and often a style suffix. Each maps to the family
        /// name at the same position in the arrays below.
        /// </summary>
        public static readonly string FoAntiqueOaklandBold = "FO_Antique Oakland Bold";
        public static readonly string FoBrusselsDemi = "FO_Brussels Demi";
        public static readonly string FoCalgaryMediumItalic = "FO_Calgary MediumItalic";
        public static readonly string FoSanDiego = "FO_San Diego";
        public static readonly string FoUsRoman = "FO_US Roman";
        public static readonly string FoBengal = "FO_Bengal";
        public static readonly string FoBerlin = "FO_Berlin";
        public static readonly string FoCordoba = "FO_Cordoba";
        public static readonly string FoSalamanca = "FO_Salamanca";
        public static readonly string FoGermany = "FO_Germany";
        public static readonly string FoBcmPcTennesseeBold = "FO_BCM PC Tennessee Bold";
        public static readonly string FoBcmPcUtahBold = "FO_BCM PC Utah Bold";
        public static readonly string FoEcuador = "FO_Ecuador";
        public static readonly string FoFloridaBold = "FO_Florida Bold";
        public static readonly string FoLiverpoolItalic = "FO_Liverpool Italic";
        public static readonly string FoSeattleBoldOblique = "FO_Seattle Bold Oblique";
        public static readonly string FoHungaryRegular = "FO_Hungary Regular";
        public static readonly string FoBroughamBold = "FO_Brougham Bold";
        public static readonly string FoCairoRegular = "FO_Cairo Regular";
        public static readonly string FoBelgiumRegular = "FO_Belgium Regular";

        /// <summary>
        /// Family names without style words, matching the FO_ constants one for one.
        /// </summary>
        public static readonly string AntiqueOaklandBoldFontName = "Antique Oakland";
        public static readonly string BrusselsDemiFontName = "Brussels";
        public static readonly string CalgaryMediumItalicFontName = "Calgary";
        /// <summary>
        /// Kept outside both arrays as a second name for the Calgary font.
        /// </summary>
        public static readonly string CalgaryMediumItalicFontNameForWinSvgImport = "Calgary MediumItalic";
        public static readonly string SanDiegoFontName = "San Diego";
        public static readonly string UsRomanFontName = "US Roman";
        public static readonly string BengalFontName = "Bengal";
        public static readonly string BerlinFontName = "Berlin";
        public static readonly string CordobaFontName = "Cordoba";
        public static readonly string SalamancaFontName = "Salamanca";
        public static readonly string GermanyFontName = "Germany";
        public static readonly string BcmPcTennesseeBoldFontName = "BCM PC Tennessee";
        public static readonly string BcmPcUtahBoldFontName = "BCM PC Utah";
        public static readonly string EcuadorFontName = "Ecuador";
        public static readonly string FloridaBoldFontName = "Florida";
        public static readonly string LiverpoolItalicFontName = "Liverpool";
        public static readonly string SeattleBoldObliqueFontName = "Seattle";
        public static readonly string HungaryRegularFontName = "Hungary";
        public static readonly string BroughamBoldFontName = "Brougham";
        public static readonly string CairoRegularFontName = "Cairo";
        public static readonly string BelgiumRegularFontName = "Belgium";

        /// <summary>
        /// Index i in this array and in SvgFontNames names the same font, so both arrays must keep
        /// the same order and a length of 20.
        /// </summary>
        public readonly static string[] FontNames =
        {
            AntiqueOaklandBoldFontName, BrusselsDemiFontName, CalgaryMediumItalicFontName, SanDiegoFontName, UsRomanFontName,
            BengalFontName, BerlinFontName, CordobaFontName, SalamancaFontName, GermanyFontName, BcmPcTennesseeBoldFontName,
            BcmPcUtahBoldFontName, EcuadorFontName, FloridaBoldFontName, LiverpoolItalicFontName, SeattleBoldObliqueFontName,
            HungaryRegularFontName, BroughamBoldFontName, CairoRegularFontName, BelgiumRegularFontName,
        };

        public readonly static string[] SvgFontNames =
        {
            FoAntiqueOaklandBold, FoBrusselsDemi, FoCalgaryMediumItalic, FoSanDiego, FoUsRoman,
            FoBengal, FoBerlin, FoCordoba, FoSalamanca, FoGermany, FoBcmPcTennesseeBold,
            FoBcmPcUtahBold, FoEcuador, FoFloridaBold, FoLiverpoolItalic, FoSeattleBoldOblique,
            FoHungaryRegular, FoBroughamBold, FoCairoRegular, FoBelgiumRegular,
        };

        /// <summary>
        /// Together with the # sign these build a resource path; for example,
        /// GetWindowsFontName("Berlin") gives ./Resources/Font/#Berlin.
        /// </summary>
        public static readonly string WindowsFontPrefix = @"./Resources/Font/";
        public static readonly string WindowsFontNamePrefix = "#";

        #region Singleton

        private static FontManager instance = null;

        public static FontManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FontManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// recentFontsCount is a static initializer that has already run by the time Instance first
        /// calls this constructor, so the container gets a capacity of 5.
        /// </summary>
        private FontManager()
        {
            RecentFonts = new RecentUsedContainer<FontDisplayInfo>(recentFontsCount);
        }
        
        #endregion Singleton

        /// <summary>
        /// The public setter lets callers replace the container, and with it the capacity.
        /// </summary>
        public RecentUsedContainer<FontDisplayInfo> RecentFonts { get; set; }

        #region For Font List of UI

        private static readonly int recentFontsCount = 5;
        
        /// <summary>
        /// Null until Initialize or the first GetSystemFontCollection call. All callers share it,
        /// so they get the same list object until it is reloaded.
        /// </summary>
        private static List<FontDisplayInfo> fontCollection; 

        /// <summary>
        /// Reloads unconditionally, replacing any cached list.
        /// </summary>
        public static void Initialize()
        {
            loadSystemFontCollection();
        }

        /// <summary>
        /// Loads lazily. If the service returns null, the next call asks the service again.
        /// </summary>
        public static List<FontDisplayInfo> GetSystemFontCollection()
        {
            if(fontCollection == null)
            {
                loadSystemFontCollection();
            }

            return fontCollection;
        }

        #endregion

        private static void loadSystemFontCollection()
        {
            fontCollection = CDI.Resolve<IFontService>().GetFontDisplayInfoList();
        }

        /// <summary>
        /// Not cached: each call goes to the font service.
        /// </summary>
        public Dictionary<string, string> GetOsFontCompatibilityValues()
        {
            return CDI.Resolve<IFontService>().GetOsFontCompatibilityValues();
        }

        public Dictionary<string, string> GetSvgFontCompatibilityValues()
        {
            return CDI.Resolve<IFontService>().GetSvgFontCompatibilityValues();
        }

        /// <summary>
        /// Plain concatenation with no checks, so an empty name yields only the folder prefix
        /// followed by #.
        /// </summary>
        public static string GetWindowsFontName(string fontName)
        {
            return FontManager.WindowsFontPrefix + FontManager.WindowsFontNamePrefix + fontName;
        }
    }
}
