/*
 * Turns an SVG document into a list of path data by walking the root's children in up to three
 * passes that share one parser instance. The first pass records every xlink href value and stores
 * elements found inside defs in a shared definitions list. The second runs only when some
 * references remain listed as unresolved, and registers matching elements found anywhere in the
 * tree. The third builds the visual elements and appends their paths to the output. Exceptions and
 * unsupported tags set an error flag that the static entry point turns into a result code and an
 * optional message.
 */
using System;
using ScanCanvas.Figure.Svg.BasicShapes;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;


namespace ScanCanvas.Figure.Svg
{
    public sealed class SvgParser
    {
        /// <summary>
        /// Default namespace of the root, set before any pass; ParseTag combines it with each tag
        /// name, so elements outside it fall through to the generic container branch.
        /// </summary>
        XNamespace xmlNamespace;

        /// <summary>
        /// defsタグ内のタグをパースしている場合は 0 より大きくなる
        /// </summary>
        int inDefs = 0;
        /// <summary>
        /// defs内の要素をパースしているか？
        /// </summary>
        bool IsInDefs
        {
            get
            {
                return inDefs > 0;
            }
        }
        /// <summary>
        /// defs内の要素のパースを開始 (入れ子のdefsに対応)
        /// </summary>
        void BeginDefs()
        {
            inDefs++;
        }
        /// <summary>
        /// defs内の要素のパースを終了 (入れ子のdefsに対応)
        /// </summary>
        void EndDefs()
        {
            // The guard keeps the depth from going below zero, so IsInDefs stays false outside
            // defs even if EndDefs runs without a matching BeginDefs.
            if (inDefs > 0)
            {
                inDefs--;
            }
        }

        /// <summary>
        /// Output of the third pass; only AddPathDataList appends to it, and ParseXml(XDocument)
        /// sets its ViewBox and removes blanks before returning it.
        /// </summary>
        private SvgPathDataList pathDataList = new SvgPathDataList();
        /// <summary>
        /// Shared by all passes and handed to every element parser; filled by AddDefs in the first
        /// pass and by AddTagInDefs in the second.
        /// </summary>
        private SvgDefinitionList defs = new SvgDefinitionList();
        HashSet<string> xlinkHrefId = new HashSet<string>();
        /// <summary>
        /// References still to resolve in the second pass; AddTagInDefs matches them against '#'
        /// plus an element id and removes each match, so one reference registers one element.
        /// </summary>
        HashSet<string> notFoundId = new HashSet<string>();
        /// <summary>
        /// Set by ParseAllTags on any exception from a top-level element, and by ParseTag for a
        /// symbol element or a text element that yields null.
        /// </summary>
        bool hasError = false;
        /// <summary>
        /// True when ParseXml(string) gets no manager; then any element whose thumbnail attribute
        /// is "none" is skipped together with its children.
        /// </summary>
        bool thumnbailMode = false;

        private SvgParser()
        {
        }

        /// <summary>
        /// Selects the per-element work of a pass; None builds elements without touching defs, the
        /// href set or the output.
        /// </summary>
        enum ParseTask
        {
            None,
            ParseDefs,
            FindId,
            parseTags,
        }

        /// <summary>
        /// Only XmlException is caught. The checks run in order: an empty result with errors is
        /// TagError, empty without errors is NoElement, non-empty with errors is TagWarn, otherwise
        /// None. On XmlException the empty list created first is returned.
        /// </summary>
        public static SvgParseResult ParseXml(string xml, IManager manager = null)
        {
            SvgPathDataList pd = new SvgPathDataList();
            var ret = SvgParseResult.SvgParseError.None;
            try
            {
                var p = new SvgParser()
                {
                    thumnbailMode = manager == null,
                };

                using (var reader = new System.IO.StringReader(xml))
                {
                    // DTD declarations are processed, but with a null resolver no external
                    // resources are loaded while reading.
                    var sett = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                    var doc = XDocument.Load(XmlReader.Create(reader, sett));

                    pd = p.ParseXml(doc);
                }
                if (pd.Count == 0 && p.hasError)
                {
                    manager?.MessageCenter.Send(new SvgParserMessage_TagError());
                    ret = SvgParseResult.SvgParseError.TagError;
                }
                else if (pd.Count == 0 && !p.hasError)
                {
                    manager?.MessageCenter.Send(new SvgParserMessage_NoElement());
                    ret = SvgParseResult.SvgParseError.NoElement;
                }
                else if (p.hasError)
                {
                    manager?.MessageCenter.Send(new SvgParserMessage_TagWarn());
                    ret = SvgParseResult.SvgParseError.TagWarn;
                }
            }
            catch (XmlException)
            {
                manager?.MessageCenter.Send(new SvgParserMessage_XmlError());
                ret = SvgParseResult.SvgParseError.XmlError;
            }
            return new SvgParseResult(pd, ret);
        }

