/*
 * Bezier control line visual with a write-only IsVisible, selection state and a check for whether
 * it holds a given element point.
 */
namespace ScanCanvas.Selection
{
    public interface IUIFreeFormBezierControlLine
    {
        bool IsVisible { set; }

        void Update();

        void SetSelected(bool isSelected);

        bool HasPoint(IUIFreeFormElementPoint point);
    }
}
