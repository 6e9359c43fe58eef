/*
 * Converts a main path between the FCMX OriginalPathSection message, legacy FCM paths and an
 * FcmxOriginalPathSection holding a cut/draw type and a segment section. The segment section is
 * either a plain FcmxLineSegmentSection or its rhinestone variant. The runtime type of that
 * section decides which field is written, and the message content or FCM header decides which kind
 * is built on load.
 */
using ScanCanvas.Fcmx;
using static ScanCanvas.Figure.LineProperty;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// 本体pathセクション
    /// </summary>
    public class FcmxOriginalPathSection : FcmxPathSectionBase
    {
        /// <summary>
        /// Name for this section as a tag.
        /// </summary>
        public const string TagName = "OriginalPathSection";

        public FcmxOriginalPathSection(CutDrawType? cutDrawType, FcmxLineSegmentSection fcmxLineSegmentSection) : base(cutDrawType, fcmxLineSegmentSection)
        {
        }

        public Fcmxcore.OriginalPathSection ToXml()
        {
            var pathSection = new Fcmxcore.OriginalPathSection();

            pathSection.PathHeaderSection = FcmxPathHeaderSection.ToXml(CutDrawType, LineSegmentSection.OutlineList.Closed);

            // A rhinestone segment section is stored in the separate RhinestoneSegment field with
            // its stone size; every other section goes to LineSegment.
            var rhinestoneSegment = LineSegmentSection as FcmxRhinestoneSegmentSection;

            if (rhinestoneSegment != null)
            {
                pathSection.RhinestoneSegment = FcmxRhinestoneSegmentSection.ToXml(rhinestoneSegment.OutlineList, rhinestoneSegment.StoneSize);
            }
            else
            {
                pathSection.LineSegment = FcmxLineSegmentSection.ToXml(LineSegmentSection.OutlineList);
            }

            return pathSection;
        }

        public static FcmxOriginalPathSection FromXml(Fcmxcore.OriginalPathSection pathSection)
        {
            var pathHeader = pathSection.PathHeaderSection;

            var cutDrawType = GetCutDraw(pathHeader.CutDraw);

            // When LineSegment is absent, the message is assumed to carry RhinestoneSegment
            // instead.
            if (pathSection.LineSegment != null)
            {
                FcmxLineSegmentSection lineSegment = FcmxLineSegmentSection.FromXml(pathSection.LineSegment, pathHeader.Closed);

                return new FcmxOriginalPathSection(cutDrawType, lineSegment);
            }
            else
            {
                var rhinestoneSegment = FcmxRhinestoneSegmentSection.FromXml(pathSection.RhinestoneSegment, pathHeader.Closed);

                return new FcmxOriginalPathSection(cutDrawType, rhinestoneSegment);
            }
        }

        /// <summary>
        /// Maps the file's cut/draw enum to the model's enum, renaming Guideline to Guide and
        /// Cutdraw to CutDraw.
        /// </summary>
        static ScanCanvas.Figure.LineProperty.CutDrawType GetCutDraw(Fcmxcore.PathHeaderSection.Types.CutDrawType cutDraw)
        {
            switch (cutDraw)
            {
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Cut:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Cut;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Draw:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Draw;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Emboss:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Emboss;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Foil:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Foil;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Perforating:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Perforating;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Guideline:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Guide;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Cutdraw:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.CutDraw;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Print:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Print;
                case Fcmxcore.PathHeaderSection.Types.CutDrawType.Embroidery:
                    return ScanCanvas.Figure.LineProperty.CutDrawType.Embroidery;
            }

            // Any value not listed falls back to Cut.
            return ScanCanvas.Figure.LineProperty.CutDrawType.Cut;
        }

        public static FcmxOriginalPathSection FromFcm(Fcm.FcmPathSection path, AffineTransform affineTransform)
        {
            var pathHeader = FcmxPathHeaderSection.FromFcm(path.PathHeader);

            FcmxLineSegmentSection line;

            // A header with Rhinestone equal to 1 or a perforating path is read as a rhinestone
            // section; everything else is read as plain line segments.
            if (pathHeader.Rhinestone == 1 || path.PathHeader.IsPerforating)
            {
                line = FcmxRhinestoneSegmentSection.FromFcm(path, affineTransform);
            }
            else
            {
                line = FcmxLineSegmentSection.FromFcm(path, affineTransform);
            }

            return new FcmxOriginalPathSection(pathHeader.CutDrawType, line);
        }
    }
}
