/*
 * Base for the highlight drawn over one selected segment of a free-form figure. Update rotates the
 * segment about the given centre and maps it into selection coordinates. It then hands a single
 * open figure to the subclass's InnerUpdate. SetSegmentType replaces the held segment with one of
 * another type taken from the figure.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseFreeFormSelectedLine : IUIFreeFormSelectedLine
    {
        protected static readonly long BorderColor = ElementLineColor.SELECTED_LINE;
        protected static readonly int BorderWidth = 1;

        public PathSegmentCollection Figure { get; }
        public IFreeFormSegment Segment { get; private set; }
        public ICanvasManager Canvas { get; }

        protected abstract void InnerUpdate(PathGeometry geometry);

        public UIBaseFreeFormSelectedLine(ICanvasManager canvas, PathSegmentCollection figure, IFreeFormSegment segment)
        {
            this.Canvas = canvas;
            Figure = figure;
            Segment = segment;
        }

        public void Update(DoublePoint centerPoint, double angle)
        {
            // When the canvas belongs to an ImageTraceManager, nothing is built or drawn.
            if (Canvas.Owner is ImageTraceManager)
                return;
            var geometry = new PathGeometry(new PathFigure[]{
                new PathFigure(new IFreeFormSegment[]{
                    Segment.Rotate(centerPoint, angle).Convert(Canvas.ConvertPointToSelect)
                }, false)
            });
            InnerUpdate(geometry);
        }

        public void SetSegmentType(FreeFormSegmentType freeFormSegmentType)
        {
            // The figure returns the replacement segment, which becomes the one every later Update
            // draws.
            Segment = Figure.SetSegmentType(Segment, freeFormSegmentType);
        }
    }
}
