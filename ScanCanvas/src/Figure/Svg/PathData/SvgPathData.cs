/*
 * Holds the path data that SVG elements are reduced to, and the containers that nest it.
 * SvgPathDataContainer and SvgPathDataGroup mirror g elements. RemoveBlank removes empty figures
 * and empty items, and replaces a group of one item with that item. Ungroup then flattens the
 * groups depth-first into leaf data. SvgPathDataList is the top-level list: it carries the view
 * box and merges piercing paths into the path before them as they are added.
 */
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.BasicShapes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ScanCanvas.Figure.Svg.PathData
{
    /// <summary>
    /// SVGの一つの要素に含まれるパスデータ
    /// </summary>
    public class SvgPathData : AbstractSvgPathData
    {
        public PathSegmentCollections Segments { get; }

        public SvgPathData(PathSegmentCollections segments, int strokeThickness, IPaint stroke, IPaint fill, bool strokeDasharray = false,
            string ss = "", string piercing = "",
            LineProperty.CutDrawType cutDrawType = LineProperty.CutDrawType.Cut, bool needAdjustPosition = false,
            LineProperty.LineType? lineType = null, bool visible = true) : base(strokeThickness, stroke, fill, strokeDasharray, ss, piercing,
                cutDrawType, needAdjustPosition, lineType, visible)
        {
            this.Segments = segments;
        }

        public SvgPathData(PathSegmentCollections segments, SvgVisualElement el) : base(el)
        {
            this.Segments = segments;
        }

        public override ISvgPathData[] RemoveBlank()
        {
            // Figures whose Count is 0 are removed while walking backwards, so RemoveAt does not
            // shift indices still to be visited.
            PathSegmentCollections newSegments = new PathSegmentCollections(this.Segments.Figures);
            for (int i = newSegments.Count - 1; i >= 0; i--)
            {
                if (newSegments.Figures[i].Count == 0)
                {
                    newSegments.Figures.RemoveAt(i);
                }
            }
            // If every figure was empty, the path disappears from the result. Otherwise, a new
            // SvgPathData keeps all the other properties.
            if (newSegments.Count == 0)
            {
                return new ISvgPathData[0];
            }
            ISvgPathData[] data = new SvgPathData[] { new SvgPathData(newSegments, StrokeThickness, Stroke, Fill,
                StrokeDasharray, StoneSize, Piercing, CutDrawType,  NeedAdjustPosition, LineType, Visible )};
            return data;
        }

        public override string ToString()
        {
            // A null stroke or fill omits that attribute entirely; Parse below reads a missing one
            // back as null.
            string stroke = Stroke == null ? "" : string.Format(@"stroke=""{0}""", Stroke);
            // Stroke width is always written, since Parse requires it.
            string strokeWidth = string.Format(@"strokeWidth=""{0}""", StrokeThickness);
            string fill = Fill == null ? "" : string.Format(@"fill=""{0}""", Fill);
            return string.Format(@"<path {0} {1} {2} d=""{3}"" />", stroke, strokeWidth, fill, Segments);
        }
        /// <summary>
        /// Reads the attribute names ToString writes, including "strokeWidth" rather than the SVG
        /// "stroke-width"; a missing d or strokeWidth attribute throws.
        /// </summary>
        internal static SvgPathData Parse(XElement xml)
        {
            string data = xml.Attribute("d").Value;
            string stroke = xml.Attribute("stroke")?.Value;
            string fill = xml.Attribute("fill")?.Value;
            int strokeWidth = int.Parse(xml.Attribute("strokeWidth").Value);
            // The d data is parsed with an empty transform collection, so no transform is applied
            // to its points.
            var lines = SvgPathSegmentParser.Parse(data, new Transforms.SvgTransformCollection());
            return new SvgPathData(lines, strokeWidth, stroke == null ? null : SvgPaint.Parse(stroke),
                fill == null ? null : SvgPaint.Parse(fill));
        }
    }

    public class SvgPathDataContainer : ISvgPathData
    {
        public ISvgPathData[] Items { get; }

        public bool IsEmpty => this.Items.Length == 0;

        public SvgPathDataContainer(ISvgPathData[] items)
        {
            this.Items = items;
        }

        /// <summary>
        /// Collects each item's RemoveBlank results into one flat array, dropping items that return
        /// null or nothing.
        /// </summary>
        public virtual ISvgPathData[] RemoveBlank()
        {
            List<ISvgPathData> datas = new List<ISvgPathData>();
            foreach (var item in Items)
            {
                var data = item.RemoveBlank();
                if (data == null || data.Length == 0)
                {
                    continue;
                }
                datas.AddRange(data);
            }
            return datas.ToArray();
        }

        /// <summary>
        /// SvgPathDataContainer構造を深さ優先探索した結果に置き換える
        /// </summary>
        /// <returns>置き換えられたSvgPathDataContainer</returns>
        public ISvgPathData[] Ungroup()
        {
            // Blank items are removed first, so flattening never meets empty groups.
            ISvgPathData[] datas = RemoveBlank();
            if (datas == null || datas.Length == 0)
            {
                return new ISvgPathData[0];
            }
            // Leaf data is kept as it is, and group children are ungrouped recursively. Any other
            // container type in the result is not added.
            var result = new List<ISvgPathData>();
            foreach (var item in datas)
            {
                // AbstractSvgPathDataである場合はそのまま返す
                if (item is AbstractSvgPathData a)
                {
                    result.Add(item);
                }
                // 要素がGroupの場合は再帰処理
                else if (item is SvgPathDataGroup g)
                {
                    result.AddRange(g.Items.SelectMany(child => child.Ungroup()));
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>
    /// SVG内部のg要素を含んだSvgPathDataの容器
    /// </summary>
    public class SvgPathDataGroup : SvgPathDataContainer
    {
        public SvgPathDataGroup(ISvgPathData[] items) : base(items)
        {
        }

        /// <summary>
        /// For example, if only one of a group's three children is left after RemoveBlank, that
        /// child is returned alone, without the g wrapper.
        /// </summary>
        public override ISvgPathData[] RemoveBlank()
        {
            var items = base.RemoveBlank();
            switch (items.Length)
            {
                case 0:
                    return new ISvgPathData[0];
                case 1:
                    return new ISvgPathData[] { items[0] };
                default:
                    return new ISvgPathData[] { new SvgPathDataGroup(items) };
            }
        }

        public override string ToString()
        {
            return $@"<g>{string.Concat(this.Items)}</g>";
        }
    }

    /// <summary>
    /// SVG要素をFigureへの見通しを立てやすくするための最終地点
    /// </summary>
    public class SvgPathDataList : List<ISvgPathData>
    {
        /// <summary>
        /// Hides List.Add, so it runs only when called through an SvgPathDataList reference, and
        /// AddRange does not go through it. A path with Piercing "true" whose Segments.Count is 1
        /// has its figures appended to the last SvgPathData already in the list, which changes that
        /// earlier item. If there is no earlier path, it is added normally. Null is ignored.
        /// </summary>
        public new void Add(ISvgPathData data)
        {
            if (data is SvgPathData p && p.Piercing == "true" && p.Segments.Count == 1)
            {
                var preP = this.OfType<SvgPathData>().LastOrDefault();
                if (preP != null)
                {
                    preP.Segments.Figures.AddRange(p.Segments.Figures);
                    return;
                }
            }

            if (data != null)
            {
                base.Add(data);
            }
        }
        public ScanCanvas.Structures.Rect ViewBox;

        /// <summary>
        /// The view box size is converted from pixels by UnitConverter.PixelToSC.
        /// </summary>
        public ScanCanvas.Structures.DoubleSize ArtboardSize => Geometry.UnitConverter.PixelToSC(this.ViewBox.Size);

        /// <summary>
        /// SVGをFigureの表現にする前にUngroup処理を行い、再帰構造を取り払う
        /// </summary>
        /// <returns>SvgPathDataContainerがいないリスト</returns>
        public SvgPathDataList Ungroup()
        {
            // ViewBox is carried over, and items go in through AddRange, so the piercing merge in
            // Add is not applied again.
            var list = new SvgPathDataList();
            list.ViewBox = this.ViewBox;
            foreach (var item in this)
            {
                list.AddRange(item.Ungroup());
            }
            return list;
        }

        /// <summary>
        /// SvgPathDataListから空白データを削除
        /// </summary>
        public SvgPathDataList RemoveBlank()
        {
            // As in Ungroup, ViewBox is copied and AddRange bypasses the merge in Add.
            var list = new SvgPathDataList();
            list.ViewBox = this.ViewBox;
            foreach (var item in this)
            {
                var datas = item.RemoveBlank();
                if (datas == null || datas.Length == 0)
                {
                    continue;
                }
                list.AddRange(datas);
            }
            return list;
        }
    }
}
