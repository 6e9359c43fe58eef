/*
 * Wraps a long color as a paint that converts implicitly from a long; Parse ignores the default
 * and returns this same instance.
 */
namespace ScanCanvas.Figure.Paint {
  using ScanCanvas.Misc;

  public class ColorPaint : IPaint {
    public long Color { get; }

    public ColorPaint(long color) {
      this.Color = color;
    }

    public static implicit operator ColorPaint(long value) {
      return new ColorPaint(value);
    }

    public override string ToString() {
      var c = new Color(this.Color);
      return c.ToString();
    }

    public IPaint Parse(long defaultColor) => this;
  }
}
