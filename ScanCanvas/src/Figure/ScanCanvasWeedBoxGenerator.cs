/*
 * Builds weed-box cut paths around canvas objects. Non-recursive types make one rectangle per
 * object, either a fixed size centred on it or its bounds inflated by an offset. The recursive
 * type makes one outer rectangle plus straight dividing lines, alternating horizontal and vertical
 * cuts through gaps between object bounds and shrinking the region each time. Every path is a
 * freeform built through the manager and styled by FreeFormWeedBoxParams. Results are pairs of
 * source objects and the paths made for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Collections;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    public class WeedBoxSetting
    {
        public WeedBoxType Type;
        public double HorizontalLength;
        public double VerticalLength;
        public double OffsetSpacing;
        public double ObjectSpacing;
        public bool GroupAsSingleObject;
    }

    public class FreeFormWeedBoxParams
    {
        public int StrokeThickness { get; set; } = 1;
        public long FillColor { get; set; }
        public long StrokeColor { get; set; }
        public string Name { get; set; } = "";

        /// <summary>
        /// Sets stroke thickness in the sc unit and both colours, and marks the path as a plain
        /// line drawn as a cut.
        /// </summary>
        internal void Apply(IFreeForm freeform)
        {
            freeform.SetStrokeThickness(
                StrokeThickness,
                Geometry.UnitConverter.Unit.sc);
            freeform.SetFillColor(FillColor);
            freeform.SetStrokeColor(StrokeColor);
            freeform.LineProp.Line = LineProperty.LineType.Line;
            freeform.LineProp.CutDraw = LineProperty.CutDrawType.Cut;
        }
    }


    public class FreeFormWeedBoxBuilder
    {
        private IManager manager;
        private FreeFormWeedBoxParams param;
        public FreeFormWeedBoxBuilder(IManager manager)
            : this(manager, new FreeFormWeedBoxParams())
        {
        }

        public FreeFormWeedBoxBuilder(IManager manager, FreeFormWeedBoxParams param)
        {
            this.manager = manager;
            this.param = param;
        }

        public List<KeyValuePair<IScanCanvasObject[], IFreeForm[]>> Build(IList<IScanCanvasObject> source, WeedBoxSetting setting)
        {

            if (setting.Type != WeedBoxType.RECURSIVE)
            {
                // Each source object gets its own pair. The keys are new one-element arrays
                // compared by reference, so a repeated object in source still gets its own entry.
                return source.ToDictionary(obj => new IScanCanvasObject[] { obj }, obj => new IFreeForm[] { Build(obj, setting) }).ToList();
            }

            // With GroupAsSingleObject, each top-level object is one obstacle. Otherwise groups
            // are opened and every figure's bounds is a separate obstacle, letting cuts run
            // between parts of one group. All obstacles are inflated by ObjectSpacing so cuts keep
            // that clearance.
            var inflated = (setting.GroupAsSingleObject ? source.Select(GetExternalBounds) : source.SelectMany(getFigureBounds)).Select(b => b.Inflate(setting.ObjectSpacing)).ToList();
            // The outer box encloses every object's external bounds plus ObjectSpacing; the first
            // partition pass cuts horizontally.
            var entireBounds = source.Select(GetExternalBounds).Union().Inflate(setting.ObjectSpacing);
            var dividingLines = partition(inflated.ToList(), entireBounds, true);

            // The outer rectangle is added after the dividing lines, and all sources map to all
            // these paths in a single pair.
            dividingLines.Add(createWeedBox(entireBounds));

            return new Dictionary<IScanCanvasObject[], IFreeForm[]>{
                    { source.ToArray(),dividingLines.ToArray() }
                }.ToList();
        }

        private IFreeForm Build(IScanCanvasObject source, WeedBoxSetting setting)
        {
            var targetBounds = GetExternalBounds(source);
            // FIXED_SIZE centres a HorizontalLength by VerticalLength box on the object; any other
            // non-recursive type inflates the object bounds by OffsetSpacing.
            var weedBoxBounds = setting.Type == WeedBoxType.FIXED_SIZE ?
                getFixedSizeWeedBoxBounds(targetBounds, setting.HorizontalLength, setting.VerticalLength) :
                getOffsetWeedBoxBounds(targetBounds, setting.OffsetSpacing);
            return createWeedBox(weedBoxBounds);
        }

        private IFreeForm createWeedBox(Rect bounds)
        {
            var weedBox = (new FreeFormBuilder(FigureType.path, "")
                .AddStart(bounds.TopLeft)
                .AddRectangle(bounds.BottomRight)
                ).Build(manager, true);
            param.Apply(weedBox);
            return weedBox;
        }

        private IFreeForm createWeedLine(DoublePoint start, DoublePoint end)
        {
            var line = (new FreeFormBuilder(FigureType.path, "")
                .AddStart(start)
                .AddLine(end)
                ).Build(manager, true);
            param.Apply(line);
            return line;
        }

        private IFreeForm createWeedLine(Rect rect, double p, bool isHorizontal)
        {
            // When horizontal, p is a y value and the line spans the rect's width; otherwise p is
            // an x value and the line spans its height.
            if (isHorizontal)
            {
                return createWeedLine(new DoublePoint(rect.Left, p), new DoublePoint(rect.Right, p));
            }
            else
            {
                return createWeedLine(new DoublePoint(p, rect.Top), new DoublePoint(p, rect.Bottom));
            }
        }

        /// <summary>
        /// Freeforms use their actual path geometry bounds and groups use their border rect. If
        /// both apply the group result wins, and an object that is neither yields a default Rect.
        /// </summary>
        public static Rect GetExternalBounds(IScanCanvasObject obj)
        {
            var bounds = new Rect();
            var ff = obj.AsFreeForm();
            if (ff != null)
            {
                bounds = (ff as BaseFreeForm).GetActualPathGeometry().GetBounds();
            }
            var group = obj.AsGroup();
            if (group != null)
            {
                bounds = group.GetBorderRect(false);
            }
            return bounds;
        }

        private static Rect getFixedSizeWeedBoxBounds(Rect targetBounds, double w, double h)
        {
            var left = targetBounds.CenterPoint.X - w / 2;
            var top = targetBounds.CenterPoint.Y - h / 2;
            return new Rect(left, top, w, h);
        }

        private static Rect getOffsetWeedBoxBounds(Rect targetBounds, double spacing)
        {
            return targetBounds.Inflate(spacing);
        }

        /// <summary>
        /// Descends through nested groups and returns the bounds of each figure of each freeform; a
        /// non-group object that is not a freeform adds nothing.
        /// </summary>
        private static IEnumerable<Rect> getFigureBounds(IScanCanvasObject obj)
        {
            if (obj.IsGroup())
            {
                return obj.AsGroup().Items.Items.SelectMany(getFigureBounds);
            }
            else
            {
                var ff = obj.AsFreeForm();
                return ff == null ? Enumerable.Empty<Rect>() : ff.Figure.ActualFigures.Figures.Select(fig => fig.Bounds);
            }
        }

        /// <summary>
        /// 与えられたbounds領域をvとhの境界で再帰的に分割する
        /// </summary>
        /// <param name="bounds">対象になる矩形に囲まれるオブジェクト</param>
        /// <param name="entireBounds">分割の対象になる矩形</param>
        /// <param name="isHorizontal">横にのみ分割を行うかどうか</param>
        /// <param name="failed">前の分割が失敗したかどうか</param>
        private List<IFreeForm> partition(IList<Rect> bounds, Rect entireBounds, bool isHorizontal, bool failed = false)
        {

            Func<Rect, double> GetUpper = null;
            Func<Rect, double> GetLower = null;

            // Horizontal cuts compare top and bottom edges; vertical cuts compare left and right.
            if (isHorizontal)
            {
                GetLower = (Rect r) => r.Top;
                GetUpper = (Rect r) => r.Bottom;
            }
            else
            {
                GetLower = (Rect r) => r.Left;
                GetUpper = (Rect r) => r.Right;
            }

            //候補地点を列挙
            var candidates = new List<double>(
                bounds.SelectMany(b => new double[] { GetLower(b), GetUpper(b) }).OrderBy(p => p).Distinct());

            // Takes the midpoint of each pair of neighbouring distinct edges, so every gap along
            // the axis that no obstacle covers has one candidate inside it.
            var midpoints = candidates.Skip(1).Zip(candidates, (a, b) => (a + b) / 2);

            //overlaps being Emptyによる
            var partPos = midpoints.Where(p => !bounds.Any(b => GetLower(b) < p && p < GetUpper(b))).ToList();

            // With no gap in this direction, the other direction is tried once with failed set. If
            // that also finds none, the region gets no lines, which ends the recursion there.
            if (partPos.Count == 0)
            {
                if (failed)
                {
                    return new List<IFreeForm>();
                }
                return partition(bounds, entireBounds, !isHorizontal, true);
            }
            //分割する際に使うデータを構築

            var groupped = bounds.OrderBy(GetLower).GroupBy(b => partPos.FindLastIndex(p => p < GetLower(b)));

            //添字から実際の座標を取りだす
            Func<int, double> getPos = i => i >= 0 ? (i < partPos.Count ? partPos[i] : double.MaxValue) : double.MinValue;
            // Each cut becomes a line across the whole current region. Obstacles are grouped by
            // the index of the last cut below their lower edge, or −1 if none. getPos turns −1 and
            // partPos.Count into open ends, so each group recurses in the band between its
            // neighbouring cuts, with the direction flipped and failed reset. Union drops repeated
            // references.
            var dividingLines = partPos.Select(p => createWeedLine(entireBounds, p, isHorizontal)).ToList();

            //再帰的に処理
            return groupped.SelectMany(part => partition(part.ToList(), partRect(entireBounds, getPos(part.Key), getPos(part.Key + 1), isHorizontal), !isHorizontal))
                .Union(dividingLines).ToList();
        }

        /// <summary>
        /// Builds an unbounded band along the cut axis (a y band for horizontal, an x band for
        /// vertical) and intersects it with entire, so open ends at MinValue or MaxValue are
        /// clipped to the region. Example: key −1 with first cut 2.5 gives the part of entire with
        /// y below 2.5.
        /// </summary>
        private Rect partRect(Rect entire, double lower, double upper, bool isHorizontal)
        {
            Rect part;
            if (!isHorizontal)
            {
                part = new Rect()
                {
                    Left = lower,
                    Right = upper,
                    Top = double.MinValue,
                    Bottom = double.MaxValue
                };
            }
            else
            {
                part = new Rect()
                {
                    Left = double.MinValue,
                    Right = double.MaxValue,
                    Top = lower,
                    Bottom = upper
                };
            }
            return Rect.Intersect(entire, part);
        }
    }
}
