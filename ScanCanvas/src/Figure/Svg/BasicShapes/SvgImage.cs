/*
 * Represents an embedded raster image, accepted only when its link holds base64 data of a listed
 * image type. ParseElement reads the link through SvgXlinkHrefAttribute, and CheckBase64
 * normalises it and strips the data prefix. Only then are position, size, aspect ratio and
 * transforms read. Parse hands the payload, rectangle, aspect setting and transform matrix to
 * SvgImageData instead of producing path segments, and Clone copies through the numeric
 * constructor.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.BasicShapes
{
  public class SvgImage : SvgVisualElement
  {
    public double X { get; private set; }

    public double Y { get; private set; }

    public double Width { get; private set; }

    public double Height { get; private set; }

    public string Base64Image { get; private set; }

    public SvgPreserveAspectRatio PreserveAspectRatio { get; private set; }

    public SvgImage(
      string x,
      string y,
      string width,
      string height,
      string base64image,
      string preserveAspectRatio,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.X = SvgUnitConverter.ConvertFrom(x).Value;
      this.Y = SvgUnitConverter.ConvertFrom(y).Value;
      // Width and height are stored as converted, with no clamping, unlike the radius rules of the
      // circle and ellipse.
      this.Width = SvgUnitConverter.ConvertFrom(width).Value;
      this.Height = SvgUnitConverter.ConvertFrom(height).Value;
      this.Base64Image = base64image;
      // The attribute string, which may be null, is turned into an aspect-ratio value by the
      // type's explicit conversion.
      this.PreserveAspectRatio = (SvgPreserveAspectRatio) preserveAspectRatio;
    }

    public SvgImage(
      double x,
      double y,
      double width,
      double height,
      string base64image,
      SvgPreserveAspectRatio preserveAspectRatio,
      SvgTransformCollection transforms,
      SvgElementProperty el)
      : base(el, transforms)
    {
      this.X = x;
      this.Y = y;
      this.Width = width;
      this.Height = height;
      this.Base64Image = base64image;
      this.PreserveAspectRatio = preserveAspectRatio;
    }

    public override ISvgPathData Parse()
    {
      return new SvgImageData(this.Base64Image, this.X, this.Y, this.Width, this.Height, this.PreserveAspectRatio, this.Transforms.Matrix, this);
    }

    public override SvgVisualElement Clone()
    {
      return new SvgImage(this.X, this.Y, this.Width, this.Height, this.Base64Image, this.PreserveAspectRatio, this.Transforms.Clone(), this.ElementProperty.Clone());
    }

    public static SvgImage ParseElement(
      XElement element,
      SvgElementProperty elementProperty,
      SvgTransformCollection transforms,
      SvgDefinitionList defs)
    {
      string base64image = SvgImage.CheckBase64(SvgXlinkHrefAttribute.GetValue(element));
      // A missing, empty or unrecognised link rejects the whole element before any other attribute
      // is read.
      if (base64image == null)
        return null;
      string x = element.Attribute("x")?.Value;
      string y = element.Attribute("y")?.Value;
      string width = element.Attribute("width")?.Value;
      string height = element.Attribute("height")?.Value;
      string preserveAspectRatio = element.Attribute("preserveAspectRatio")?.Value;
      SvgTransformCollection elTransform = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
      elTransform.AddToFirst(transforms);
      return new SvgImage(x, y, width, height, base64image, preserveAspectRatio, elTransform, elementProperty.Apply(element, defs));
    }

    private static string CheckBase64(string image)
    {
      if (string.IsNullOrEmpty(image))
        return null;
      // URL-safe base64 characters are mapped to the standard alphabet first, so a payload written
      // with '-' and '_' passes the prefix test in standard form.
      string normalized = image.Replace('-', '+').Replace('_', '/');
      string[] imageTypes = new string[5]
      {
        "image/png",
        "image/bmp",
        "image/jpeg",
        "image/gif",
        "image/tiff"
      };
      Func<string, string> toPrefix = type => "data:" + type + ";base64,";
      // Each type builds a prefix such as data:image/png;base64, and the first one the string
      // starts with wins. A data URI of any other type, or a plain file reference, yields null.
      foreach (string prefix in imageTypes.Select(toPrefix))
      {
        if (normalized.StartsWith(prefix))
          return normalized.Replace(prefix, string.Empty);
      }
      return null;
    }
  }
}
