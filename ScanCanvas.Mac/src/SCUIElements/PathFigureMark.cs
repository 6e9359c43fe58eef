/*
 * Provides the concrete handle shapes that BasePathFigureMark places while a path is being edited.
 * Vertices are MARK_SIZE ellipses, the snap indicator is a SNAPPED_MARK_SIZE rectangle, control
 * points are 6x6 rectangles, and connectors are Line shapes at ZIndex -1. Each shape is wrapped in
 * a Canvas.ShapeWrapper for the base class to manage.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Geometry;
using ScanCanvas.Selection;

namespace ScanCanvas.SCUIElements
{
    using NSBezierPath = AppKit.NSBezierPath;
    using CGPoint = CoreGraphics.CGPoint;
    using CGRect = CoreGraphics.CGRect;

    public class PathFigureMark : BasePathFigureMark
    {
        protected override int MARK_SIZE
        {
            get
            {
                return 6;
            }
        }

        protected override int SNAPPED_MARK_SIZE
        {
            get
            {
                return 8;
            }
        }

        public PathFigureMark(IManager manager) : base(manager) { }

        // 頂点マークを生成するメソッド
        protected override IShapeWrapper CreatePoint(long strokeColor)
        {
            var point = new Ellipse() { Width = MARK_SIZE, Height = MARK_SIZE, StrokeColor = strokeColor, FillColor = 0xFF00FFFF, StrokeThickness = 2 };
            return new Canvas.ShapeWrapper(point);
        }
        protected override IShapeWrapper CreateSnapped()
        {
            var rect = new Rectangle() { Width = SNAPPED_MARK_SIZE, Height = SNAPPED_MARK_SIZE, StrokeColor = 0x800000FF, FillColor = 0x200000FF, StrokeThickness = 1 };
            return new Canvas.ShapeWrapper(rect);
        }
        protected override IShapeWrapper CreateControlPoint()
        {
            // The size is written as 6 directly rather than taken from MARK_SIZE, so changing
            // MARK_SIZE does not resize control points.
            var point = new Rectangle() { Width = 6, Height = 6, StrokeColor = 0xFF0000FF, FillColor = 0xFFFFFFFF, StrokeThickness = 1 };
            return new Canvas.ShapeWrapper(point);
        }
        protected override IShapeWrapper CreateConnector()
        {
            var line = new Line()
            {
                StrokeColor = 0x80000000,
                FillColor = 0x00000000,
                StrokeThickness = 1,
                ZIndex = -1
            };

            return new Canvas.ShapeWrapper(line);
        }
        protected override void SetConnectorPos(IShapeWrapper connector, double x, double y, double cx, double cy)
        {
            // Unwraps the native shape; if the connector is not a Line, the call does nothing,
            // otherwise the segment runs from (x, y) to (cx, cy).
            var line = (connector as INativeShapeOwner).NativeShape as Line;
            if (line != null) line.SetData(x, y, cx, cy);
        }
    }
}
