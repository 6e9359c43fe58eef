/*
 * Draws one Rectangle over an adorned element to mark where a dragged item would go. The
 * rectangle's margin, height and brush are chosen once in the constructor from the context's
 * InsertionPosition. The adorner exposes the rectangle as its only visual child and measures and
 * arranges it to the adorner's size.
 */
using TORMENEX.Core.Interface;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// 挿入位置を表示させるためのUI.
    /// </summary>
    class InsertionAdorner : Adorner
    {
        private IInsertableItemContext itemContext;
        protected UIElement insertionRectangle;
        public InsertionAdorner(UIElement adornedElement, IInsertableItemContext itemContext) : base(adornedElement)
        {
            this.itemContext = itemContext;
            insertionRectangle = CreateInsertionRectangle(adornedElement);
        }

        /// <summary>
        /// d is the left inset and h the bar height. With integer h = 2, h / 2 is 1, so Top and
        /// Middle draw a 2-pixel bar from -1 to 1 across the top edge, and Bottom draws it across
        /// the bottom edge at Height - 1. Inside fills the full height with the translucent brush.
        /// Any other position leaves only the width set.
        /// </summary>
        private Rectangle CreateInsertionRectangle(UIElement adornedElement)
        {
            var d = 2;
            var h = 2;
            var orangeBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4C6AD9"));
            var blueBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#40C5CBF9"));
            var rectangle = new Rectangle()
            {
                Width = adornedElement.RenderSize.Width,
            };

            if(itemContext.InsertionPosition == InsertionPosition.Top || itemContext.InsertionPosition == InsertionPosition.Middle)
            {
                rectangle.Margin = new Thickness(d, -h / 2, 0, 0);
                rectangle.Height = h;
                rectangle.Fill = orangeBrush;
            }
            else if(itemContext.InsertionPosition == InsertionPosition.Bottom)
            {
                rectangle.Margin = new Thickness(d, adornedElement.RenderSize.Height - h / 2, 0, 0);
                rectangle.Height = h;
                rectangle.Fill = orangeBrush;
            }
            else if(itemContext.InsertionPosition == InsertionPosition.Inside)
            {
                rectangle.Margin = new Thickness(d, 0, 0, 0);
                rectangle.Height = adornedElement.RenderSize.Height;
                rectangle.Fill = blueBrush;
            }
            return rectangle;
        }

        protected override Visual GetVisualChild(int index) => insertionRectangle;

        protected override Size MeasureOverride(Size constraint)
        {
            insertionRectangle.Measure(constraint);
            return insertionRectangle.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            insertionRectangle.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override int VisualChildrenCount => 1;
    }
}
