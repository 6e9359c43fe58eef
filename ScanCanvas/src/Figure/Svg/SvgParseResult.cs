using ScanCanvas.Figure.Svg.PathData;

namespace ScanCanvas.Figure.Svg
{
    /// <summary>
    /// The path data read from an SVG document and how the reading went.
    /// </summary>
    public class SvgParseResult
    {
        /// <summary>
        /// Outcome of reading an SVG document.
        /// </summary>
        public enum SvgParseError
        {
            /// <summary>Read without problems.</summary>
            None,
            /// <summary>Some elements could not be read; the others were.</summary>
            TagWarn,
            /// <summary>Nothing could be read because of unreadable elements.</summary>
            TagError,
            /// <summary>The document holds no drawable element.</summary>
            NoElement,
            /// <summary>The text is not well-formed XML.</summary>
            XmlError,
        }

        /// <summary>Gets the path data read.</summary>
        public SvgPathDataList PathDataList { get; }

        /// <summary>Gets the outcome.</summary>
        public SvgParseError Error { get; }

        /// <summary>
        /// Creates the result.
        /// </summary>
        public SvgParseResult(SvgPathDataList pathDataList, SvgParseError error)
        {
            PathDataList = pathDataList;
            Error = error;
        }
    }
}
