/*
 * Builds free-form canvas objects in two ways. An instance collects line, Bezier, circle and
 * rectangle segments into one segment chain, tracking a pen position, and `Build` turns them into
 * a path `FreeForm` or, for other figure types, an image `FreeForm`. The static methods import SVG
 * and DXF. SVG data is parsed into path, text, image and group items, and each is converted into a
 * canvas object while object-creation messages are suppressed. Imported SVG objects are rescaled
 * from pixels to 96-dpi sc units after their properties are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using ScanCanvas.Rhinestone;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Text;
using ScanCanvas.Canvas;
using ScanCanvas.Figure.FreeFormShapes;
using ScanCanvas.Figure.Dxf;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// フリーフォームの作成用のBuilderクラスです.
    /// </summary>
    /// <example>
    /// <code>
    /// var freeForm = new FreeFormBuilder(FigureType.path)
    ///    .AddStart(0, 10)
    ///    .AddLine(new DoublePoint(10, 10))
    ///    .AddBezier(15, 20, 30, 40, 35, 50)
    ///    .AddLine(new DoublePoint(50, 10))
    ///    .AddLine(new DoublePoint(50, -50))
    ///    .Build(manager);
    /// </code>
    /// </example>
    public class FreeFormBuilder
    {
        /// <summary>
        /// `startPoint` is the anchor for rectangles and is reset by `AddStart` and `AddCircle`.
        /// `endPoint` is where the next line, Bezier or circle begins.
        /// </summary>
        private DoublePoint startPoint, endPoint;
        /// <summary>
        /// The instance methods only ever write into `Figures[0]`, so every segment added through
        /// the builder lands in one collection.
        /// </summary>
        private PathSegmentCollections figures;
        private FigureType figureType;
        /// <summary>
        /// Read only by `Build` when `figureType` is not `path`.
        /// </summary>
        private string base64Image;

        /// <summary>
        /// 新しい FreeFormBuilder クラスのインスタンスを初期化します.
        /// </summary>
        /// <param name="figureType">作成する図形の種類</param>
        /// <param name="base64Image">画像データ(base64)</param>
        public FreeFormBuilder(FigureType figureType, string base64Image = "")
        {
            // Without a call to `AddStart`, the first segment begins at the default `DoublePoint`.
            startPoint = new DoublePoint();
            endPoint = startPoint;
            figures = new PathSegmentCollections();
            // One empty collection is seeded so that `Figures[0]` exists for the Add methods and
            // for the emptiness check in `Build`.
            figures.Figures.Add(new PathSegmentCollection());
            this.figureType = figureType;
            this.base64Image = base64Image;
        }

        /// <summary>
        /// 始点を追加します.
        /// </summary>
        /// <param name="pos">pos</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddStart(DoublePoint pos)
        {
            return AddStart(pos.X, pos.Y);
        }

        /// <summary>
        /// 直線を終点へ追加します.
        /// </summary>
        /// <param name="pos">pos</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddLine(DoublePoint pos)
        {
            return AddLine(pos.X, pos.Y);
        }

        /// <summary>
        /// 矩形を終点へ追加します.
        /// </summary>
        /// <param name="pos">pos</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddRectangle(DoublePoint pos)
        {
            return AddRectangle(pos.X, pos.Y);
        }

        /// <summary>
        /// 始点を追加します.
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddStart(double x, double y)
        {
            // Moves the pen without adding a segment. Earlier segments stay in the same
            // collection, so no new collection is opened.
            startPoint = new DoublePoint(x, y);
            endPoint = startPoint;

            return this;
        }

        /// <summary>
        /// 直線を終点へ追加します.
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddLine(double x, double y)
        {
            var pos = new DoublePoint(x, y);
            // Example: `AddStart(0, 10)` then `AddLine(10, 10)` adds `Line((0,10),(10,10))`, and
            // the next segment starts at (10,10).
            figures.Figures[0].Add(new Line(endPoint, pos));
            endPoint = pos;

            return this;
        }

        /// <summary>
        /// ベジェ曲線を終点へ追加します.
        /// </summary>
        /// <param name="cx1">制御点1のX座標</param>
        /// <param name="cy1">制御点1のY座標</param>
        /// <param name="cx2">制御点2のX座標</param>
        /// <param name="cy2">制御点2のY座標</param>
        /// <param name="x2">終点のX座標</param>
        /// <param name="y2">終点のY座標</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddBezier(double cx1, double cy1, double cx2, double cy2, double x2, double y2)
        {
            var pos = new DoublePoint(x2, y2);
            // The curve starts at the current end, bends through the two control points, and
            // leaves the pen at (x2, y2).
            figures.Figures[0].Add(new Bezier(endPoint, new DoublePoint(cx1, cy1), new DoublePoint(cx2, cy2), pos));
            endPoint = pos;

            return this;
        }

        /// <summary>
        /// 円を終点へ追加します.
        /// </summary>
        /// <param name="x2">終点のX座標</param>
        /// <param name="y2">終点のY座標</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddCircle(double x2, double y2)
        {
            // The circle is built from the current end and (x2, y2). The pen then jumps to the
            // rightmost x of the two points at their vertical midpoint. Example: end (0,0) and
            // argument (10,20) put both `startPoint` and `endPoint` at (10,10).
            figures.Figures[0].Add(FreeFormCircle.Create(endPoint.X, endPoint.Y, x2, y2));
            startPoint = new DoublePoint(Math.Max(endPoint.X, x2), (endPoint.Y + y2) / 2);
            endPoint = startPoint;

            return this;
        }

        /// <summary>
        /// 矩形を終点へ追加します.
        /// </summary>
        /// <param name="x2">終点のX座標</param>
        /// <param name="y2">終点のY座標</param>
        /// <returns>インスタンス</returns>
        public FreeFormBuilder AddRectangle(double x2, double y2)
        {
            // The rectangle spans `startPoint`, not `endPoint`, and the argument; the corners are
            // normalized with min/max. Example: `startPoint` (10,20) with argument (0,0) gives
            // x1=0, y1=0, _x2=10, _y2=20.
            double x1 = Math.Min(startPoint.X, x2);
            double y1 = Math.Min(startPoint.Y, y2);
            double _x2 = Math.Max(startPoint.X, x2);
            double _y2 = Math.Max(startPoint.Y, y2);

            // The four edges form a closed loop: from (_x2,_y2) to (x1,_y2), to (x1,y1), to
            // (_x2,y1), and back to (_x2,_y2).
            figures.Figures[0].Add(new Line[]
            {
                new Line(_x2, _y2, x1, _y2),
                new Line(x1, _y2, x1, y1),
                new Line(x1, y1, _x2, y1),
                new Line(_x2, y1, _x2, _y2),
            });
            // In the example, `startPoint` becomes (10,20), the corner where the loop begins.
            // `endPoint` becomes (10,0), the start of the last edge.
            startPoint = new DoublePoint(_x2, _y2);
            endPoint = new DoublePoint(_x2, y1);

            return this;
        }

        /// <summary>
        /// FreeFormオブジェクトを作成します.
        /// </summary>
        /// <param name="manager">マネージャー</param>
        /// <param name="needMessage">履歴管理フラグ(履歴を保存する場合はtrue)</param>
        /// <returns>FreeFormオブジェクト</returns>
        public IFreeForm Build(IManager manager, bool needMessage = true)
        {
            // Only the path type needs segments. The image type ignores the collected figures and
            // uses `base64Image` instead.
            if (figureType == FigureType.path && figures.Figures[0].Count == 0)
            {
                throw new ArgumentException($"直線・ベジェ曲線が登録されていません。");
            }

            return figureType == FigureType.path
                ? Create(manager, needMessage, figures)
                : Create(manager, needMessage, base64Image);
        }

        /// <summary>
        /// FreeFormオブジェクトを作成します.
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="figures">fiugres</param>
        /// <param name="needMessage">needMessage</param>
        /// <param name="freeFormType">freeFormType</param>
        /// <param name="stoneSize">stoneSize</param>
        /// <returns>FreeFormオブジェクト</returns>
        public static IFreeForm Build(IManager manager, PathSegmentCollections figures, bool needMessage = true, FreeFormType freeFormType = FreeFormType.FreeForm, int stoneSize = 0)
        {
            // The figures come from the caller here, so the outer list may be empty as well as its
            // first collection.
            if (figures.Figures.Count == 0 || figures.Figures[0].Count == 0)
            {
                throw new ArgumentException($"直線・ベジェ曲線が登録されていません。");
            }

            // Any `FreeFormType` other than `FreeForm` produces a `RhinestoneFreeForm` with
            // `stoneSize`.
            return freeFormType == FreeFormType.FreeForm
                ? Create(manager, needMessage, figures)
                : Create(manager, needMessage, figures, stoneSize);
        }

        /// <summary>
        /// SVGからFreeFormオブジェクトを作成します.
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="svg">svg</param>
        /// <param name="createGroup">createGroup</param>
        /// <param name="useViewBox">SVGのviewBoxをアートボードサイズとして使用する場合はtrue</param>
        /// <returns>作成された図形のリスト</returns>
        public static SvgBuildResult BuildFromSvg(IManager manager, string svg, bool createGroup = false, bool useViewBox = false)
        {
            // `ObjectCreate` messages are ignored while the whole import creates objects. The
            // `finally` block removes the ignore again even when parsing or creation throws.
            manager.MessageCenter.AddIgnore(MessageCommonTitle.ObjectCreate);
            try
            {
                var parsedSvg = SvgParser.ParseXml(svg, manager);
                var list = parsedSvg.PathDataList;
                if (!createGroup)
                {
                    // Without `createGroup`, `Ungroup` flattens the group items, so no group
                    // objects are built.
                    list = list.Ungroup();
                }
                var objects = CreateObjects(list, manager);
                // This runs after the objects are created and only raises the canvas flag. It
                // never clears it.
                SetNeedAdjustPositionIfNeeded(list, manager);
                if (useViewBox)
                {
                    // The artboard size comes from the parsed list, per the `useViewBox`
                    // parameter.
                    SetArtboardSize(manager, list.ArtboardSize);
                }
                // A parse error is returned alongside whatever objects were built rather than
                // thrown.
                return new SvgBuildResult(objects.ToArray(), parsedSvg.Error);
            }
            finally
            {
                manager.MessageCenter.RemoveIgnore(MessageCommonTitle.ObjectCreate);
            }
        }

        private static void SetArtboardSize(IManager manager, DoubleSize size)
        {
            // Both sides are converted from free-cut-area units to canvas units before the canvas
            // is switched to a `Free` mat.
            var width = CanvasSizeInfo.ConvertFreeCutAreaToCanvasArea(size.W);
            var height = CanvasSizeInfo.ConvertFreeCutAreaToCanvasArea(size.H);
            manager.SetCanvasType(CanvasMatType.Free, width, height);
        }

        /// <summary>
        /// DXFファイルからフリーフォームを作成します。
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="dxf">dxfファイルのバイト配列</param>
        /// <param name="getScale">スケールを取得する delegate</param>
        /// <returns>作成された図形のリスト</returns>
        public static SvgBuildResult BuildFromDxf(IManager manager, byte[] dxf, Func<double> getScale)
        {
            // The same message suppression as the SVG import wraps the DXF builder.
            manager.MessageCenter.AddIgnore(MessageCommonTitle.ObjectCreate);
            try
            {
                return FreeFormDxfBuilder.Build(manager, dxf, getScale);
            }
            finally
            {
                manager.MessageCenter.RemoveIgnore(MessageCommonTitle.ObjectCreate);
            }
        }

        private static void SetNeedAdjustPositionIfNeeded(IEnumerable<ISvgPathData> list, IManager manager)
        {
            if (AnyNeedAdjustPosition(list))
            {
                manager.CanvasManager.NeedAdjustPosition = true;
            }
        }

        private static bool AnyNeedAdjustPosition(IEnumerable<ISvgPathData> list)
        {
            // Recurses into groups, so a path at any depth that needs adjusting makes the result
            // true.
            return list.Any(data => (data is SvgPathData pathData && pathData.NeedAdjustPosition)
                || (data is SvgPathDataGroup groupData && AnyNeedAdjustPosition(groupData.Items)));
        }

        private static List<IScanCanvasObject> CreateObjects(IEnumerable<ISvgPathData> list, IManager manager)
        {
            // `OfType` drops the nulls `CreateObject` returns for unsupported items or text whose
            // geometry failed.
            return list.Select(data => CreateObject(data, manager)).OfType<IScanCanvasObject>().ToList();
        }

        /// <summary>
        /// Dispatches on the concrete item type. Groups recurse back through `CreateObjects`.
        /// </summary>
        private static IScanCanvasObject CreateObject(ISvgPathData data, IManager manager)
        {
            if (data is SvgTextData textData)
            {
                return CreateTextForm(textData, manager);
            }

            if (data is SvgPathData pathData)
            {
                return CreateFreeForm(pathData, manager);
            }

            if (data is SvgImageData imageData)
            {
                return CreateImageForm(imageData, manager);
            }

            if (data is SvgPathDataGroup groupData)
            {
                return CreateGroup(groupData, manager);
            }

            // Unrecognized items yield null and are filtered out by the caller.
            return null;
        }

        private static IGroup CreateGroup(SvgPathDataGroup svgPathDataGroup, IManager manager)
        {
            // The children are created first and then added to the new group in list order.
            var list = CreateObjects(svgPathDataGroup.Items, manager);
            var group = manager.GroupManager.Create("", true, true, GroupType.Asset);
            foreach (var item in list)
            {
                group.Add(item);
            }
            return group;
        }

        private static IFreeForm CreateFreeForm(SvgPathData data, IManager manager)
        {
            IFreeForm freeForm;
            var stoneSize = data.StoneSize;

            // A piercing element is forced to stone size "1", so it always becomes a rhinestone
            // form.
            if (data.Piercing == "true")
            {
                stoneSize = "1";
            }

            if (string.IsNullOrEmpty(stoneSize))
            {
                freeForm = FreeFormBuilder.Create(manager, true, data.Segments);
            }
            else
            {
                // `int.Parse` throws on a non-numeric stone size, which aborts the import.
                freeForm = FreeFormBuilder.Create(manager, true, data.Segments, int.Parse(stoneSize));
            }
            freeForm.FillColor = data.Fill.Color;
            freeForm.StrokeColor = data.Stroke.Color;
            freeForm.Fill = data.Fill;
            freeForm.SetStrokeThickness(data.StrokeThickness);
            // Pierce forms are always cut as perforating lines, overriding the SVG cut type.
            freeForm.LineProp.CutDraw = freeForm.IsPierce ? LineProperty.CutDrawType.Perforating : data.CutDrawType;
            freeForm.Visible = data.Visible;
            // An explicit line type wins. A dash array alone maps to `DashedLine3_1`.
            if (data.LineType.HasValue)
            {
                freeForm.LineProp.Line = data.LineType.Value;
            }
            else if (data.StrokeDasharray)
            {
                freeForm.LineProp.Line = LineProperty.LineType.DashedLine3_1;
            }
            // Scaling comes last, after every property is set.
            FreeFormPixelTo96DPISC(freeForm);

            return freeForm;
        }


        private static IFreeForm CreateImageForm(SvgImageData data, IManager manager)
        {
            // 画像データ追加
            var image = FreeFormBuilder.Create(manager, true, data.Base64Image);

            // width/height/x/yを設定
            var svgWidth = data.Width;
            var svgHeight = data.Height;
            // The image is first placed at the SVG x/y. All later alignment offsets are relative
            // to this position.
            image.Move(data.X, data.Y);
            
            // preserveAspectRatioに従ってイメージの移動・サイズ調整
            if (data.PreserveAspectRatio.Align == SvgAspectRatioType.None)
            {
                // 非等倍
                image.StretchBySize(svgWidth, svgHeight, PointPosition.TopLeft);
            }
            else
            {
                // 等倍
                var md = (svgWidth / image.Width);
                // If the option is not `Slice`, the smaller ratio fits the whole image inside the
                // box; `Slice` takes the larger ratio to cover it. Example: a 200x100 box with a
                // 50x50 image gives md=4 and sd=2, so a fit scales by 2 to 100x100.
                var sd = (svgHeight / image.Height);
                var scale = (data.PreserveAspectRatio.Option != SvgAspectRatioOptionType.Slice) ? Math.Min(md, sd) : Math.Max(md, sd);
                image.StretchBySize(image.Width * scale, image.Height * scale, PointPosition.TopLeft);
                double xd = 0, yd = 0;
                // `Max` aligns to the far edge, `Min` leaves the offset at 0, and anything else
                // centres. Continuing the example, a centred x gives xd=(200-100)/2=50.
                if (data.PreserveAspectRatio.XAlign == SvgAspectRatioAlignType.Max)
                {
                    xd = svgWidth - image.Width; // 右寄せ
                }
                else if (data.PreserveAspectRatio.XAlign != SvgAspectRatioAlignType.Min)
                {
                    xd = (svgWidth - image.Width) / 2; // 中央寄せ
                }
                if (data.PreserveAspectRatio.YAlign == SvgAspectRatioAlignType.Max)
                {
                    yd = svgHeight - image.Height; // 下寄せ
                }
                else if (data.PreserveAspectRatio.YAlign != SvgAspectRatioAlignType.Min)
                {
                    yd = (svgHeight - image.Height) / 2; // 中央寄せ
                }
                // `Meet` shifts the image by the offsets. Otherwise the image is clipped to the
                // box starting at (-xd, -yd). With slice in the example (scale 4, 200x200, centred
                // y), yd=-50, so the clip is (0, 50, 200, 100).
                if (data.PreserveAspectRatio.Option == SvgAspectRatioOptionType.Meet)
                {
                    image.MoveBy(xd, yd);
                }
                else
                {
                    image.Figure.ClipImage(-xd, -yd, svgWidth, svgHeight);
                }
            }

            // transform属性を適用
            var m = data.Transform;
            // The matrix elements are read column by column with the translation column last, and
            // applied straight to the figure.
            image.Figure.ApplyMatrixTransform(m[0, 0], m[1, 0], m[0, 1], m[1, 1], m[0, 2], m[1, 2]);
            (image as BaseFreeForm).ForceClearCache();

            image.LineProp.CutDraw = data.CutDrawType;
            image.Visible = data.Visible;
            FreeFormPixelTo96DPISC(image);
            return image;
        }

        private static IFreeForm CreateTextForm(SvgTextData data, IManager manager)
        {
            // Null means the text geometry could not be built, and the whole text element is
            // skipped.
            var segs = CreateSegments(manager, data.TextPath);
            if (segs == null)
            {
                return null;
            }

            var path = data.TextPath;
            var angle = path.Angle;
            var isNotZero = !Utils.IsEqual(angle, 0);

            // The glyph outlines are translated to the text position first, then transformed by
            // the path's matrix.
            segs.TransformBy(Matrix.Translate(path.X, path.Y));
            segs.TransformBy(path.Matrix);
            if (isNotZero)
            {
                // For a nonzero angle, the outlines are rotated back around their bounds centre.
                // The form is created unrotated and then given the angle through `Rotate` further
                // down.
                var center = segs.GetBounds().CenterPoint;
                segs.Rotate(-angle, center);
            }

            var p = new SvgPathData(segs, data.StrokeThickness, data.Stroke, data.Fill);
            var freeForm = SvgPathDataListToFreeForm(manager, p);

            // The text path is cloned for the new form, and its text is stored trimmed.
            var textPath = path.Clone(freeForm);
            textPath.Text = path.Text.Trim();
            freeForm.TextPath = textPath;
            freeForm.SetStrokeThickness(data.StrokeThickness);
            freeForm.LineProp.CutDraw = data.CutDrawType;
            freeForm.Visible = data.Visible;

            if (isNotZero)
            {
                // This re-applies the rotation removed above, so the form carries the angle
                // itself.
                freeForm.Rotate(angle);
            }
            FreeFormPixelTo96DPISC(freeForm);
            return freeForm;
        }

        /// <summary>
        /// SVG pathのd属性からFreeFormオブジェクトを生成します.
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="d">d</param>
        /// <param name="fill">fill</param>
        /// <param name="stroke">stroke</param>
        /// <param name="strokeWidth">strokeWidth</param>
        /// <returns>FreeFormオブジェクト</returns>
        public static IFreeForm BuildFromSvgPathData(IManager manager, string d, long fill, long stroke, int strokeWidth)
        {
            // Unlike the SVG import path, the result is not rescaled from pixels.
            var p = SvgParser.ParsePathDataDAttr(d, fill, stroke, strokeWidth);
            return SvgPathDataListToFreeForm(manager, p);
        }

        private static PathSegmentCollections CreateSegments(IManager manager, TextPath textPath)
        {
            // The font name is rewritten on the passed `TextPath` itself before the geometry is
            // created.
            textPath.FontName = Global.SvgFontCompatibilityConverter.Convert(textPath.FontName);
            try
            {
                var geometry = manager.TextGeometryCreator.CreateGeometryString(textPath, Global.WindowsDefaultTextBoxFont);
                if (geometry == null)
                {
                    return null;
                }

                // All figures of every geometry collection are flattened into one segment
                // collection.
                return new PathSegmentCollections(geometry.Figures.SelectMany(f => f.Figures));
            }
            catch (Exception)
            {
                // SVGインポート時のエラーは対象要素の除外で回避する。
                return null;
            }
        }

        /// <summary>
        /// Sets only colours and stroke thickness. Callers set visibility, cut type and anything
        /// else they need.
        /// </summary>
        private static IFreeForm SvgPathDataListToFreeForm(IManager manager, SvgPathData data)
        {
            var freeForm = FreeFormBuilder.Create(manager, true, data.Segments);
            freeForm.FillColor = data.Fill.Color;
            freeForm.StrokeColor = data.Stroke.Color;
            freeForm.SetStrokeThickness(data.StrokeThickness);

            return freeForm;
        }

        /// <summary>
        /// FreeFormオブジェクトを作成します.
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="needMessage">needMessage</param>
        /// <param name="figures">figures</param>
        /// <returns>FreeFormオブジェクト</returns>
        public static IFreeForm Create(IManager manager, bool needMessage, PathSegmentCollections figures)
        {
            return new FreeForm(manager, needMessage, figures);
        }

        /// <summary>
        /// FreeFormオブジェクトを作成します.
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="needMessage">needMessage</param>
        /// <param name="base64Image">base64Image</param>
        /// <returns>FreeFormオブジェクト</returns>
        public static IFreeForm Create(IManager manager, bool needMessage, string base64Image)
        {
            return new FreeForm(manager, needMessage, base64Image);
        }

        /// <summary>
        /// スパンコールのプロパティを持ったFreeFormオブジェクトを作成します.
        /// </summary>
        /// <param name="manager">manager</param>
        /// <param name="needMessage">needMessage</param>
        /// <param name="figures">figures</param>
        /// <param name="stoneSize">stoneSize</param>
        /// <returns>FreeFormオブジェクト</returns>
        public static IFreeForm Create(IManager manager, bool needMessage, PathSegmentCollections figures, int stoneSize)
        {
            // The stone size is passed straight to the rhinestone form.
            return new RhinestoneFreeForm(manager, needMessage, figures, stoneSize);
        }

        /// <summary>
        /// freeFormのスケール1Pixel→96dpiscに変換
        /// </summary>
        /// <param name="freeForm">フリーフォームオブジェクト</param>
        public static void FreeFormPixelTo96DPISC(IFreeForm freeForm)
        {
            // The factor is what one pixel equals in 96-dpi sc units.
            ScaleFreeForm(freeForm, UnitConverter.PixelToDPI96SC(1.0));
        }

        public static void ScaleFreeForm(IFreeForm freeForm, double scale)
        {
            // Position and size of the bounds are scaled by the same factor about the origin.
            // Example: scale 2 and bounds (5,5,10,20) give a move to (10,10) and a size of 20x40.
            // Moving first and then stretching from `TopLeft` keeps the new top-left corner.
            var bounds = freeForm.ObjFrame.Bounds;
            var x = bounds.X * scale;
            var y = bounds.Y * scale;
            var width = bounds.Width * scale;
            var height = bounds.Height * scale;
            freeForm.Move(x, y, UnitConverter.Unit.sc);
            freeForm.StretchBySize(width, height, PointPosition.TopLeft, UnitConverter.Unit.sc);
        }
    }
}
