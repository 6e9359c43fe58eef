/*
 * Carries the inheritable drawing and processing settings of an SVG element, where null in any
 * property means "not set here". Apply(XElement, defs) gathers values from a referenced
 * definition, the style attribute and plain attributes. It then merges them over the current
 * instance through the named-argument Apply, which returns a new object and keeps the current
 * value wherever an argument is null. ApplyUse instead fills unset properties in place, preferring
 * the use element over the parent. References of the form url(#id) are resolved against the
 * definition list through IsUrl, GetIdFromUrl and GetDefsValue.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.Transforms;

namespace ScanCanvas.Figure.Svg.DataTypes
{
  public class SvgElementProperty
  {
    /// <summary>
    /// All properties start as null so that Apply and ApplyUse can tell an unset value from an
    /// inherited one.
    /// </summary>
    public string? StrokeWidth { get; private set; } = null;
    public IPaint? Stroke { get; private set; } = null;
    public IPaint? Fill { get; private set; } = null;
    public string? StrokeDasharray { get; private set; } = null;
    public string? StoneSize { get; private set; } = null;
    public string? Piercing { get; private set; } = null;
    public string? CutDrawType { get; private set; } = null;
    public string? NeedAdjustPosition { get; private set; } = null;
    public string? LineType { get; private set; } = null;
    public string? Display { get; private set; } = null;

    public SvgElementProperty() { }
    public SvgElementProperty(string? strokeWidth, IPaint? stroke, IPaint? fill, string? strokeDasharray, string? stoneSize, string? piercing, string? cutDrawType, string? needAdjustPosition, string? lineType, string? display)
    {
      StrokeWidth = strokeWidth;
      Stroke = stroke;
      Fill = fill;
      StrokeDasharray = strokeDasharray;
      StoneSize = stoneSize;
      Piercing = piercing;
      CutDrawType = cutDrawType;
      NeedAdjustPosition = needAdjustPosition;
      LineType = lineType;
      Display = display;
    }

    /// <summary>
    /// Each argument replaces the current value only when it is non-null, e.g. a null fill keeps
    /// the existing Fill. Display is the exception: only the argument "none" overrides, so "inline"
    /// or null keeps the current Display and a hidden parent stays hidden.
    /// </summary>
    public SvgElementProperty Apply(string? strokeWidth, IPaint? stroke, IPaint? fill, string? strokeDasharray = null, string? stoneSize = null, string? piercing = null, string? cutDrawType = null, string? needAdjustPosition = null, string? lineType = null, string? display = null)
    {
      return new SvgElementProperty(
        strokeWidth: strokeWidth ?? StrokeWidth,
        stroke: stroke ?? Stroke,
        fill: fill ?? Fill,
        strokeDasharray: strokeDasharray ?? StrokeDasharray,
        stoneSize: stoneSize ?? StoneSize,
        piercing: piercing ?? Piercing,
        cutDrawType: cutDrawType ?? CutDrawType,
        needAdjustPosition: needAdjustPosition ?? NeedAdjustPosition,
        lineType: lineType ?? LineType,
        display: display == "none" ? display : Display
        );
    }

    /// <summary>
    /// Mutates this instance: only properties that are still null get filled, taking the use
    /// element's value first and the parent's second, so values already set on this element win.
    /// </summary>
    public void ApplyUse(SvgElementProperty parentProperty, SvgElementProperty useProperty)
    {
      if (StrokeWidth == null) { StrokeWidth = useProperty.StrokeWidth ?? parentProperty.StrokeWidth; }
      if (Stroke == null) { Stroke = useProperty.Stroke ?? parentProperty.Stroke; }
      if (Fill == null) { Fill = useProperty.Fill ?? parentProperty.Fill; }
      if (StrokeDasharray == null) { StrokeDasharray = useProperty.StrokeDasharray ?? parentProperty.StrokeDasharray; }
      if (StoneSize == null) { StoneSize = useProperty.StoneSize ?? parentProperty.StoneSize; }
      if (Piercing == null) { Piercing = useProperty.Piercing ?? parentProperty.Piercing; }
      if (CutDrawType == null) { CutDrawType = useProperty.CutDrawType ?? parentProperty.CutDrawType; }
      if (NeedAdjustPosition == null) { NeedAdjustPosition = useProperty.NeedAdjustPosition ?? parentProperty.NeedAdjustPosition; }
      if (LineType == null) { LineType = useProperty.LineType ?? parentProperty.LineType; }
      if (Display == null) { Display = useProperty.Display ?? parentProperty.Display; }
    }

    /// <summary>
    /// Merges another property set over this one with the same null-keeps-current and display rules
    /// as the named-argument overload.
    /// </summary>
    public SvgElementProperty Apply(SvgElementProperty elementProperty)
    {
      return Apply(
        strokeWidth: elementProperty.StrokeWidth,
        stroke: elementProperty.Stroke,
        fill: elementProperty.Fill,
        strokeDasharray: elementProperty.StrokeDasharray,
        stoneSize: elementProperty.StoneSize,
        piercing: elementProperty.Piercing,
        cutDrawType: elementProperty.CutDrawType,
        needAdjustPosition: elementProperty.NeedAdjustPosition,
        lineType: elementProperty.LineType,
        display: elementProperty.Display
        );
    }

    public SvgElementProperty Apply(XElement element, SvgDefinitionList defs)
    {
      // String locals start as "" rather than null; for strokeDasharray this empty value is what
      // triggers the attribute fallback further down.
      string? strokeDasharray = "";
      IPaint? fill = null;
      IPaint? stroke = null;
      string? stoneSize = "";
      string? piercing = "";
      string? cutDrawType = "";
      string? lineType = "";
      string? needAdjustPosition = "";
      string? display = "";

      // Definition Parameter中 (use要素で、urlが設定されていれば取得)
      string? xlinkHref = SvgXlinkHrefAttribute.GetValue(element);
      // A referenced definition supplies starting values for dash, fill and stroke, which the
      // style attribute and plain attributes below may override.
      if (xlinkHref != null && defs.Contains(xlinkHref))
      {
        strokeDasharray = defs.GetElement(xlinkHref)?.ElementProperty.StrokeDasharray ?? "";
        fill = SvgPaint.From(defs.GetElement(xlinkHref), "fill");
        stroke = SvgPaint.From(defs.GetElement(xlinkHref), "stroke");
      }
      // 要素でstyleが定義されていたとき
      if (element.Attribute("style") != null)
      {
        SvgStyleAttribute styleAttr = new SvgStyleAttribute(element.Attribute("style")!.Value);
        // StrokeDashの取得
        strokeDasharray = styleAttr.GetStrokeDasharray();
        // A url(#id) dash value is replaced by the referenced definition's own dash setting, or by
        // "" when the id is unknown.
        if (IsUrl(strokeDasharray))
        {
          strokeDasharray = GetDefsValue(GetIdFromUrl(strokeDasharray), defs)?.ElementProperty.StrokeDasharray ?? "";
        }
        // FillとStrokeの取得
        string? fillValue = styleAttr.GetFill();
        string? strokeValue = styleAttr.GetStroke();
        fill = GetPaint("fill", fillValue, defs);
        stroke = GetPaint("stroke", strokeValue, defs);
      }
      //strokeDasharrayがstyleで設定されていなかったとき、属性から取得
      if (strokeDasharray == "")
      {
        // When the attribute is also absent this becomes null, which Apply treats as keeping the
        // inherited dash.
        strokeDasharray = element.Attribute("stroke-dasharray")?.Value;
        if (IsUrl(strokeDasharray))
        {
          strokeDasharray = GetDefsValue(GetIdFromUrl(strokeDasharray!), defs)?.ElementProperty.StrokeDasharray ?? "";
        }
      }
      //FillとStrokeがstyleで設定されていなかったとき、属性から取得
      if (fill == null)
      {
        string? fillValue = element.Attribute("fill")?.Value;
        fill = GetPaint("fill", fillValue, defs);
      }
      if (stroke == null)
      {
        string? StrokeValue = element.Attribute("stroke")?.Value;
        stroke = GetPaint("stroke", StrokeValue, defs);
      }
      // fcmから出力されたデータの加工設定情報だった場合
      stoneSize = element.Attribute("ss")?.Value;
      // These processing attributes are read unconditionally; an absent attribute yields null, so
      // the value already on this instance survives the merge.
      piercing = element.Attribute("piercing")?.Value;
      cutDrawType = element.Attribute("fcm-line-type")?.Value;
      var fcmUseScan = element.Attribute("data-fcm-usescan")?.Value;
      needAdjustPosition = fcmUseScan;
      var fcmDashType = element.Attribute("data-fcm-dashtype")?.Value;
      lineType = fcmDashType;
      display = element.Attribute("display")?.Value;

      // The result is a new instance; this instance is not modified.
      return Apply(
        strokeWidth: element.Attribute("stroke-width")?.Value,
        stroke: stroke,
        fill: fill,
        strokeDasharray: strokeDasharray,
        stoneSize: stoneSize,
        piercing: piercing,
        cutDrawType: cutDrawType,
        needAdjustPosition: fcmUseScan,
        lineType: fcmDashType,
        display: display);
    }
    // <PatternのTransform属性があるすべての孫Elementに共通のTransformを入れるメソッド
    internal void ApplyPaintTransform(SvgTransformCollection transforms)
    {
      // Only the first entry of a pattern paint's transform list is replaced; non-pattern paints
      // and null paints are left as they are.
      if (Fill is SvgPatternPaint fillPattern)
      {
        fillPattern.Transform[0] = transforms;
      }
      if (Stroke is SvgPatternPaint strokePattern)
      {
        strokePattern.Transform[0] = transforms;
      }
    }

    /// <summary>
    /// Returns null when no value was given so the caller can fall back to another source; plain
    /// text becomes an SvgPaint, and url(#id) is resolved through the definition list.
    /// </summary>
    private static IPaint? GetPaint(string attr, string? value, SvgDefinitionList defs)
    {
      if (value == null) return null;
      if (!IsUrl(value)) return new SvgPaint(value);
      else return SvgPaint.From(GetDefsValue(GetIdFromUrl(value), defs), attr);
    }

    private static SvgVisualElement? GetDefsValue(string id, SvgDefinitionList defs)
    {
      // Ids are looked up with a leading "#", so a bare id from GetIdFromUrl such as "abc" is
      // checked as "#abc".
      if (!id.StartsWith("#")) id = "#" + id;
      if (!defs.Contains(id)) return null;
      return defs.GetElement(id);
    }

    private static bool IsUrl(string? value)
    {
      // The lowercased copy is used only for this test, so an id keeps its original case when it
      // is extracted later.
      if (string.IsNullOrEmpty(value)) return false;
      string tmp = value!.Trim().ToLower();
      return (tmp.StartsWith("url(#") && tmp.EndsWith(")"));
    }

    private static string GetIdFromUrl(string value)
    {
      string tmp = value.Trim();
      int startCharLength = "url(#".Length;
      int endCharLenght = ")".Length;
      // Drops the five-character prefix and the closing parenthesis: "url(#abc)" has length 9, so
      // Substring(5, 9 - 5 - 1) yields "abc".
      return tmp.Substring(startCharLength, tmp.Length - startCharLength - endCharLenght);
    }

    public SvgElementProperty Clone()
    {
      // Paint objects are not duplicated: the copy refers to the same Stroke and Fill instances,
      // so a change made through ApplyPaintTransform on either one shows in both.
      return new SvgElementProperty(StrokeWidth, Stroke, Fill, StrokeDasharray, StoneSize, Piercing, CutDrawType, NeedAdjustPosition, LineType, Display);
    }

    public void Assign(SvgElementProperty other)
    {
      // Unlike ApplyUse, this overwrites every property, including with null values taken from
      // other.
      StrokeWidth = other.StrokeWidth;
      Stroke = other.Stroke;
      Fill = other.Fill;
      StrokeDasharray = other.StrokeDasharray;
      StoneSize = other.StoneSize;
      Piercing = other.Piercing;
      CutDrawType = other.CutDrawType;
      NeedAdjustPosition = other.NeedAdjustPosition;
      LineType = other.LineType;
      Display = other.Display;
    }
  }
}
