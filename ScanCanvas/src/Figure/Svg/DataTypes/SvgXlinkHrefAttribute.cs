/*
 * Reads an element's href attribute, falling back to the XLink-namespaced href when the plain one
 * is absent.
 */
using System.Xml.Linq;

namespace ScanCanvas.Figure.Svg.DataTypes
{
  public static class SvgXlinkHrefAttribute
  {
    public static string? GetValue(XElement element)
    {
      XNamespace xLink = "http://www.w3.org/1999/xlink";
      return element.Attribute("href")?.Value ??
        element.Attribute(xLink + "href")?.Value;
    }
  }
}
