/*
 * Holds the table that converts rhinestone SS sizes to SC sizes, and carries out rhinestone edits
 * on an IManager canvas. Those edits are placing single stones built from an SVG circle, arranging
 * stones on the selected shapes, and undoing an order-made rhinestone group. Size conversions
 * follow one path: SS goes through the table to an SC size, and the diameter adds
 * RhinestoneCutOffsetSC on each side; GetStoneSizeByRadius runs that path backwards. Each editing
 * method wraps its work in HistoryManager.Prohibit and a finally-block Unprohibit, so the pair
 * stays balanced even when an exception or an early return leaves the method. Static helpers
 * answer selection questions and collect or merge RhinestoneFreeForms.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static ScanCanvas.Rhinestone.RhinestoneManager;

namespace ScanCanvas.Rhinestone
{
    public class RhinestoneManager
    {
        #region public

        /// <summary>
        /// ラインストーンデフォルトSS値
        /// </summary>
        public const int DefaultRhinestoneSSSize = 10;

        /// <summary>
        /// Added twice, once per side, to a table SC size to get a stone diameter. For example, SS
        /// 10 gives 280 + 2 * 40 = 360 SC.
        /// </summary>
        public int RhinestoneCutOffsetSC = 40;

        /// <summary>
        /// Building the table in the constructor means stoneSizeMap and StoneSizeSSList are filled
        /// before Instance can be read.
        /// </summary>
        private RhinestoneManager()
        {
            createStoneSizeInfo();
        }
        /// <summary>
        /// Created by the static field initializer, so the only instance exists as soon as the type
        /// is initialized.
        /// </summary>
        private static RhinestoneManager instance = new RhinestoneManager();
        public static RhinestoneManager Instance
        {
            get
            {
                return instance;
            }
        }

        public enum ArrangementPatterns
        {
            None,
            AlongLine,
            LatticeFill,
            ContourFill,
            CircularFill,
            FitFill,
            Pierce
        }
        #endregion

        #region stone size
        /// <summary>
        /// SS値とSCサイズの対応表
        /// </summary>
        private Dictionary<int, int> stoneSizeMap = null;

        /// <summary>
        /// Inverts GetRhinestoneDiameter by removing both cut offsets and picking the SS whose
        /// table SC size is nearest. For example, radius 185 gives 370 - 80 = 290; the 295 entry is
        /// 5 away and the 280 entry is 10 away, so SS 11 is returned.
        /// </summary>
        public int GetStoneSizeByRadius(double radius)
        {
            // SS 1 is outside the table; GetRhinestoneDiameter(1) returns 2, so radius 1 maps back
            // to 1 here.
            if (radius == 1) return 1;
            double scSize = radius * 2 - RhinestoneCutOffsetSC * 2;
            return stoneSizeMap.OrderBy(p => Math.Abs(p.Value - scSize)).First().Key;
        }

        /// <summary>
        /// SS値有効リスト
        /// </summary>
        public List<int> StoneSizeSSList { get; private set; }

        /// <summary>
        /// Integer division truncates odd diameters. For example, SS 9 gives 265 + 80 = 345, so the
        /// radius is 172.
        /// </summary>
        public int GetRhinestoneRadius(int ss)
        {
            return GetRhinestoneDiameter(ss) / 2;
        }

        public int GetRhinestoneDiameter(int ss)
        {
            // Bypasses both the table and the cut offset, giving diameter 2 for SS 1.
            if (ss == 1) return ss * 2;
            // An SS that is not in the table gets the 280 fallback from ConvertSSsizeToSCsize
            // before the offsets are added.
            return ConvertSSsizeToSCsize(ss) + RhinestoneCutOffsetSC * 2;
        }

        /// <summary>
        /// ラインストーンサイズ管理テーブル
        /// </summary>
        private void createStoneSizeInfo()
        {
            // Keys run upward from 6 to 48, with gaps above 25; values are the matching SC sizes.
            stoneSizeMap = new Dictionary<int, int>{
			    {6, 200},
			    {7, 220},
  			    {8, 240},
 			    {9, 265},
   			    {10, 280},
	  		    {11, 295},
	  		    {12, 310},
			    {13, 335},
			    {14, 345},
			    {15, 370},
			    {16, 390},
			    {17, 410},
			    {18, 430},
			    {19, 450},
			    {20, 470},
			    {21, 485},
			    {22, 500},
			    {23, 520},
			    {24, 535},
			    {25, 555},
			    {30, 640},
			    {34, 710},
			    {40, 855},
			    {48, 1120},
			};
            // The valid SS list comes from the table keys alone, so it does not include SS 1.
            StoneSizeSSList = stoneSizeMap.Keys.ToList();
        }

        public int ConvertSSsizeToSCsize(int ss)
        {
            int result;
            // Any SS missing from the table, SS 1 included, returns 280, which is the same value
            // SS 10 has.
            if (!stoneSizeMap.TryGetValue(ss, out result)) return 280;
            return result;
        }

        /// <summary>
        /// With the table as built, this is 6.
        /// </summary>
        public int MinStoneSizeSS()
        {
            return StoneSizeSSList.Min();
        }

        /// <summary>
        /// With the table as built, this is 48.
        /// </summary>
        public int MaxStoneSizeSS()
        {
            return StoneSizeSSList.Max();
        }
        #endregion

        /// <summary>
        /// Ordermadeラインストーン解除
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="ordermadeRhinestoneGroup"></param>
        public IFreeForm UngroupOrdermadeRhinestoneGroup(IManager manager, OrderMadeRhinestoneGroup ordermadeRhinestoneGroup)
        {
            manager.HistoryManager.Prohibit();
            try
            {
                manager.ClearSelection();
                // Copied into a list before Items.Clear below, so the stones can still be removed
                // and reported afterwards.
                var rhinestones = ordermadeRhinestoneGroup.Rhinestones.ToList();
                var freeFormForArrange = ordermadeRhinestoneGroup.GetArrangeBaseFreeForm();
                // Styling needs both the base shape and at least one stone; the first stone
                // supplies the fill and stroke colors, and the base becomes a solid cut line
                // instead of a guide line.
                if (freeFormForArrange != null && rhinestones.Count > 0)
                {
                    var rhinestone = rhinestones[0];
                    freeFormForArrange.IsGuideLine = false;
                    freeFormForArrange.SetLineCutDraw(LineProperty.CutDrawType.Cut);
                    freeFormForArrange.SetFillColor(rhinestone.FillColor);
                    freeFormForArrange.SetStrokeColor(rhinestone.StrokeColor);
                    freeFormForArrange.SetLineType(LineProperty.LineType.Line);
                }
                // Looked up while the group is still in its container.
                var container = manager.FindContainer(ordermadeRhinestoneGroup);
                ordermadeRhinestoneGroup.Items.Clear();
                manager.GroupManager.Items.Remove(ordermadeRhinestoneGroup);
                // Read before the group is removed, so the base free form can take the slot the
                // group held.
                var index = container.Items.IndexOf(ordermadeRhinestoneGroup);
                // The removal and placement are bracketed by BeginUpdate/EndUpdate, and the
                // finally block ends the update and re-sorts even if placement throws.
                ZIndexSolver.BeginUpdate();
                try
                {
                    ((ICollection<IScanCanvasObject>)container.Items).Remove(ordermadeRhinestoneGroup);
                    container.Items.Move(index, freeFormForArrange);
                }
                finally
                {
                    ZIndexSolver.EndUpdate();
                    ZIndexSolver.Sort(manager);
                }
                // Stones are taken out only after the base shape has its place in the container.
                foreach (var item in rhinestones)
                {
                    item.FastRemove();
                }

                // The remove messages go out first: stones and base from the group, then the group
                // from its container. Only then does the add message for the base shape go out.
                SCObjectContainerUtils.FastSendRemoveMessage(manager, ordermadeRhinestoneGroup, rhinestones.ToList<IScanCanvasObject>());
                SCObjectContainerUtils.FastSendRemoveMessage(manager, ordermadeRhinestoneGroup, freeFormForArrange);
                SCObjectContainerUtils.FastSendRemoveMessage(manager, container, ordermadeRhinestoneGroup);
                SCObjectContainerUtils.SendAddMessage(manager, container, freeFormForArrange);
                return freeFormForArrange;
            }
            finally
            {
                manager.HistoryManager.Unprohibit();
            }
        }

        /// <summary>
        /// ネストしている場合にアングループ
        /// </summary>
        /// <param name="manager"></param>
        private void nestedUngroup(IManager manager)
        {
            // Repeats until the selection holds no group, so groups nested at any depth are opened
            // one level per pass.
            while (manager.SelectionManager.Items.Any(obj => obj.IsGroup()))
            {
                manager.GroupImpl.Ungrouping();
            }
        }

        /// <summary>
        /// 集配処理
        /// </summary>
        /// <param name="manager">取り扱うManager</param>
        /// <param name="arrrangementParam">集配に使用するパラメータ</param>
        public FreeFormRhinestoneResult ArrangeRhinestoneData(
            IManager manager, RhinestoneArrrangementParam arrrangementParam,
            FreeFormRhinestoneParams freeFormRhinestoneParams, string rhinestoneGroupName = "")
        {

            // One pair per source shape: the source free forms and the stones built for them.
            var builtElements = new List<KeyValuePair<IFreeForm[], IFreeForm[]>>();
            manager.HistoryManager.Prohibit();
            try
            {

                //　Ordermadeラインストーン個々のsourceになるIFreeFormとtargetとなるラインス
                //　トーンのペアリストを作成
                var selection = manager.SelectionManager.Items;
                // Passes a copied array, so the re-selection does not read the collection it is
                // clearing.
                manager.SelectionImpl.ClearAndSelect(selection.ToArray());
                // The order is fixed by FreeFormOrderUtility before nested groups are opened by
                // the next call.
                var sortedTarget = FreeFormOrderUtility.GetSortedFreeForms(manager, manager.SelectionManager.Items).ToList();
                nestedUngroup(manager);
                foreach (var item in sortedTarget)
                {
                    // Existing stones are never used as sources.
                    if (item is RhinestoneFreeForm) continue;

                    // Each shape is built alone with a new builder, so one shape's stones do not
                    // depend on another's.
                    FreeFormRhinestoneResult frr = new FreeFormRhinestoneBuilder(manager)
                        .Build(new IScanCanvasObject[] { item }, arrrangementParam, freeFormRhinestoneParams);

                    // The first failure returns at once. Grouping happens only in the next loop,
                    // so stones built for earlier shapes stay ungrouped; the finally block still
                    // calls Unprohibit.
                    if (!frr.Success)
                    {
                        return frr;
                    }else  builtElements.Add(new KeyValuePair<IFreeForm[], IFreeForm[]>(frr.Source.ToArray(), frr.Target.ToArray()));
                }

                // Ordermadeラインストーングループを作成
                foreach (KeyValuePair<IFreeForm[], IFreeForm[]> keyValue in builtElements)
                {
                    // Only the first source free form becomes the group's base.
                    var baseFreeForm = keyValue.Key.FirstOrDefault();
                    if (baseFreeForm != null)
                    {
                        var orderMadeRhinestoneGroup = createOrdermadeRhinestoneGroup(manager,
                            baseFreeForm, keyValue.Value);
                        // Null when a shape produced no stones.
                        if (orderMadeRhinestoneGroup != null)
                        {
                            // The group keeps its own parameter object built from the caller's, so
                            // later changes to the caller's object do not reach it.
                            orderMadeRhinestoneGroup.ArrrangementParam = new RhinestoneArrrangementParam(arrrangementParam);
                            // The group is renamed only when a non-empty name was given.
                            if (!string.IsNullOrEmpty(rhinestoneGroupName))
                            {
                                orderMadeRhinestoneGroup.Name = rhinestoneGroupName;
                            }
                        }
                    }
                }
            }
            finally
            {
                manager.HistoryManager.Unprohibit();
            }
            // The result concatenates all sources and all stones across the built pairs, in build
            // order.
            return new FreeFormRhinestoneResult(
                    builtElements.SelectMany(keyValue => keyValue.Key),
                    builtElements.SelectMany(keyValue => keyValue.Value)
            );
        }


        /// <summary>
        /// ラインストーングループの作成
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="baseFreeForm"></param>
        /// <param name="rhinestones"></param>
        private RhinestoneGroup createOrdermadeRhinestoneGroup(IManager manager, IFreeForm baseFreeForm, IFreeForm[] rhinestones)
        {
            RhinestoneGroup group = null;
            manager.HistoryManager.Prohibit();
            try
            {
                manager.ClearSelection();
                // With no stones no group is made; the selection has already been cleared, and the
                // finally block still calls Unprohibit.
                if (rhinestones.Length == 0) return null;
                // The base is detached from its container before it is grouped.
                var container = manager.FindContainer(baseFreeForm);
                if (container != null)
                {
                    ((ICollection<IScanCanvasObject>)container.Items).Remove(baseFreeForm);
                }
                var objs = new List<IScanCanvasObject>();
                // The base is always the first member, ahead of the stones.
                objs.Add(baseFreeForm);
                objs.AddRange(rhinestones);
                // The FastGrouping result is cast to RhinestoneGroup, tagged with the order-made
                // group type.
                group = (RhinestoneGroup)manager.GroupImpl.FastGrouping("", true, objs, GroupType.RhinestoneGroup_OrderMade);

            }
            finally
            {
                manager.HistoryManager.Unprohibit();
            }
            return group;
        }

        /// <summary>
        /// Rhinestone描画UI
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="point"></param>
        /// <param name="unit"></param>
        public void AddRhinestone(IManager manager,
            DoublePoint point, UnitConverter.Unit unit, int ss = RhinestoneManager.DefaultRhinestoneSSSize,
            string fillColor = null, string strokeColor = null)
        {
            // The circle's radius is fixed, and the ss attribute carries the size; the real size
            // is set afterwards by stretching to the table diameter.
            var svgEle = string.Format("<svg><circle ss=\"{0}\" r=\"6.803\"/></svg>", ss.ToString());
            var svgResult = FreeFormBuilder.BuildFromSvg(manager, svgEle, false, false);
            foreach (var freeForm in svgResult.FreeForms)
            {
                // Each color string, which may be null, is passed together with the common pen's
                // color before being turned into an ARGB value.
                freeForm.FillColor = ColorTranslator.FromHtml(fillColor,
                                    FreeFormCommonSetting.Instance.Pen.FillColor).ToArgb();
                freeForm.StrokeColor = ColorTranslator.FromHtml(strokeColor,
                                    FreeFormCommonSetting.Instance.Pen.StrokeColor).ToArgb();
            }
            // The stretch and move calls below go through manager.SCObjectImpl rather than the new
            // free forms, so they act on whatever state adding to the work area leaves.
            manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(svgResult.FreeForms, manager.EditModeManager.EditMode.Group);
            var diameter = GetRhinestoneDiameter(ss);
            // Sized in SC units. For example, the default SS 10 gives 360 by 360.
            manager.SCObjectImpl.StretchBySizeForGroup(diameter, diameter, PointPosition.TopLeft, UnitConverter.Unit.sc);
            // Centers the stone on the given point, read in the caller's unit.
            manager.SCObjectImpl.MoveByCentralCoordinate(point.X,point.Y,unit);
        }

        /// <summary>
        /// Rhinestone描画
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="point"></param>
        /// <param name="unit"></param>
        public IFreeForm CreateRhinestoneFreeForm(IManager manager,
            DoublePoint point, UnitConverter.Unit unit, int ss = RhinestoneManager.DefaultRhinestoneSSSize,
            string fillColor = null, string strokeColor = null)
        {
            // Builds the same circle as AddRhinestone but never adds it to the canvas; each free
            // form is sized and centered directly instead.
            var svgEle = string.Format("<svg><circle ss=\"{0}\" r=\"6.803\"/></svg>", ss.ToString());
            var svgResult = FreeFormBuilder.BuildFromSvg(manager, svgEle, false, false);
            foreach (var freeForm in svgResult.FreeForms)
            {
                freeForm.FillColor = ColorTranslator.FromHtml(fillColor,
                                    FreeFormCommonSetting.Instance.Pen.FillColor).ToArgb();
                freeForm.StrokeColor = ColorTranslator.FromHtml(strokeColor,
                                    FreeFormCommonSetting.Instance.Pen.StrokeColor).ToArgb();
                var diameter = GetRhinestoneDiameter(ss);
                freeForm.StretchBySize(diameter, diameter, PointPosition.TopLeft, UnitConverter.Unit.sc);
                freeForm.MoveByCentralCoordinate(point.X, point.Y, unit);
            }
            // Null when the SVG produced no free forms.
            return svgResult.FreeForms.FirstOrDefault();
        }

        /// <summary>
        /// DLLImportで呼び出し用(生成されたOrderMadeラインストーングループ要素選択時に
        /// 当要素をそのまま返すようにしているため)
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IScanCanvasObject GetSelectionObject(IManager manager, IScanCanvasObject obj)
        {
            // A member of an order-made rhinestone group resolves to the group itself, so the
            // whole group is treated as the selection.
            var findGroup = manager.GroupManager.FindGroup(obj);
            if (findGroup != null && findGroup.IsOrderMadeRhinestoneGroup())
            {
                return findGroup;
            }
            return obj;
        }

        /// <summary>
        /// False for a null or empty selection. A single order-made group is accepted; any other
        /// selection is accepted only when no object is a stone, a rhinestone group, or a group
        /// that holds rhinestone contents.
        /// </summary>
        public static bool CanResizeRhinestone(IManager manager)
        {
            if (manager.SelectionManager == null) return false;
            if (manager.SelectionManager.Count == 0) return false;

            if (IsOrderMadeRhinestoneSingleSelect(manager)) return true;

            return manager.SelectionManager.Items.All(obj =>
            {
                var result = !(obj is RhinestoneFreeForm);
                if (result) result = !obj.IsRhinestoneGroup();
                if (result && obj.IsGroup()) result = !obj.AsGroup().HasRhinestoneContents();
                return result;
            });
        }

        /// <summary>
        /// Uses exactly the same rules as resizing.
        /// </summary>
        public static bool CanArrangeRhinestone(IManager manager)
        {
            return CanResizeRhinestone(manager);
        }

        public static bool IsOrderMadeRhinestoneSingleSelect(IManager manager)
        {
            if (manager == null || manager.SelectionManager == null || 
                manager.SelectionManager.Count == 0) return false;
            // Exactly one selected object is required.
            if (manager.SelectionManager.Count != 1) return false;
            return manager.SelectionManager.Items.FirstOrDefault().IsOrderMadeRhinestoneGroup();
        }

        public static bool CanRearrangeRhinestone(IManager manager)
        {
            return IsOrderMadeRhinestoneSingleSelect(manager);
        }

        public static IList<RhinestoneFreeForm> AllRhinestoneFreeFormsInLayer(ILayer layer)
        {
            // Walks the layer's items and all nested groups.
            return RhinestoneFreeFormsInGroup(layer.Items.Items);
        }

        public static IList<RhinestoneFreeForm> RhinestoneFreeFormsInSelectedItems(IManager manager)
        {
            return RhinestoneFreeFormsInGroup(manager.SelectionManager.Items);
        }

        /// <summary>
        /// Flattens the tree recursively, descending into each group's items. Plain stones are
        /// kept, Pierce stones are dropped, and every other object adds nothing.
        /// </summary>
        private static IList<RhinestoneFreeForm> RhinestoneFreeFormsInGroup(IEnumerable<IScanCanvasObject> items)
        {
            return items.SelectMany(obj =>
            {
                if (obj.IsGroup())
                {
                    return RhinestoneFreeFormsInGroup(obj.AsGroup().Items.Items);
                }
                else
                {
                    return (obj.IsFreeForm() && obj  is RhinestoneFreeForm && !(obj as
                        RhinestoneFreeForm).IsPierce) ?
                        new RhinestoneFreeForm[] { obj as RhinestoneFreeForm } : new RhinestoneFreeForm[] { };
                }
            }).ToList();
        }

        /// <summary>
        /// Changes the given list in place and returns it. Non-Pierce stones are removed and
        /// replaced by one free form built from all their segments, added at the end; other entries
        /// keep their order.
        /// </summary>
        public static List<IFreeForm> MargeTopRhinestoneFreeForm(List<IFreeForm> freeFormList, IManager manager)
        {
            var topRhinestoneFreeFormList = freeFormList.OfType<RhinestoneFreeForm>().Where(e => !e.IsPierce).ToList();

            if (topRhinestoneFreeFormList.Count == 0)
            {
                // When there are no such stones, the list is returned unchanged.
                return freeFormList;
            }

            var segments = topRhinestoneFreeFormList.SelectMany(GetFcmPathSegmentCollection).ToList();
            freeFormList.RemoveAll(e => topRhinestoneFreeFormList.Contains(e));

            freeFormList.Add(FreeFormBuilder.Build(manager, new PathSegmentCollections(segments), false));
            return freeFormList;
        }

        private static IEnumerable<ScanCanvas.Figure.PathSegmentCollection> GetFcmPathSegmentCollection(RhinestoneFreeForm freeForm)
        {
            // Counts as draw-cut only for a Draw line with a non-zero fill color.
            var isDrawCut = freeForm.LineProp.CutDraw == LineProperty.CutDrawType.Draw && freeForm.FillColor != 0;
            return Fcmx.FcmPathSegmentCollection.Create(freeForm.GetFlatten(false).Figures, freeForm.LineProp.CutDraw, freeForm.LineProp.Line, isDrawCut, true, false, freeForm.StoneSize, false);
        }
    }
}
