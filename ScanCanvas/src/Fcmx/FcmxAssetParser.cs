/*
 * Walks a layer's objects in on-screen stacking order and collects the free forms to export into
 * FreeFormList, while counting locked, hidden, image, out-of-area and align-mark-overlapping
 * objects. Plain free forms are added as they are, pierce free forms are replaced by a
 * rhinestone-type free form built from their perforation figures, non-asset groups are descended
 * into, and an asset group's members are merged into one new free form. Counters and FreeFormList
 * only grow, so an instance reflects every ParseAssetGroup call made on it.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using static ScanCanvas.Figure.LineProperty;
using ScanCanvas.Rhinestone;

namespace ScanCanvas.Fcmx
{
    public class FcmxAssetParser
    {
        private IManager manager;
        public int InvisibleCount { get; private set; } = 0;
        public int LockedCount { get; private set; } = 0;
        public int ImageCount { get; private set; } = 0;
        public int OutOfAreaCount { get; private set; } = 0;
        public int OverlapMarkCount { get; private set; } = 0;
        public List<IFreeForm> FreeFormList { get; private set; }
            = new List<IFreeForm>();


        public FcmxAssetParser(IManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// With topIsFirst the list is copied before reversing, so [a, b, c] becomes [c, b, a] only
        /// in the copy; otherwise the caller's own list instance is returned.
        /// </summary>
        private static IList<IScanCanvasObject> GetOrderedObjects(IList<IScanCanvasObject> objects, bool topIsFirst)
        {
            if (topIsFirst)
            {
                // 画面に表示されている順としたいので逆順に変更
                var tmp = new List<IScanCanvasObject>(objects);
                tmp.Reverse();
                return tmp;
            }
            else
            {
                return objects;
            }
        }

        public void ParseAssetGroup(ILayer layer)
        {
            var reversedChildren = GetOrderedObjects(layer.Items.Items, manager.TopIsFirst);
            foreach (var item in reversedChildren)
            {
                ParseAssetGroup(item);
            }
        }

        private void ParseAssetGroup(IScanCanvasObject obj)
        {
            // Lock is counted before the visibility check, so a locked hidden object adds to both
            // LockedCount and InvisibleCount.
            if (obj.Locked)
            {
                LockedCount++;
            }

            // 非表示の時はロックも含めて処理対象外にする
            if (!obj.Visible)
            {
                InvisibleCount++;
                return;
            }

            if (obj is BaseFreeForm freeForm)
            {
                if (freeForm.Figure.IsImage)
                {
                    ImageCount++;
                    return;
                }
                if (!freeForm.IsScanNCutObject)
                {
                    return;
                }

                // When OutOfAreaIsError is true the object is only counted and still goes on to
                // export; when false it is counted and dropped, and then never reaches the
                // align-mark check, so it is not counted in OverlapMarkCount.
                if (!manager.CheckCutArea(freeForm))
                {
                    OutOfAreaCount++;
                    if (!OutOfAreaIsError)
                    {
                        return;
                    }
                }
                if (!manager.CheckAlignMark(freeForm))
                {
                    OverlapMarkCount++;
                    if (!OutOfAreaIsError)
                    {
                        return;
                    }
                }
                if (freeForm.IsPierce)
                {
                    // A nonzero PierceSpacing selects the perforation geometry and zero falls back
                    // to the flattened outline; either way the figures are tagged Perforating with
                    // stone size 1, and Create flags all but the first as in a group.
                    var pierceFlatData = freeForm.PierceSpacing != 0
                        ? freeForm.PerforatingGeometry.Figures
                        : freeForm.GetFlatten(false).Figures;
                    var figures = FcmPathSegmentCollection.Create(pierceFlatData,
                        CutDrawType.Perforating, LineType.Line, false, isRhinestone: true, isPierce: true, stoneSize: 1);
                    FreeFormList.Add(CreatePierceFreeForm(manager, figures));
                }
                else
                {
                    FreeFormList.Add((IFreeForm)freeForm);
                }
            }
            else if (obj.AsGroup() is IGroup group)
            {
                // An asset group becomes one free form from its members' segments, and none is
                // added if nothing survives filtering. ParseGroupSegment checks Locked again, so a
                // locked asset group adds two to LockedCount.
                if (group.IsAsset)
                {
                    var figures = ParseGroupSegment(group);

                    if (figures.Count > 0)
                    {
                        var assetFreeForm = CreateFreeForm(manager, figures);
                        FreeFormList.Add(assetFreeForm);
                    }
                }
                else
                {
                    foreach (var item in GetOrderedObjects(group.Items.Items, manager.TopIsFirst))
                    {
                        ParseAssetGroup(item);
                    }
                }
            }
        }

        /// <summary>
        /// Static and writable, so it is shared by every parser instance and also governs the
        /// align-mark check.
        /// </summary>
        public static bool OutOfAreaIsError = true;

        /// <summary>
        /// Builds with the rhinestone free-form type and then forces the line property to
        /// Perforating.
        /// </summary>
        private static IFreeForm CreatePierceFreeForm(IManager manager, List<PathSegmentCollection> figures)
        {
            var freeForm = FreeFormBuilder.Build(manager, new PathSegmentCollections(figures), false,
                FreeFormType.RhinestoneFreeForm, 1);

            freeForm.LineProp.CutDraw = CutDrawType.Perforating;
            return freeForm;
        }

        private static IFreeForm CreateFreeForm(IManager manager, List<PathSegmentCollection> figures)
        {
            return FreeFormBuilder.Build(manager, new PathSegmentCollections(figures), false, FreeFormType.FreeForm,
                0);
        }

        /// <summary>
        /// Recursive: nested groups contribute their segments in place, keeping the stacking order
        /// of the whole subtree. Each member goes through the same lock, visibility, image,
        /// ScanNCut, area and mark filters as top-level objects, with continue instead of return.
        /// </summary>
        private List<PathSegmentCollection> ParseGroupSegment(IGroup group)
        {
            var figures = new List<PathSegmentCollection>();

            if (group.Locked)
            {
                LockedCount++;
            }

            if (!group.Visible)
            {
                InvisibleCount++;
                return figures;
            }

            // 重ね順はトップが先になる
            foreach (var item in GetOrderedObjects(group.Items.Items, manager.TopIsFirst))
            {
                if (item.Locked)
                {
                    LockedCount++;
                }

                if (!item.Visible)
                {
                    InvisibleCount++;
                    continue;
                }

                if (item is BaseFreeForm baseFreeForm)
                {
                    if (baseFreeForm.Figure.IsImage)
                    {
                        ImageCount++;
                        continue;
                    }

                    if (!baseFreeForm.IsScanNCutObject)
                    {
                        continue;
                    }

                    if (!manager.CheckCutArea(baseFreeForm))
                    {
                        OutOfAreaCount++;
                        if (!OutOfAreaIsError)
                        {
                            continue;
                        }
                    }
                    if (!manager.CheckAlignMark(baseFreeForm))
                    {
                        OverlapMarkCount++;
                        if (!OutOfAreaIsError)
                        {
                            continue;
                        }
                    }

                    // Only a pierce with nonzero spacing takes this path; a zero-spacing pierce
                    // falls to the else branch and keeps its own CutDraw and flattened outline,
                    // unlike at top level where it is always tagged Perforating.
                    if (baseFreeForm.IsPierce && baseFreeForm.PierceSpacing != 0)
                    {
                        figures.AddRange(FcmPathSegmentCollection.Create(baseFreeForm.PerforatingGeometry.Figures,
                            CutDrawType.Perforating, LineType.Line, false, isRhinestone: true, isPierce: true, stoneSize: 1,
                            isRhinestoneInGroup: true));
                    }
                    else
                    {
                        var rhinestone = baseFreeForm as RhinestoneFreeForm;
                        var isRhinestone = rhinestone != null;
                        var stoneSize = rhinestone?.StoneSize ?? 0;
                        // The face is painted only for Draw paths that have a nonzero fill color.
                        var paintTheFace = baseFreeForm.LineProp.CutDraw == CutDrawType.Draw &&
                                           baseFreeForm.FillColor != 0;
                        var isRhinestoneInGroup = manager.GroupManager.FindGroup(rhinestone) != null;
                        figures.AddRange(FcmPathSegmentCollection.Create(baseFreeForm.GetFlatten(false).Figures,
                            baseFreeForm.LineProp.CutDraw, baseFreeForm.LineProp.Line, paintTheFace, isRhinestone,
                            baseFreeForm.IsPierce, stoneSize, isRhinestoneInGroup));
                    }
                }
                else if (item.AsGroup() is IGroup g)
                {
                    figures.AddRange(ParseGroupSegment(g));
                }
            }

            return figures;
        }
    }
}