        /// <summary>
        /// Looks only at comment nodes directly under the document, not inside elements, and
        /// returns an empty string when there is none, so SvgScaleRatio can call Contains on it.
        /// </summary>
        private static string GetCommentNodeValue(XDocument doc)
        {
            var comment = doc.Nodes().FirstOrDefault(node => node.NodeType == XmlNodeType.Comment) as XComment;
            return comment?.Value ?? "";
        }

        /// <summary>
        /// Each viewBox component wins when the attribute parses; otherwise x, y, width and height
        /// are used. For viewBox "0 0 200 100" the result is (0, 0, 200, 100) whatever width and
        /// height say.
        /// </summary>
        public static Rect GetViewBox(XElement xml)
        {
            var viewBox = SvgViewBox.Parse(xml.Attribute("viewBox")?.Value.Trim());
            var elementX = SvgUnitConverter.ConvertFrom(xml.Attribute("x")?.Value);
            var elementY = SvgUnitConverter.ConvertFrom(xml.Attribute("y")?.Value);
            var width = SvgUnitConverter.ConvertFrom(xml.Attribute("width")?.Value);
            var height = SvgUnitConverter.ConvertFrom(xml.Attribute("height")?.Value);
            return new Rect(
                viewBox?.MinX ?? elementX.Value,
                viewBox?.MinY ?? elementY.Value,
                viewBox?.Width ?? width.Value,
                viewBox?.Height ?? height.Value);
        }

        public SvgPathDataList ParseXml(XDocument doc)
        {
            this.xmlNamespace = doc.Root.GetDefaultNamespace();
            var commentNode = GetCommentNodeValue(doc);

            var transformCollection = new SvgTransformCollection();
            // Adds at most one scale transform; it scales the view box and is copied into the
            // second and third passes, while the first pass starts from an empty collection.
            ParseSvgElement(doc.Root, transformCollection, commentNode);

            pathDataList.ViewBox = GetViewBox(doc.Root).TransformBy(transformCollection.Matrix);

            var fisrtProp = new SvgElementProperty();
            var fisrtTrans = new SvgTransformCollection();
            ParseAllTags(doc, fisrtProp, fisrtTrans, ParseTask.ParseDefs);

            // The values defs.GetIdNotContains returns for the collected hrefs become notFoundId,
            // and the second pass runs only when there is at least one.
            var el = defs.GetIdNotContains(xlinkHrefId).ToList();
            if (el.Count > 0)
            {
                notFoundId = new HashSet<string>(el);
                var secondProp = new SvgElementProperty();
                var secondTrans = new SvgTransformCollection();
                secondTrans.AddRange(transformCollection);
                ParseAllTags(doc, secondProp, secondTrans, ParseTask.FindId);
            }

            var thirdEl = new SvgElementProperty();
            var thirdTrans = new SvgTransformCollection();
            thirdTrans.AddRange(transformCollection);
            // Third pass: builds every top-level element with the scaled transforms and adds its
            // path data; defs children are not entered here, so they produce no output.
            ParseAllTags(doc, thirdEl, thirdTrans, ParseTask.parseTags);

            return pathDataList.RemoveBlank();
        }

        private void ParseAllTags(
            XDocument doc,
            SvgElementProperty elProp,
            SvgTransformCollection transforms,
            ParseTask parseTask)
        {
            // Each top-level element is tried on its own, so one failing element sets hasError
            // while its siblings are still parsed.
            foreach (var element in doc.Root.Elements())
            {
                try
                {
                    ParseElement(element, elProp, transforms, parseTask);
                }
                catch (Exception)
                {
                    hasError = true;
                }
            }
        }

        /// <summary>
        /// viwebox属性をパース
        /// </summary>
        /// <param name="svg"><svg>タグのXML要素</param>
        private static void ParseSvgElement(XElement svg, SvgTransformCollection transforms, string commentNode)
        {
            var ratio = SvgScaleRatio.GetScaleRatio(svg, commentNode);
            if (ratio != 1)
            {
                transforms.Add(new SvgScale(ratio));
            }
        }

        public static SvgPathDataList ParsePathData(string pathData)
        {
            return ParsePathData(pathData, new SvgDefinitionList());
        }

