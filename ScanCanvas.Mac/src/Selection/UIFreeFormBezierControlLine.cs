/*
 * Draws the guide line from a start/end handle to its Bézier control handle on a Line shape. The
 * base class keeps the two points. Update copies their current positions into the line, and the
 * Stroke and IsVisible setters write straight to it.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の管理用線分です。
    /// </summary>
    public class UIFreeFormBezierControlLine : UIBaseFreeFormBezierControlLine, INativeShapeOwner
    {
        public Line Path { get; }
        public object NativeShape
        {
            get
            {
                return Path;
            }
        }

        public override bool IsVisible { set
            {
                Path.Visible = value;
            }
        }

        protected override long Stroke { set
            {
                Path.StrokeColor = value;
            }
        }

        /// <summary>
        /// Starts hidden, with a 1-point stroke in BorderColor.
        /// </summary>
        public UIFreeFormBezierControlLine(Line path, IUIFreeFormElementStartEndPoint point1, IUIFreeFormElementControlPoint point2) : base(point1, point2)
        {
            Path = path;
            Path.StrokeColor = BorderColor;
            Path.StrokeThickness = 1;
            Path.Visible = false;
        }

        public override void Update()
        {
            var point = point1.Point;
            var ctrl = point2.Point;
            Path.SetData(point.X, point.Y, ctrl.X, ctrl.Y);
        }
    }
}
