using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas
{
    /// <summary>
    /// Typing and editing of text objects on the canvas, and fitting text to a path.
    /// </summary>
    public interface ITextObjectCanvasManager
    {
        bool IsEditMode { get; }

        FontInfo FontInfo { get; set; }

        double FontSize { get; set; }

        /// <summary>
        /// The text object being edited, or null.
        /// </summary>
        IFreeForm FreeForm { get; }

        double LetterSpacing { get; set; }

        UnitConverter.Unit LetterSpacingUnit { get; set; }

        bool IsWaitingState { get; }

        GlyphCollection GetGeometryString(TextPath textPath, bool excludeOverlap = false);

        SVGText GetGeometryStringAndFontName(TextPath textPath);

        void BeginTextEditMode();

        void EndTextEditMode();

        void CanvasMouseUp(object sender, SCMouseEventArgs e);

        void Edit(IFreeForm freeForm);

        void EndTextEdit();

        bool ExistTextObject(object sender, SCMouseEventArgs e);

        void FittingToPath(PathFittingGroup group);

        DoublePoint CalcTextObjectOffset(TextPath oldTextPath, TextPath newTextPath);

        void AdjustTextFreeFormOrigin(TextPath oldTextPath, RotatedRect oldBounds, IFreeForm freeForm);
    }
}