        public static SvgPathDataList ParsePathData(string pathData, SvgDefinitionList defs)
        {
            // The string must hold one XML element; it is built as a path with no inherited
            // properties or transforms, and its data, with blanks removed, is copied into a new
            // list that stays empty when nothing is parsed.
            var x = XElement.Parse(pathData);
            var tag = SvgPath.ParseElement(
                x,
                new SvgElementProperty(),
                new SvgTransformCollection(),
                defs);

            var ret = new SvgPathDataList();
            var pd = tag.Parse().RemoveBlank();
            if (pd != null) ret.AddRange(pd);
            return ret;
        }

        /// <summary>
        /// パスデータの文字列からPathSegmentCollectionsに変換する。
        /// KiCadの外部図形用。
        /// </summary>
        /// <param name="d">SVGのpath要素のd属性</param>
        /// <returns>変換されたPathSegmentCollections</returns>
        public static PathSegmentCollections ParsePathDataDAttr(string d)
        {
            // A null transform collection makes SvgPathSegmentParser skip the transform step.
            return SvgPathSegmentParser.Parse(d, null);
        }

        public static SvgPathData ParsePathDataDAttr(string d, long fill, long stroke, int strokeWidth)
        {
            // Stroke width and the two colour values come from the caller; every other argument is
            // a fixed constant.
            return new SvgPathData(
                SvgPathSegmentParser.Parse(d, new SvgTransformCollection()),
                strokeWidth,
                new ColorPaint(stroke),
                new ColorPaint(fill),
                false,
                "",
                "",
                LineProperty.CutDrawType.Cut,
                false,
                null,
                true);
        }

        /// <summary>
        /// 図形の要素をパースする
        /// </summary>
        /// <param name="element">作図のエレメント</param>
        /// <param name="elementProperty">親のSVGの要素にめぐらされたプロパティ</param>
        /// <param name="transforms">親のSVGの要素にかかっているトランスフォームのリスト</param>
        private void ParseElement(
            XElement element,
            SvgElementProperty elementProperty,
            SvgTransformCollection transforms,
            ParseTask parseTask)
        {
            // In the FindId pass ParseTag has already tried AddTagInDefs for this element, so the
            // later call finds the id removed and does nothing if the first one registered it.
            var tag = ParseTag( element, elementProperty, transforms, parseTask);
            if (tag != null)
            {
                switch (parseTask)
                {
                    case ParseTask.None:
                        break;

                    case ParseTask.ParseDefs:
                        AddDefs(element, tag);
                        break;

                    case ParseTask.FindId:
                        AddTagInDefs(element, elementProperty, transforms, tag);
                        break;

                    default:
                        AddPathDataList(tag);
                        break;
                }
            }
        }

        private void ParseDefsTag(
            XElement element,
            SvgElementProperty elementProperty,
            SvgTransformCollection transforms,
            ParseTask parseTask)
        {
            // The depth is raised for the children and restored in finally, so an exception from a
            // child, swallowed by ParseAllTags, cannot leave later elements counted as inside
            // defs. Children go through ParseElement, so AddDefs stores each one.
            BeginDefs();
            try
            {
                foreach (var childElement in element.Elements())
                {
                    ParseElement(childElement, elementProperty, transforms, parseTask);
                }
            }
            finally
            {
                EndDefs();
            }
        }

        private bool AddTagInDefs(
            XElement element,
            SvgElementProperty elementProperty,
            SvgTransformCollection transforms,
            SvgVisualElement tag)
        {
            // Registers the element only if '#' plus its id is still pending. Example: with
            // notFoundId {"#a"}, an element with id "a" is stored and "#a" removed, so a later
            // element with the same id is ignored.
            var href = element.Attribute("id")?.Value;
            if (string.IsNullOrEmpty(href) || !notFoundId.Contains("#" + href))
            {
                return false;
            }
            if (tag == null)
            {
                // Called from ParseTag with no tag built yet, so one is built with ParseTask.None,
                // which keeps its children from re-entering the FindId bookkeeping.
                tag = ParseTag(element, elementProperty, transforms, ParseTask.None);
            }
            if (tag != null)
            {
                // The tag's transform list is emptied before storing, so the definition holds no
                // transforms from where it was found.
                tag.Transforms.Clear();
                defs.Add(element, tag);
                notFoundId.Remove("#" + href);
                return true;
            }
            return false;
        }

