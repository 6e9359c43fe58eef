namespace ScanCanvas.Figure.Svg.BasicShapes {
  using global::System.Xml.Linq;
  using ScanCanvas.Figure.Svg.DataTypes;
  using ScanCanvas.Figure.Svg.DocumentStructure;
  using ScanCanvas.Figure.Svg.PathData;
  using ScanCanvas.Figure.Svg.Transforms;
  using ScanCanvas.Structures;

  /// <summary>
  /// Rectangle element converted to a closed outline path; corner radii are clamped to half the
  /// width and height when parsed from text.
  /// </summary>
  public class SvgRectangle : SvgVisualElement {
    /// <summary>
    /// Gets the x-axis coordinate of the side of the rectangle which has
    /// the smaller x-axis coordinate value in the current user coordinate
    /// system. If the property is not specified, the effect is as if a
    /// value of "0" were specified.
    /// </summary>
    public double RectX { get; }

    /// <summary>
    /// Gets the y-axis coordinate of the side of the rectangle which has
    /// the smaller y-axis coordinate value in the current user coordinate
    /// system. If the property is not specified, the effect is as if a
    /// value of "0" were specified.
    /// </summary>
    public double RectY { get; }

    /// <summary>
    /// Gets the width of the rectangle
    /// </summary>
    public double RectWidth { get; }

    /// <summary>
    /// Gets the height of the rectangle.
    /// </summary>
    public double RectHeight { get; }

    /// <summary>
    /// Gets the x-axis radius of the rounded corners of the rectangle.
    /// </summary>
    public double CornerRadiusX { get; private set; }

    /// <summary>
    /// Gets the y-axis radius of the rounded corners of the rectangle.
    /// </summary>
    public double CornerRadiusY { get; private set; }

    public SvgRectangle(
      string x, string y,
      string width, string height,
      string rx, string ry,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms) {
      this.RectX = SvgUnitConverter.ConvertFrom(x).Value;
      this.RectY = SvgUnitConverter.ConvertFrom(y).Value;
      this.RectWidth = SvgUnitConverter.ConvertFrom(width).Value;
      this.RectHeight = SvgUnitConverter.ConvertFrom(height).Value;
      // Radii are resolved after the width and height are set, because the clamp reads RectWidth
      // and RectHeight.
      this.SetRxRy(rx, ry);
    }

    /// <summary>
    /// Takes values as given, with no clamping or defaulting of the radii; Clone relies on this to
    /// copy already resolved values.
    /// </summary>
    public SvgRectangle(
      double x, double y,
      double width, double height,
      double rx, double ry,
      SvgTransformCollection transforms,
      SvgElementProperty el) : base(el, transforms) {
      this.RectX = x;
      this.RectY = y;
      this.RectWidth = width;
      this.RectHeight = height;
      this.CornerRadiusX = rx;
      this.CornerRadiusY = ry;
    }

    private void SetRxRy(string rx, string ry) {
      //Validation
      if (rx == null) {
        rx = "";
      }
      if (ry == null) {
        ry = "";
      }
      // With neither radius given, the corners stay square (both radii zero).
      if (string.IsNullOrEmpty(rx) && string.IsNullOrEmpty(ry)) {
        this.CornerRadiusX = 0;
        this.CornerRadiusY = 0;
        return;
      }
      // A missing radius takes the value of the other one, so rx="4" alone gives 4 by 4 corners.
      if (string.IsNullOrEmpty(rx)) {
        rx = ry;
      }
      if (string.IsNullOrEmpty(ry)) {
        ry = rx;
      }
      var rxDouble = SvgUnitConverter.ConvertFrom(rx).Value;
      var ryDouble = SvgUnitConverter.ConvertFrom(ry).Value;
      // Each radius is clamped on its own axis, so a 10 by 6 rectangle with rx=ry=5 ends up with
      // rx=5 and ry=3.
      if (rxDouble > this.RectWidth / 2) {
        rxDouble = this.RectWidth / 2;
      }
      if (ryDouble > this.RectHeight / 2) {
        ryDouble = this.RectHeight / 2;
      }
      this.CornerRadiusX = rxDouble;
      this.CornerRadiusY = ryDouble;
    }

    public override ISvgPathData Parse() {
      return new SvgPathData(
        Parse(
        this.RectX, this.RectY,
        this.RectWidth, this.RectHeight,
        this.CornerRadiusX, this.CornerRadiusY,
        this.Transforms?.Matrix), this);
    }

    private static PathSegmentCollections Parse(double rectX, double rectY,
      double rectWidth, double rectHeight,
      double cornerRadiusX, double cornerRadiusY,
      MathNet.Numerics.LinearAlgebra.Matrix<double> matrix) {
      PathSegmentCollections segmentGroups = new PathSegmentCollections();
      // The rectangle is built in local coordinates first, then the element transform maps the
      // whole figure.
      segmentGroups.Figures.Add(ParseRect(rectX, rectY, rectWidth, rectHeight, cornerRadiusX, cornerRadiusY));
      if (matrix != null) {
        segmentGroups.TransformBy(matrix);
      }
      return segmentGroups;
    }

    private static PathSegmentCollection ParseRect(double x, double y, double width, double height, double rx, double ry) {
      // Only when both radii are zero is a plain rectangle emitted; a single zero radius still
      // goes through the arc path.
      if (rx == 0 && ry == 0) {
        return PathSegmentCollection.FromRect(new Rect(x, y, width, height), false);
      }
      PathSegmentCollection result = new PathSegmentCollection();
      // p0 to p3 are the arc centres inset by the radii, in the order top-left, top-right,
      // bottom-right, bottom-left.
      var p0 = new DoublePoint(x + rx, y + ry);
      var p1 = new DoublePoint(x + width - rx, y + ry);
      var p2 = new DoublePoint(x + width - rx, y + height - ry);
      var p3 = new DoublePoint(x + rx, y + height - ry);
      // Arcs and straight edges alternate in clockwise order, so each edge starts where the
      // previous arc ends; the last argument picks the corner quadrant.
      result.Add(ScanCanvas.Figure.FreeFormShapes.FreeFormCircle.CreateArc(p0.X, p0.Y, rx, ry, 0));
      result.Add(new Line(p0.X, y, p1.X, y));
      result.Add(ScanCanvas.Figure.FreeFormShapes.FreeFormCircle.CreateArc(p1.X, p1.Y, rx, ry, 1));
      result.Add(new Line(x + width, p1.Y, x + width, p2.Y));
      result.Add(ScanCanvas.Figure.FreeFormShapes.FreeFormCircle.CreateArc(p2.X, p2.Y, rx, ry, 2));
      result.Add(new Line(p2.X, y + height, p3.X, y + height));
      result.Add(ScanCanvas.Figure.FreeFormShapes.FreeFormCircle.CreateArc(p3.X, p3.Y, rx, ry, 3));
      result.Add(new Line(x, p3.Y, x, p0.Y));
      result.Close();
      return result;
    }

    public override SvgVisualElement Clone() {
      return new SvgRectangle(this.RectX, this.RectY,
        this.RectWidth, this.RectHeight,
        this.CornerRadiusX, this.CornerRadiusY,
        this.Transforms.Clone(),
        this.ElementProperty.Clone());
    }

    public static SvgRectangle ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs) {

      var x = element.Attribute("x")?.Value;
      var y = element.Attribute("y")?.Value;
      var width = element.Attribute("width")?.Value;
      var height = element.Attribute("height")?.Value;
      var rx = element.Attribute("rx")?.Value;
      var ry = element.Attribute("ry")?.Value;
      var transformsString = element.Attribute("transform")?.Value;
      var elTransform = SvgTransformConverter.ConvertFrom(transformsString);
      // Inherited transforms are placed ahead of the element's own transform.
      elTransform.AddToFirst(transforms);
      return new SvgRectangle(x, y, width, height, rx, ry, elTransform, elementProperty.Apply(element, defs));
    }
  }
}
