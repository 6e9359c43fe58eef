/*
 * Defines the two concrete handle kinds of a free-form edit frame and how each places its shape on
 * the current Point. A start/end handle is a 6×6 ellipse recentred on Point. A control handle is a
 * small rectangle whose corner is computed from Point. Both start unselected, with a
 * StrokeThicknessExpand of 10.
 */
using ScanCanvas.Figure;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の管理用始終点オブジェクトです。
    /// </summary>
    public class UIFreeFormElementStartEndPoint : UIFreeFormElementPoint, IUIFreeFormElementStartEndPoint
    {
        /// <summary>
        /// Gives the ellipse a 2-point stroke and a diameter of 2 + 4 = 6.
        /// </summary>
        const int BorderWidth = 2;
        const int BorderSize = 4;

        public UIFreeFormElementStartEndPoint(Ellipse path, UIFreeFormElementFrame elementFrame, IFreeForm form, PathSegmentCollection figure) : base(path, elementFrame, form, figure)
        {

            Path.StrokeThickness = BorderWidth;
            Path.StrokeThicknessExpand = 10;
            (Path as Ellipse).SetData(0, 0, BorderWidth + BorderSize, BorderWidth + BorderSize);

            NotSelected();
        }

        /// <summary>
        /// Only the centre moves; the size set in the constructor stays.
        /// </summary>
        public override void Update()
        {
            (Path as Ellipse).CenterPoint = Point;
        }

    }
	
    /// <summary>
    /// 自由形状の管理用制御点オブジェクトです。
    /// </summary>
    public class UIFreeFormElementControlPoint : UIFreeFormElementPoint, IUIFreeFormElementControlPoint
    {
        public const int BorderWidth = 1;
        public const int BorderSize = 4;

        /// <summary>
        /// Start/end handle linked to this control point; it can be set from outside.
        /// </summary>
        public IUIFreeFormElementStartEndPoint StartEndPoint { get; set; }

        public UIFreeFormElementControlPoint(Rectangle path, UIFreeFormElementFrame elementFrame, IFreeForm form, PathSegmentCollection figure) : base(path, elementFrame, form, figure)
        {
            Path.StrokeThickness = BorderWidth;
            Path.StrokeThicknessExpand = 10;
            (Path as Rectangle).SetData(0, 0, BorderSize + BorderWidth * 2, BorderSize + BorderWidth * 2);

            NotSelected();
        }

        /// <summary>
        /// Puts the top-left corner 2 points up and left of Point, with sides of 1 + 4 = 5. For
        /// Point (10, 10) the rectangle is (8, 8, 5, 5).
        /// </summary>
        public override void Update()
        {
            var center = Point;
            var radius = 3;
            var x = center.X - radius + 1;
            var y = center.Y - radius + 1;
            var width = BorderWidth + BorderSize;
            var height = BorderWidth + BorderSize;

            (Path as Rectangle).SetData(x, y, width, height);
        }
    }

}