        private SvgVisualElement ParseTag(XElement element, SvgElementProperty elementProperty, SvgTransformCollection transforms, ParseTask parseTask)
        {
            // This bookkeeping happens before the tag is built, so it runs for every element
            // reached, including nested ones and ones later skipped in thumbnail mode.
            switch (parseTask)
            {
                case ParseTask.ParseDefs:
                    var h = SvgXlinkHrefAttribute.GetValue(element);
                    if (h != null)
                    {
                        xlinkHrefId.Add(h);
                    }
                    break;

                case ParseTask.FindId:
                    AddTagInDefs(element, elementProperty, transforms, null);
                    break;
                default:
                    break;
            }

            if (thumnbailMode)
            {
                if (element.Attribute("thumbnail")?.Value == "none")
                {
                    return null;
                }
            }

            // Lowercasing lets mixed-case names such as linearGradient match the lowercase names
            // below; the string is converted to an XName for each comparison.
            var elementName = element.Name.ToString().ToLower();
            if (elementName == xmlNamespace + "path")
            {
                return SvgPath.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "circle")
            {
                return SvgCircle.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "line")
            {
                return SvgLine.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "polyline")
            {
                return SvgPolyline.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "polygon")
            {
                return SvgPolygon.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "rect")
            {
                return SvgRectangle.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "ellipse")
            {
                return SvgEllipse.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "image")
            {
                return SvgImage.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "g")
            {
                return ParseGroupElementTag(element, elementProperty, transforms, defs, parseTask, "g");
            }
            else if (elementName == xmlNamespace + "pattern")
            {
                return ParseGroupElementTag(element, elementProperty, transforms, defs, parseTask, "pattern");
            }
            else if (elementName == xmlNamespace + "use")
            {
                return SvgUse.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "text")
            {
                var text = SvgText.ParseElement(element, elementProperty, transforms, defs);
                if (text == null)
                {
                    hasError = true;
                    return null;
                }
                return text;
            }
            else if (elementName == xmlNamespace + "symbol")
            {
                // 参照タグ（KiCad）未対応
                hasError = true;
                return null;
            }
            else if (elementName == xmlNamespace + "defs")
            {
                // Children of defs are visited only in the first pass; in later passes a defs
                // element yields nothing.
                if (parseTask == ParseTask.ParseDefs)
                {
                    ParseDefsTag(element, elementProperty, transforms, parseTask);
                }
                return null;
            }
            else if (elementName == xmlNamespace + "lineargradient")
            {
                return SvgLinearGradient.ParseElement(element, elementProperty, transforms, defs);
            }
            else if (elementName == xmlNamespace + "radialgradient")
            {
                return SvgRadialGradient.ParseElement(element, elementProperty, transforms, defs);
            }
            else
            {
                // Any other element, including unknown tags and ones outside the root namespace,
                // becomes a plain container so its children are still parsed.
                return ParseGroupElementTag(element, elementProperty, transforms, defs, parseTask);
            }
        }

        private SvgContainer ParseGroupElementTag(
            XElement element,
            SvgElementProperty elementProperty,
            SvgTransformCollection transforms,
            SvgDefinitionList defs,
            ParseTask parseTask,
            string type = "")
        {
            // Children inherit properties merged by Apply, and a transform list with the parent
            // transforms placed ahead of this element's own transform attribute.
            SvgElementProperty childrenProperty = elementProperty.Apply(element, defs);
            var childrenTransforms = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
            childrenTransforms.AddToFirst(transforms);

            SvgContainer groupTag;
            switch (type)
            {
                case "g":
                    groupTag = new SvgGroup(childrenTransforms, childrenProperty);
                    break;

                case "pattern":
                    groupTag = SvgPattern.ParseElement(element, childrenTransforms, childrenProperty);
                    break;

                default:
                    groupTag = new SvgContainer(childrenTransforms, childrenProperty);
                    break;
            }

            // Children go through ParseTag rather than ParseElement, so they join this container
            // instead of reaching defs or the output on their own; null results are left out.
            foreach (var childElement in element.Elements())
            {
                var visualElement = ParseTag(childElement, childrenProperty, childrenTransforms, parseTask);
                if (visualElement != null)
                {
                    groupTag.TagList.Add(visualElement);
                }
            }

            return groupTag;
        }

        private void AddPathDataList(SvgVisualElement tag)
        {
            if (IsInDefs)
            {
                return;
            }

            var pd = tag.Parse();
            if (pd != null)
            {
                pathDataList.Add(pd);
            }
        }

        private void AddDefs(XElement element, SvgVisualElement tag)
        {
            if (!IsInDefs)
            {
                return;
            }

            defs.Add(element, tag);
        }
    }
}
