/*
 * Canvas container contract for text editing. It creates and hides a text box, reports edit mode,
 * visibility, scale and the current TextPath, raises focus events, and turns text into geometry as
 * SVGText or a GlyphCollection.
 */
namespace ScanCanvas.Canvas
{
    using ScanCanvas.Structures;
    using ScanCanvas.Text;

    public interface ITextObjectCanvasContainer : IPanelWrapper, IViewWrapper
    {
        ITextBoxProperty TextBoxProperty { get; }

        bool IsEditMode { get; set; }

        bool IsCanvasEnable { get; set; }

        bool TextBoxVisibility { get; }

        TextPath TextPath { get; }

        double ScaleX { get; }

        double ScaleY { get; }

        event SCRoutedEventHandler GotFocus;

        event SCRoutedEventHandler LostFocus;

        void CreateTextBox(double x, double y);

        /// <summary>
        /// This overload starts the text box from an existing IFreeForm instead of a coordinate
        /// pair.
        /// </summary>
        void CreateTextBox(IFreeForm freeForm);

        SVGText GetGeometryString();

        /// <summary>
        /// This overload takes an explicit TextPath and returns a GlyphCollection rather than
        /// SVGText, with overlap exclusion chosen per call.
        /// </summary>
        GlyphCollection GetGeometryString(TextPath textPath, bool excludeOverlap);

        SVGText GetGeometryStringAndFontName(TextPath textPath);

        void HideTextBox();

        void OnSizeChanged();

        void Init();

        /// <summary>
        /// flipY defaults to false, so callers that omit it ask for the origin without flipping.
        /// </summary>
        DoublePoint CalcTextOrigin(TextPath textPath, bool flipY = false);
    }
}
