using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;
using SavePiece = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection;
using SavePath = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// One piece of a cut file before it is written: its figures as drawn on the canvas, each with
    /// how it is cut or drawn.
    /// </summary>
    public class FcmxPieceSectionData
    {
        /// <summary>
        /// The figures, one path each.
        /// </summary>
        public List<FcmPathSegmentCollection> Figures { get; }

        /// <summary>
        /// True when the piece is cut on the roll feeder.
        /// </summary>
        public bool IsRollFeeder { get; }

        FcmxPieceSectionData(List<FcmPathSegmentCollection> figures, bool isRollFeeder)
        {
            Figures = figures;
            IsRollFeeder = isRollFeeder;
        }

        /// <summary>
        /// The free forms of the layer that go into a cut file, an asset group joined into one,
        /// with the counts of what was left out. Loose stones are joined into one form.
        /// </summary>
        public static List<IFreeForm> GetFreeFormList(IManager manager, ILayer layer, out int invisibleCount, out int lockedCount, out int imageCount, out int outOfAreaCount, out int overlapMarkCount)
        {
            var parser = new FcmxAssetParser(manager);
            parser.ParseAssetGroup(layer);
            invisibleCount = parser.InvisibleCount;
            lockedCount = parser.LockedCount;
            imageCount = parser.ImageCount;
            outOfAreaCount = parser.OutOfAreaCount;
            overlapMarkCount = parser.OverlapMarkCount;
            return RhinestoneManager.MargeTopRhinestoneFreeForm(parser.FreeFormList, manager);
        }

        /// <summary>
        /// One piece a free form, its figures as drawn. A dashed line is cut into its dashes; a
        /// figure with nothing to cut is dropped and counted in removePathCount, and a form left
        /// with no figure makes no piece.
        /// </summary>
        public static List<FcmxPieceSectionData> GetFormForFCM(List<IFreeForm> freeForms, CanvasMatType matType, out int removePathCount, out int totalNumberOfAllPieces)
        {
            var isRollFeeder = matType == CanvasMatType.RollFeederP || matType == CanvasMatType.RollFeederL;
            var pieces = new List<FcmxPieceSectionData>();
            removePathCount = 0;
            foreach (var freeForm in freeForms)
            {
                var figures = new List<FcmPathSegmentCollection>();
                foreach (var figure in ((BaseFreeForm)freeForm).GetFlatten(false).Figures)
                {
                    foreach (var part in Divide(ToFcmFigure(freeForm, figure)))
                    {
                        if (part.Count == 0 || part.Items.All(segment => segment.IsPoint()))
                        {
                            removePathCount++;
                            continue;
                        }
                        figures.Add(part);
                    }
                }
                if (figures.Count > 0)
                {
                    pieces.Add(new FcmxPieceSectionData(figures, isRollFeeder));
                }
            }
            totalNumberOfAllPieces = pieces.Count;
            return pieces;
        }

        /// <summary>
        /// A figure with the cut settings of its form, unless it already carries its own.
        /// </summary>
        static FcmPathSegmentCollection ToFcmFigure(IFreeForm freeForm, PathSegmentCollection figure)
        {
            if (figure is FcmPathSegmentCollection fcmFigure)
            {
                return fcmFigure;
            }
            var paintTheFace = freeForm.LineProp.CutDraw == LineProperty.CutDrawType.Draw && freeForm.FillColor != 0;
            return new FcmPathSegmentCollection(figure, freeForm.LineProp.CutDraw, freeForm.LineProp.Line, paintTheFace,
                freeForm.IsRhinestone, freeForm.IsPierce, (freeForm as RhinestoneFreeForm)?.StoneSize ?? 0);
        }

        /// <summary>
        /// The dashes of a dashed line, each an open figure; other figures stay whole.
        /// </summary>
        static IEnumerable<FcmPathSegmentCollection> Divide(FcmPathSegmentCollection figure)
        {
            if (figure.Line == LineProperty.LineType.Line || figure.IsRhinestone || figure.Count == 0)
            {
                return new[] { figure };
            }
            var pattern = new DashPattern(LineProperty.DashedLineLengthSC(figure.Line));
            var dashes = FcmxDashedLineMaker.DividePathByDashPattern(pattern, new PathSegmentCollections(new PathSegmentCollection[] { figure }));
            return dashes.Figures.Select(dash => new FcmPathSegmentCollection(dash, figure.CutDraw, figure.Line, figure.PaintTheFaceWhenDrawing,
                figure.IsRhinestone, figure.IsPierce, figure.StoneSize, figure.IsRhinestoneInGroup));
        }

        /// <summary>
        /// The cut file form of the piece: its paths relative to the piece's top left, which the
        /// piece's transform moves back onto the canvas. Stones of one group share a path.
        /// </summary>
        public SavePiece ToFcm(bool needAdjustPosition)
        {
            var bounds = new PathSegmentCollections(Figures).GetBounds();
            var piece = new SavePiece
            {
                Width = FcmxUtil.ToInt(bounds.Width),
                Height = FcmxUtil.ToInt(bounds.Height),
                A11 = 1,
                A22 = 1,
                A13 = (float)bounds.Left,
                A23 = (float)bounds.Top,
                IsRollFeeder = IsRollFeeder
            };
            foreach (var figure in Figures)
            {
                var moved = new PathSegmentCollection(figure.Items.Select(segment => segment.MoveBy(-bounds.Left, -bounds.Top)), figure.Closed);
                var outlineList = FcmxOutlineList.FromFigure(moved);
                SavePath path;
                if (figure.IsRhinestone)
                {
                    var stones = (SavePath.Types.RhineStoneSegmentSection)new FcmxRhinestoneSegmentSection(outlineList, figure.StoneSize).ToFcm();
                    var last = piece.PathHeaderSection.LastOrDefault();
                    if (figure.IsRhinestoneInGroup && last?.RhinestoneSegment != null && last.RhinestoneSegment.Radius == stones.Radius)
                    {
                        last.RhinestoneSegment.Point.AddRange(stones.Point);
                        last.Rhinestone.PointCount = (uint)last.RhinestoneSegment.Point.Count;
                        continue;
                    }
                    path = new SavePath
                    {
                        Rhinestone = new SavePath.Types.Rhinestone { PointCount = (uint)stones.Point.Count },
                        RhinestoneSegment = stones
                    };
                }
                else
                {
                    var line = (SavePath.Types.LineSegmentSection)new FcmxLineSegmentSection(outlineList).ToFcm();
                    var segmentCount = line.OutlineList.Sum(outline => outline.LineOrBezier.Count);
                    path = new SavePath
                    {
                        Line = new SavePath.Types.Line { LineCount = (uint)segmentCount, PointCount = (uint)segmentCount + 1 },
                        LineSegment = line
                    };
                }
                path.IsOpen = !figure.Closed;
                path.CutDrawType = FcmxPathHeaderSection.ToFcmCutDraw(figure.CutDraw);
                path.PaintTheFaceWhenDrawing = figure.PaintTheFaceWhenDrawing;
                path.NeedAdjustPosition = needAdjustPosition;
                path.IsPerforating = figure.IsPierce || figure.CutDraw == LineProperty.CutDrawType.Perforating;
                path.IsEmboss = figure.CutDraw == LineProperty.CutDrawType.Emboss;
                path.IsFoil = figure.CutDraw == LineProperty.CutDrawType.Foil;
                path.IsOnlyForDraw = figure.CutDraw == LineProperty.CutDrawType.Draw;
                piece.PathHeaderSection.Add(path);
            }
            piece.PathCount = (uint)piece.PathHeaderSection.Count;
            return piece;
        }
    }
}
