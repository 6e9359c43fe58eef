/*
 * Supplies the WPF shapes that BasePathFigureMark uses for path editing marks: an ellipse per
 * point, a square for a snapped position, a smaller square per control point and a line per
 * connector. Each one has hit testing turned off, so the marks never take mouse input meant for
 * the canvas beneath.
 */
using ScanCanvas.Selection;
using ScanCanvas.Canvas;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace ScanCanvas.SCUIElements
{
    public class PathFigureMark : BasePathFigureMark
    {
        public PathFigureMark(IManager manager) : base(manager) { }

        protected override IShapeWrapper CreatePoint(long strokeColor)
        {
            // Only the point mark takes a caller-chosen stroke colour; its size comes from
            // MARK_SIZE.
            return new ShapeWrapper(new Ellipse()
            {
                Width = MARK_SIZE,
                Height = MARK_SIZE,
                Stroke = strokeColor.ToBrush(),
                Fill = 0xFF00FFFFL.ToBrush(),
                StrokeThickness = 2,
                IsHitTestVisible = false
            });
        }

        protected override IShapeWrapper CreateSnapped()
        {
            return new ShapeWrapper(new Rectangle()
            {
                Width = SNAPPED_MARK_SIZE,
                Height = SNAPPED_MARK_SIZE,
                Stroke = 0x800000FFL.ToBrush(),
                Fill = 0x200000FFL.ToBrush(),
                StrokeThickness = 1,
                IsHitTestVisible = false
            });
        }

        protected override IShapeWrapper CreateControlPoint()
        {
            return new ShapeWrapper(new Rectangle()
            {
                Width = 6,
                Height = 6,
                Stroke = 0xFF0000FFL.ToBrush(),
                Fill = 0xFFFFFFFFL.ToBrush(),
                StrokeThickness = 1,
                IsHitTestVisible = false
            });
        }

        protected override IShapeWrapper CreateConnector()
        {
            Line line = new Line()
            {
                Stroke = 0x80000000L.ToBrush(),
                Fill = null,
                StrokeThickness = 1,
                IsHitTestVisible = false
            };

            // A z-index of -1 puts connector lines behind marks in the same panel that keep the
            // default of 0.
            Panel.SetZIndex(line, -1);
            return new ShapeWrapper(line);
        }

        protected override void SetConnectorPos(IShapeWrapper connector, double x, double y, double cx, double cy)
        {
            // Connectors not backed by a Line are left unchanged.
            if (connector.NativeShape is Line line)
            {
                line.X1 = x;
                line.Y1 = y;
                line.X2 = cx;
                line.Y2 = cy;
            }
        }
    }
}
