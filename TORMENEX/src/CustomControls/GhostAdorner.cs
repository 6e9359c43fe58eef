/*
 * Draws a copy of the element it adorns, painted with a VisualBrush into a rectangle of that
 * element's desired size at a fixed point in adorner coordinates.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TORMENEX.CustomControls;

public class GhostAdorner : Adorner
{
	public GhostAdorner(UIElement adornedElement)
		: base(adornedElement)
	{
	}

	protected override void OnRender(DrawingContext drawingContext)
	{
		// The rectangle starts at this fixed point instead of the origin, so the copy is drawn
		// away from the element itself.
		Point position = new Point(22000, 88);
		Rect renderArea = new Rect(position, this.AdornedElement.DesiredSize);
		// A VisualBrush reflects the element's current appearance, so each render shows it as it
		// looks at that moment.
		VisualBrush brush = new VisualBrush(this.AdornedElement);
		drawingContext.DrawRectangle(brush, null, renderArea);
	}
}
