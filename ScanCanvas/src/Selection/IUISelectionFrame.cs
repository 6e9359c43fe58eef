/*
 * Selection frame visual around a RotatedRect. It has separate visibility switches for points, X,
 * Y and XY points, the move area, the rotation point and the path-fitting point, plus size limits.
 */
namespace ScanCanvas.Selection
{
    using ScanCanvas.Figure;
    using ScanCanvas.Structures;

    public interface IUISelectionFrame
    {
        RotatedRect RotatedRect { get; }

        void Remove();

        void Update();

        bool PointIsVisible { get; set; }

        bool XPointIsVisible { get; set; }

        bool YPointIsVisible { get; set; }

        bool XYPointIsVisible { get; set; }

        bool MoveAreaIsVisible { get; set; }

        bool RotationPointIsVisible { get; set; }

        bool PathFittingPointIsVisible { get; set; }

        bool IsLimitedSize { get; set; }

        /// <summary>
        /// RangeOfMaxSize is a DoubleRange, while RangeOfMinSize is a DoubleSize.
        /// </summary>
        DoubleRange RangeOfMaxSize { get; set; }

        DoubleSize RangeOfMinSize { get; set; }

        void Hide();

        /// <summary>
        /// lineOnly has no default, so every Show call must choose it.
        /// </summary>
        void Show(bool lineOnly);
    }
}
