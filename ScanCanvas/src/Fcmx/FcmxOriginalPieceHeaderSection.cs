/*
 * Carries a piece's header data: group and figure ids, stroke and fill, rotation, line type, name,
 * optional text path, lock, visibility and pierce settings. ToXml reads these from a live
 * IFreeForm into an OriginalPieceHeaderSection message. FromXml wraps a message in an immutable
 * FcmxOriginalPieceHeaderSection, converting the line type and text header back to model types.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using Fcmxcore;
using ScanCanvas.Text;

namespace ScanCanvas.Fcmx
{
    public class FcmxOriginalPieceHeaderSection
    {
        public int GroupId { get; }

        public int FreeFormId { get; }

        /// <summary>
        /// Unlike the other numeric header values, StrokeThickness is an int.
        /// </summary>
        public int StrokeThickness { get; }

        public long StrokeColor { get; }

        public long FillColor { get; }

        /// <summary>
        /// Fill kept as its string form; the writer stores an empty string when the figure has no
        /// fill.
        /// </summary>
        public string Fill { get; }

        public double RotationAngle { get; }

        /// <summary>
        /// Nullable because FcmxUtil.ToLineType may yield no model line type.
        /// </summary>
        public Figure.LineProperty.LineType? LineType { get; }

        /// <summary>
        /// Null when the piece carries no text.
        /// </summary>
        public TextPath TextPath { get; }

        public string Name { get; }

        public bool Locked { get; }

        public bool Visible { get; }

        public bool Pierce { get; }

        public double PierceSpacing { get; }

        public FcmxOriginalPieceHeaderSection(
            int groupId,
            int freeFormId,
            int strokeThickness,
            long strokeColor,
            long fillColor,
            string fill,
            double rotationAngle,
            Figure.LineProperty.LineType? lineType,
            string name,
            TextPath textPath,
            bool locked,
            bool visible,
            bool pierce,
            double piercespacing)
        {
            GroupId = groupId;
            FreeFormId = freeFormId;
            StrokeThickness = strokeThickness;
            StrokeColor = strokeColor;
            FillColor = fillColor;
            Fill = fill;
            RotationAngle = rotationAngle;
            LineType = lineType;
            Name = name;
            TextPath = textPath;
            Locked = locked;
            Visible = visible;
            Pierce = pierce;
            PierceSpacing = piercespacing;
        }

        /// <summary>
        /// Copies the message field by field. Line type and text header go through converters, and
        /// the rest are taken unchanged.
        /// </summary>
        public FcmxOriginalPieceHeaderSection(OriginalPieceHeaderSection pieceHeader)
        {
            GroupId = pieceHeader.GroupId;
            FreeFormId = pieceHeader.FreeFormId;
            StrokeThickness = pieceHeader.StrokeThickness;
            StrokeColor = pieceHeader.StrokeColor;
            FillColor = pieceHeader.FillColor;
            Fill = pieceHeader.Fill;
            RotationAngle = pieceHeader.RotationAngle;
            LineType = FcmxUtil.ToLineType(pieceHeader.LineType);
            Name = pieceHeader.Name;
            TextPath = FcmxTextHeaderSection.FromXml(pieceHeader.TextHeader);
            Locked = pieceHeader.Locked;
            Visible = pieceHeader.Visible;
            Pierce = pieceHeader.Pierce;
            PierceSpacing = pieceHeader.PierceSpacing;
        }

        /// <summary>
        /// The group id is supplied by the caller rather than read from the figure.
        /// </summary>
        public static OriginalPieceHeaderSection ToXml(IFreeForm freeForm, int groupId)
        {
            var pieceHeaderSection = new OriginalPieceHeaderSection();

            pieceHeaderSection.GroupId = groupId;
            pieceHeaderSection.FreeFormId = freeForm.Id;
            pieceHeaderSection.StrokeThickness = freeForm.StrokeThickness;
            // The original stroke and fill colours are stored, not any current display colours.
            pieceHeaderSection.StrokeColor = freeForm.OriginalStrokeColor;
            pieceHeaderSection.FillColor = freeForm.OriginalFillColor;
            // Generated protobuf string setters reject null, so a missing fill becomes an empty
            // string.
            pieceHeaderSection.Fill = freeForm.Fill?.ToString() ?? string.Empty;
            pieceHeaderSection.RotationAngle = freeForm.Angle;
            pieceHeaderSection.Name = freeForm.Name;
            pieceHeaderSection.Locked = freeForm.Locked;
            pieceHeaderSection.Visible = freeForm.Visible;
            pieceHeaderSection.Pierce = freeForm.IsPierce;
            pieceHeaderSection.PierceSpacing = freeForm.PierceSpacing;

            // A figure without line properties is saved as a solid Line.
            var line = freeForm.LineProp?.Line ?? Figure.LineProperty.LineType.Line;

            // Eight model line types map to the file's enum by dropping the underscore. A value
            // not listed leaves the message's LineType at its default.
            switch (line)
            {
                case Figure.LineProperty.LineType.Line:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.Line;
                    break;

                case Figure.LineProperty.LineType.DashedLine1_1:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine11;
                    break;

                case Figure.LineProperty.LineType.DashedLine1_3:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine13;
                    break;

                case Figure.LineProperty.LineType.DashedLine3_1:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine31;
                    break;

                case Figure.LineProperty.LineType.DashedLine3_3:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine33;
                    break;

                case Figure.LineProperty.LineType.DashedLine3_6:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine36;
                    break;

                case Figure.LineProperty.LineType.DashedLine3_9:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine39;
                    break;

                case Figure.LineProperty.LineType.DashedLine9_3:
                    pieceHeaderSection.LineType = OriginalPieceHeaderSection.Types.LineType.DashedLine93;
                    break;
            }

            // TextHeader is written only for text pieces; otherwise the field stays unset.
            if (freeForm.TextPath != null)
            {
                pieceHeaderSection.TextHeader = FcmxTextHeaderSection.ToXml(freeForm.TextPath);
            }

            return pieceHeaderSection;
        }

        internal static FcmxOriginalPieceHeaderSection FromXml(OriginalPieceHeaderSection pieceHeader)
        {
            return new FcmxOriginalPieceHeaderSection(pieceHeader);
        }
    }
}
