/*
 * A paint backed by an SVG gradient; its flat Color is the color of the last stop, or 0xFF000000
 * when the gradient has no stops.
 */
namespace ScanCanvas.Figure.Paint {
  using System.Linq;
  using ScanCanvas.Figure.Svg.DocumentStructure;

  public class SvgGradientPaint : IPaint {
    public SvgGradientBase Gradient;
    public SvgGradientPaint(SvgGradientBase gradient) {
      this.Gradient = gradient;
    }

    public long Color => this.Gradient.Stops.LastOrDefault()?.Color
      ?? 0xFF000000L;

    public IPaint Parse(long defaultColor) => this;

    public override string ToString() {
      return this.Gradient.ToString();
    }
  }
}
