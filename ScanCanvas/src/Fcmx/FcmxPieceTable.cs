using System.Collections.Generic;
using System.Linq;
using Fcmxcore;
using ScanCanvas.Collections;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using SavePieceTable = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// The pieces of a layer: in the project file a piece is one free form with the id of the group
    /// holding it, and the groups are listed apart; in the cut file a piece is a shape to cut.
    /// </summary>
    public static class FcmxPieceTable
    {
        /// <summary>
        /// The project file form of a layer's objects. Pieces are listed bottom first, each group's
        /// members in their place, so reading them back in order rebuilds the stacking.
        /// </summary>
        public static PieceTable ToXml(IManager manager, ILayer layer)
        {
            var groups = new List<IGroup>();
            var table = new PieceTable();
            AddToXml(manager, layer.Items.Items, null, groups, table.Pieces);
            table.Group = FcmxGroupSection.ToXml(manager, groups);
            table.PieceCount = table.Pieces.Count;
            return table;
        }

        static void AddToXml(IManager manager, IList<IScanCanvasObject> items, IGroup parent, List<IGroup> groups, IList<PieceSection> pieces)
        {
            foreach (var item in BottomFirst(manager, items))
            {
                var group = item.AsGroup();
                if (group != null)
                {
                    groups.Add(group);
                    AddToXml(manager, group.Items.Items, group, groups, pieces);
                    continue;
                }
                var freeForm = item.AsFreeForm();
                if (freeForm != null)
                {
                    pieces.Add(PieceToXml(freeForm, parent?.Id ?? FcmxGroup.NoGroupId));
                }
            }
        }

        static IEnumerable<IScanCanvasObject> BottomFirst(IManager manager, IList<IScanCanvasObject> items)
        {
            return manager.TopIsLast ? items : items.Reverse();
        }

        /// <summary>
        /// A piece: its header, and its image or one path a figure. A rhinestone keeps its stone
        /// size with its figure.
        /// </summary>
        static PieceSection PieceToXml(IFreeForm freeForm, int groupId)
        {
            var piece = new PieceSection
            {
                PieceHeader = FcmxOriginalPieceHeaderSection.ToXml(freeForm, groupId)
            };
            if (freeForm.IsImage)
            {
                piece.Image = FcmxImageElement.ToXml(freeForm);
                return piece;
            }
            var paths = new PieceSection.Types.OriginalPathSectionList();
            foreach (var figure in freeForm.Figure.Figures.Figures)
            {
                var outlineList = FcmxOutlineList.FromFigure(figure);
                var section = freeForm is RhinestoneFreeForm rhinestone
                    ? new FcmxRhinestoneSegmentSection(outlineList, rhinestone.StoneSize)
                    : new FcmxLineSegmentSection(outlineList);
                paths.Paths.Add(new FcmxOriginalPathSection(freeForm.LineProp.CutDraw, section).ToXml());
            }
            piece.Path = paths;
            return piece;
        }

        /// <summary>
        /// Rebuilds a layer's objects into the selected layer. A group is made when its first
        /// member is read, so it takes that member's place in the stacking.
        /// </summary>
        public static void FromXml(IManager manager, FcmxFile fcmxFile, PieceTable pieceTable)
        {
            if (pieceTable == null)
            {
                return;
            }
            var groupDic = pieceTable.Group != null ? FcmxGroupSection.FromXml(pieceTable.Group) : new Dictionary<int, FcmxGroup>();
            var created = new Dictionary<int, IGroup>();
            var maxId = 0;

            foreach (var piece in pieceTable.Pieces)
            {
                var header = FcmxOriginalPieceHeaderSection.FromXml(piece.PieceHeader ?? new OriginalPieceHeaderSection());
                IFreeForm freeForm = null;
                if (piece.Image != null)
                {
                    fcmxFile.Invoke(() => freeForm = FcmxImageElement.FromXml(piece.Image, manager));
                }
                else if (piece.Path != null)
                {
                    var paths = piece.Path.Paths.Select(FcmxOriginalPathSection.FromXml).ToList();
                    freeForm = CreateFreeForm(manager, fcmxFile, paths, false);
                }
                if (freeForm == null)
                {
                    continue;
                }

                ApplyHeader(freeForm, header);
                var group = GetGroup(manager, fcmxFile, groupDic, created, header.GroupId);
                if (freeForm.TextPath != null)
                {
                    // Only the text of a path-fitting group is fitted to a path.
                    freeForm.TextPath.FittingInfo = group is PathFittingGroup ? freeForm.TextPath.FittingInfo?.Clone(freeForm as BaseFreeForm) : null;
                }
                fcmxFile.Invoke(() => manager.SCObjectImpl.AddFreeFormToCanvas(freeForm, group));
                // Showing the form makes it visible, so the stored state comes after.
                freeForm.Visible = header.Visible;
                freeForm.Locked = header.Locked;
                maxId = System.Math.Max(maxId, header.FreeFormId);
            }

            foreach (var fitting in created.Values.OfType<PathFittingGroup>())
            {
                RestorePathFitting(fitting);
            }
            FcmxGroupSection.UpdateCollectableId(groupDic);
            CollectableBase.ForceSetMaxCollectableId(maxId + 1);
        }

        /// <summary>
        /// The group of the given id, made with its parents the first time it is asked for; null
        /// for a piece outside any group.
        /// </summary>
        static IGroup GetGroup(IManager manager, FcmxFile fcmxFile, Dictionary<int, FcmxGroup> groupDic, Dictionary<int, IGroup> created, int groupId)
        {
            if (created.TryGetValue(groupId, out var group))
            {
                return group;
            }
            if (!groupDic.TryGetValue(groupId, out var fcmxGroup))
            {
                return null;
            }
            var parent = GetGroup(manager, fcmxFile, groupDic, created, fcmxGroup.ParentGroupId);
            group = fcmxGroup.CreateGroup(fcmxFile, manager.GroupManager);
            IBaseSCObjectContainer container = parent ?? (IBaseSCObjectContainer)manager.LayerManager.Selected;
            fcmxFile.Invoke(() => container.Add(group));
            created.Add(groupId, group);
            return group;
        }

        /// <summary>
        /// A path-fitting group's path is a guide again, and the group refits its text when the
        /// path changes.
        /// </summary>
        static void RestorePathFitting(PathFittingGroup group)
        {
            var path = group.PathFreeForm;
            if (group.TextFreeForm == null || path == null)
            {
                return;
            }
            path.IsGuideLine = true;
            group.WatchPathChanged();
        }

        /// <summary>
        /// Reads a cut file's pieces into the selected layer. A piece of one path becomes a free
        /// form; a piece of several becomes a group of them. The positions are the canvas's own,
        /// on every mat, so the roll feeder needs nothing apart.
        /// </summary>
        public static void FromFcm(IManager manager, FcmxFile fcmxFile, Fcm.FcmPieceTable pieceTable, bool isRollFeeder)
        {
            foreach (var piece in pieceTable.Piece)
            {
                var freeForms = piece.Paths
                    .Select(path => FcmxOriginalPathSection.FromFcm(path, piece.AffineTransform))
                    .Select(section => CreateFreeForm(manager, fcmxFile, new List<FcmxOriginalPathSection> { section }, true))
                    .Where(freeForm => freeForm != null)
                    .ToList();
                if (freeForms.Count == 0)
                {
                    continue;
                }
                IGroup group = null;
                if (freeForms.Count > 1)
                {
                    fcmxFile.Invoke(() =>
                    {
                        group = manager.GroupManager.Create(string.Empty, false, true);
                        manager.LayerManager.Selected.Add(group);
                    });
                }
                foreach (var freeForm in freeForms)
                {
                    fcmxFile.Invoke(() => manager.SCObjectImpl.AddFreeFormToCanvas(freeForm, group));
                }
            }
        }

        /// <summary>
        /// A free form of the paths' figures, cut or drawn as the first path says. A rhinestone path
        /// gives a stone; from a cut file, a perforating path gives a pierce line instead. Null
        /// when no path has a segment.
        /// </summary>
        static IFreeForm CreateFreeForm(IManager manager, FcmxFile fcmxFile, List<FcmxOriginalPathSection> paths, bool fromFcm)
        {
            var sections = paths.Where(path => path.LineSegmentSection != null).ToList();
            var figures = new PathSegmentCollections(sections.Select(path => path.LineSegmentSection.OutlineList.ToFigure()).Where(figure => figure.Count > 0));
            if (figures.Count == 0)
            {
                return null;
            }
            var cutDraw = sections[0].CutDrawType ?? LineProperty.CutDrawType.Cut;
            var stone = sections.Select(path => path.LineSegmentSection).OfType<FcmxRhinestoneSegmentSection>().FirstOrDefault();
            var pierce = fromFcm && stone != null && cutDraw == LineProperty.CutDrawType.Perforating;

            IFreeForm freeForm = null;
            fcmxFile.Invoke(() =>
            {
                freeForm = stone != null && !pierce
                    ? FreeFormBuilder.Build(manager, figures, true, FreeFormType.RhinestoneFreeForm, stone.StoneSize)
                    : FreeFormBuilder.Build(manager, figures, true);
            });
            freeForm.LineProp.CutDraw = cutDraw;
            if (pierce)
            {
                freeForm.IsPierce = true;
            }
            return freeForm;
        }

        /// <summary>
        /// Gives a read free form the piece header's id, style, text, pierce and rotation.
        /// </summary>
        static void ApplyHeader(IFreeForm freeForm, FcmxOriginalPieceHeaderSection header)
        {
            freeForm.ForceSetId(header.FreeFormId);
            freeForm.Name = header.Name;
            freeForm.StrokeThickness = header.StrokeThickness;
            freeForm.StrokeColor = header.StrokeColor;
            freeForm.FillColor = header.FillColor;
            freeForm.Fill = string.IsNullOrEmpty(header.Fill) ? null : SvgPaint.Parse(header.Fill);
            if (header.LineType.HasValue)
            {
                freeForm.LineProp.Line = header.LineType.Value;
            }
            freeForm.IsPierce = header.Pierce;
            freeForm.PierceSpacing = header.PierceSpacing;
            var textPath = header.TextPath;
            if (textPath != null)
            {
                textPath.Owner = freeForm;
                freeForm.TextPath = textPath;
            }
            freeForm.Angle = header.RotationAngle;
        }

        /// <summary>
        /// The cut file form of the pieces.
        /// </summary>
        public static SavePieceTable ToFcm(List<FcmxPieceSectionData> pieces, bool needAdjustPosition, int totalNumberOfAllPieces)
        {
            var table = new SavePieceTable
            {
                TotalNumberOfPieceTypes = (uint)totalNumberOfAllPieces
            };
            table.PieceHeaderSection.AddRange(pieces.Select(piece => piece.ToFcm(needAdjustPosition)));
            return table;
        }
    }
}
