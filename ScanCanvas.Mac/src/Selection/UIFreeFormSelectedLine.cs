/*
 * Draws one segment of a free-form figure as a separate line, using the segment and figure the
 * base class keeps. The constructor makes the Line visible with BorderColor, BorderWidth and no
 * fill. InnerUpdate passes each geometry the base class computes straight to the line.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// PathSegment フォーカス時の線分をサポートするクラスです。
    /// </summary>
    public class UIFreeFormSelectedLine : UIBaseFreeFormSelectedLine, INativeShapeOwner
    {


        public Line Path { get; private set; }
        public object NativeShape
        {
            get
            {
                return Path;
            }
        }
        public UIFreeFormSelectedLine(Line path, ICanvasManager canvas, PathSegmentCollection figure, IFreeFormSegment segment) : base(canvas, figure, segment)
        {
            Path = path;
            Path.StrokeColor = BorderColor;
            Path.StrokeThickness = BorderWidth;
            Path.FillColor = 0;
            Path.Visible = true;
        }

        protected override void InnerUpdate(PathGeometry geometry)
        {
            Path.SetGeometryData(geometry);
        }
    }
}
