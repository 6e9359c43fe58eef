using System.Globalization;
using Fcmxcore;
using ScanCanvas.Figure;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// Conversions shared by the project and cut file readers and writers.
    /// </summary>
    public static class FcmxUtil
    {
        /// <summary>
        /// Rounds a coordinate to the whole number that the cut file keeps.
        /// </summary>
        public static int ToInt(double value)
        {
            return value.ToInt();
        }

        /// <summary>
        /// Reads a whole number written in a project file's XML.
        /// </summary>
        public static int ToInt(string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True for a free form that a cut file takes: shown, not an image, and cut or drawn by the
        /// machine.
        /// </summary>
        public static bool CanExportFCM(this IFreeForm freeForm)
        {
            return freeForm.Visible && !freeForm.IsImage && freeForm.IsScanNCutObject;
        }

        /// <summary>
        /// The canvas line type of a piece's stored line type; None, written when the piece had no
        /// line type, gives null.
        /// </summary>
        public static LineProperty.LineType? ToLineType(OriginalPieceHeaderSection.Types.LineType lineType)
        {
            switch (lineType)
            {
                case OriginalPieceHeaderSection.Types.LineType.Line:
                    return LineProperty.LineType.Line;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine11:
                    return LineProperty.LineType.DashedLine1_1;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine13:
                    return LineProperty.LineType.DashedLine1_3;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine31:
                    return LineProperty.LineType.DashedLine3_1;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine33:
                    return LineProperty.LineType.DashedLine3_3;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine36:
                    return LineProperty.LineType.DashedLine3_6;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine39:
                    return LineProperty.LineType.DashedLine3_9;
                case OriginalPieceHeaderSection.Types.LineType.DashedLine93:
                    return LineProperty.LineType.DashedLine9_3;
                default:
                    return null;
            }
        }
    }
}
