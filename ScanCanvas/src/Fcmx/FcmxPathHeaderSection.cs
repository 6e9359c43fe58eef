using Fcmxcore;
using ScanCanvas.Figure;
using LoadPath = Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;
using SavePath = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// The header of a path: how it is cut or drawn, and whether it holds rhinestones.
    /// </summary>
    public class FcmxPathHeaderSection
    {
        /// <summary>
        /// How the path is cut or drawn.
        /// </summary>
        public LineProperty.CutDrawType? CutDrawType { get; }

        /// <summary>
        /// 1 for a path of rhinestones or perforating holes, 0 for a line.
        /// </summary>
        public int Rhinestone { get; }

        FcmxPathHeaderSection(LineProperty.CutDrawType? cutDrawType, int rhinestone)
        {
            CutDrawType = cutDrawType;
            Rhinestone = rhinestone;
        }

        /// <summary>
        /// The project file form of the header; a path without a cut type is written as None.
        /// </summary>
        public static PathHeaderSection ToXml(LineProperty.CutDrawType? cutDrawType, bool closed)
        {
            return new PathHeaderSection
            {
                CutDraw = cutDrawType.HasValue ? ToXmlCutDraw(cutDrawType.Value) : PathHeaderSection.Types.CutDrawType.None,
                Closed = closed
            };
        }

        static PathHeaderSection.Types.CutDrawType ToXmlCutDraw(LineProperty.CutDrawType cutDrawType)
        {
            switch (cutDrawType)
            {
                case LineProperty.CutDrawType.Cut: return PathHeaderSection.Types.CutDrawType.Cut;
                case LineProperty.CutDrawType.Draw: return PathHeaderSection.Types.CutDrawType.Draw;
                case LineProperty.CutDrawType.Emboss: return PathHeaderSection.Types.CutDrawType.Emboss;
                case LineProperty.CutDrawType.Foil: return PathHeaderSection.Types.CutDrawType.Foil;
                case LineProperty.CutDrawType.Perforating: return PathHeaderSection.Types.CutDrawType.Perforating;
                case LineProperty.CutDrawType.Guide: return PathHeaderSection.Types.CutDrawType.Guideline;
                case LineProperty.CutDrawType.CutDraw: return PathHeaderSection.Types.CutDrawType.Cutdraw;
                case LineProperty.CutDrawType.Print: return PathHeaderSection.Types.CutDrawType.Print;
                case LineProperty.CutDrawType.Embroidery: return PathHeaderSection.Types.CutDrawType.Embroidery;
                default: return PathHeaderSection.Types.CutDrawType.None;
            }
        }

        /// <summary>
        /// Reads a cut file's path flags: cut and draw together are CutDraw, a draw that embosses
        /// or foils is that, and a path that is neither cut nor drawn has no cut type.
        /// </summary>
        public static FcmxPathHeaderSection FromFcm(LoadPath header)
        {
            LineProperty.CutDrawType? cutDrawType = null;
            if (header.IsPerforating)
            {
                cutDrawType = LineProperty.CutDrawType.Perforating;
            }
            else if (header.PathToCut && header.PathToDraw)
            {
                cutDrawType = LineProperty.CutDrawType.CutDraw;
            }
            else if (header.PathToCut)
            {
                cutDrawType = LineProperty.CutDrawType.Cut;
            }
            else if (header.PathToDraw)
            {
                cutDrawType = header.IsEmboss ? LineProperty.CutDrawType.Emboss : header.IsFoil ? LineProperty.CutDrawType.Foil : LineProperty.CutDrawType.Draw;
            }
            return new FcmxPathHeaderSection(cutDrawType, header.Rhinestone ? 1 : 0);
        }

        /// <summary>
        /// The cut file's cut type; only the types the machine handles have one, the rest are None.
        /// </summary>
        public static SavePath.Types.CutDrawType ToFcmCutDraw(LineProperty.CutDrawType cutDrawType)
        {
            switch (cutDrawType)
            {
                case LineProperty.CutDrawType.Cut: return SavePath.Types.CutDrawType.Cut;
                case LineProperty.CutDrawType.Draw: return SavePath.Types.CutDrawType.Draw;
                case LineProperty.CutDrawType.Emboss: return SavePath.Types.CutDrawType.Emboss;
                case LineProperty.CutDrawType.Foil: return SavePath.Types.CutDrawType.Foil;
                case LineProperty.CutDrawType.Perforating: return SavePath.Types.CutDrawType.Perforating;
                case LineProperty.CutDrawType.CutDraw: return SavePath.Types.CutDrawType.Cutdraw;
                default: return SavePath.Types.CutDrawType.None;
            }
        }
    }
}
