using Fcmxcore;
using ScanCanvas.Geometry;
using ScanCanvas.Text;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// The text settings of a text piece: its text, font, spacing, scale and fitting to a path.
    /// </summary>
    public static class FcmxTextHeaderSection
    {
        /// <summary>
        /// The project file form of a text path. The font name goes in the slot of the system it
        /// was chosen on.
        /// </summary>
        public static TextHeaderSection ToXml(TextPath textPath)
        {
            var header = new TextHeaderSection
            {
                Text = textPath.Text ?? string.Empty,
                Os = (int)textPath.OsType,
                WinFontStyle = (int)textPath.FontStyle.WinFontStyle,
                WinFontWeight = WinFontWeights.GetFontWeight(textPath.FontWeight.WinFontWeight),
                MacFontTraitMask = textPath.FontStyle.MacFontStyle,
                MacFontWeight = textPath.FontWeight.MacFontWeight,
                MacFontFaceName = textPath.FontFaceName ?? string.Empty,
                Width = textPath.Owner?.Width ?? 0,
                Height = textPath.Owner?.Height ?? 0,
                WinFontSize = textPath.FontSize,
                LetterSpacing = textPath.LetterSpacing,
                LetterSpacingUnit = textPath.LetterSpacingUnit.ToInt(),
                ScaleX = textPath.ScaleX,
                ScaleY = textPath.ScaleY,
                IsFlipHorizontal = textPath.ScaleX < 0,
                IsFlipVertical = textPath.ScaleY < 0
            };
            if (textPath.OsType == OsType.Mac)
            {
                header.MacFontName = textPath.FontName ?? string.Empty;
            }
            else
            {
                header.WinFontName = textPath.FontName ?? string.Empty;
            }
            var fitting = textPath.FittingInfo;
            if (fitting != null)
            {
                header.FittingOrigin = fitting.RelativeOrigin;
                header.FittingHorizontalAlign = (int)fitting.XPosition;
                header.FittingVerticalAlign = (int)fitting.YPosition;
                header.FittingDirection = (int)fitting.Direction;
            }
            return header;
        }

        /// <summary>
        /// Reads a text path; a piece without a text header gives null. The path has no owner yet,
        /// and its fitting is kept for the path-fitting group it may belong to.
        /// </summary>
        public static TextPath FromXml(TextHeaderSection header)
        {
            if (header == null)
            {
                return null;
            }
            var isMac = header.Os == (int)OsType.Mac;
            return new TextPath(
                header.Text,
                header.WinFontName,
                (WinFontStyles)header.WinFontStyle,
                header.WinFontWeight >= 0 ? WinFontWeights.ToFontWeight(header.WinFontWeight) : WinFontWeights.Normal,
                header.WinFontSize,
                header.LetterSpacing,
                header.LetterSpacingUnit.ToUnit(),
                isMac ? header.MacFontName : string.Empty,
                header.MacFontTraitMask,
                header.MacFontWeight,
                header.ScaleX != 0 ? header.ScaleX : 1,
                header.ScaleY != 0 ? header.ScaleY : 1,
                header.MacFontFaceName)
            {
                FittingInfo = new FittingInfo(null)
                {
                    RelativeOrigin = header.FittingOrigin,
                    XPosition = (AlignPosition)header.FittingHorizontalAlign,
                    YPosition = (GeometryPosition)header.FittingVerticalAlign,
                    Direction = (FittingDirection)header.FittingDirection
                }
            };
        }
    }
}
