/*
 * Supplies the WPF-specific pieces to the shared free-form frame. Each Init override is a factory
 * that the base calls to create point markers, control lines, selected lines, element lines and
 * the add-point marker. Start, end and control points receive this frame, the free form and the
 * figure they belong to. A control line joins an existing end point to its control point.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public class UIFreeFormElementFrame : UIBaseFreeFormElementFrame
    {
        public UIFreeFormElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvas) : base(freeForm, canvas)
        {
        }

        protected override IUIFreeFormElementStartEndPoint InitStartEndPoint(PathSegmentCollection figure)
        {
            return new UIFreeFormElementStartEndPoint(this, FreeForm, figure);
        }

        protected override IUIFreeFormElementControlPoint InitControlPoint(PathSegmentCollection figure)
        {
            return new UIFreeFormElementControlPoint(this, FreeForm, figure);
        }

        protected override IUIFreeFormBezierControlLine InitControlLine(IUIFreeFormElementStartEndPoint end, IUIFreeFormElementControlPoint ctrl)
        {
            return new UIFreeFormBezierControlLine(end, ctrl);
        }

        protected override IUIFreeFormSelectedLine InitSelectedLine(PathSegmentCollection figure, IFreeFormSegment segment)
        {
            // If Canvas is null, the selected line is built with a null owner.
            return new UIFreeFormSelectedLine(Canvas?.Owner, figure, segment);
        }

        protected override UIBaseFreeFormElementLines InitElementLine()
        {
            return new UIFreeFormElementLines(this, FreeForm);
        }

        protected override UIBaseFreeFormElementAddPoint InitElementAddPoint()
        {
            return new UIFreeFormElementAddPoint();
        }
    }

}
