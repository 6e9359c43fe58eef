/*
 * Models a numeric length paired with its unit and converts SVG text into it.
 * SvgUnitConverter.ConvertFrom turns one token such as "10pt" into an SvgUnit by matching a suffix
 * from UnitDict. SvgUnitCollectionConverter splits a list on commas and whitespace and converts
 * each token the same way. ToString reverses the mapping through the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace ScanCanvas.Figure.Svg.DataTypes
{
  /// <summary>
  /// Represents a value with its unit type in an SVG (example "10pt").
  /// </summary>
  public struct SvgUnit
  {
    /// <summary>
    /// Empty has the default type, the first enum member, and a zero value; None is an explicit
    /// "none" unit.
    /// </summary>
    public static readonly SvgUnit Empty = new SvgUnit(default(SvgUnitType), 0);
    public static readonly SvgUnit None = new SvgUnit(SvgUnitType.None, 0);

    private SvgUnitType _type;
    private double _value;
    /// <summary>
    /// IsEmpty is derived from the value alone: a unit with value 0 counts as empty whatever its
    /// type.
    /// </summary>
    private bool _isEmpty;

    public bool IsEmpty
    {
      get { return _isEmpty; }
    }

    public bool IsNone
    {
      get { return _type == SvgUnitType.None; }
    }

    /// <summary>
    /// Gets the value of the unit.
    /// </summary>
    public double Value
    {
      get { return _value; }
    }

    /// <summary>
    /// Gets the type of the unit.
    /// </summary>
    public SvgUnitType Type
    {
      get { return _type; }
    }

    /// <summary>
    /// A user value is read as a fraction, e.g. 0.5 becomes 50%; any other unit type throws.
    /// </summary>
    public SvgUnit ToPercentage()
    {
      switch (Type)
      {
        case SvgUnitType.Percentage:
          return this;
        case SvgUnitType.User:
          return new SvgUnit(SvgUnitType.Percentage, Value * 100);
        default:
          throw new NotSupportedException("Only user and percentage units can be converted to a percentage.");
      }
    }

    public override bool Equals(object? obj)
    {
      if (obj == null)
        return false;
      if (!(obj is SvgUnit))
        return false;
      SvgUnit b = (SvgUnit)obj;
      // Equality compares Value and Type only, and GetHashCode combines the same two fields so
      // that equal units hash alike.
      return b.Value == Value && b.Type == Type;
    }

    public static bool operator ==(SvgUnit a, SvgUnit b)
    {
      if (ReferenceEquals(a, b))
        return true;
      if ((object)a == null || (object)b == null)
        return false;
      return a.Equals(b);
    }

    public static bool operator !=(SvgUnit a, SvgUnit b)
    {
      return !(a == b);
    }

    public override int GetHashCode()
    {
      return Value.GetHashCode() ^ Type.GetHashCode();
    }

    public override string ToString()
    {
      // Invariant culture keeps a dot decimal, so 1.5 millimetres prints as "1.5mm" and a user
      // unit prints the bare number.
      string unit = SvgUnitConverter.UnitDict[Type];
      return Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + unit;
    }

    public static implicit operator SvgUnit(double value)
    {
      return new SvgUnit(value);
    }

    public SvgUnit(SvgUnitType type, double value)
    {
      this._type = type;
      this._value = value;
      this._isEmpty = this._value == 0f ? true : false;
    }
    public SvgUnit(double value)
    {
      this._value = value;
      this._type = SvgUnitType.User;
      this._isEmpty = this._value == 0f ? true : false;
    }
  }
  public class SvgUnitCollection : List<SvgUnit>
  {
  }

  internal sealed class SvgUnitCollectionConverter
  {
    private SvgUnitCollectionConverter()
    {
    }

    public static SvgUnitCollection ConvertFrom(string value)
    {
      if (string.IsNullOrEmpty(value))
        return new SvgUnitCollection();
      var split = value.Trim().Split(new[] { ',', ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
      var unitCollection = new SvgUnitCollection();
      foreach (var s in split)
      {
        var unit = SvgUnitConverter.ConvertFrom(s.Trim());
        // Tokens equal to "none" are dropped, while a token that is not a number with a known
        // suffix makes ConvertFrom throw, so one bad entry fails the whole list. For example, "10
        // 20,5px" yields 10, 20 and 5px.
        if (unit.IsNone == false)
          unitCollection.Add(unit);
      }

      return unitCollection;
    }
  }

  public sealed class SvgUnitConverter
  {
    internal static Dictionary<SvgUnitType, string> UnitDict = new Dictionary<SvgUnitType, string>()
    {
        { SvgUnitType.None, "none" },
        { SvgUnitType.User, "" },
        { SvgUnitType.Pixel, "px" },
        { SvgUnitType.Em, "em" },
        { SvgUnitType.Percentage, "%" },
        { SvgUnitType.Inch, "in" },
        { SvgUnitType.Centimeter, "cm" },
        { SvgUnitType.Millimeter, "mm" },
        { SvgUnitType.Pica, "pc" },
        { SvgUnitType.Point, "pt" },
    };

    private SvgUnitConverter()
    {
    }

    public static SvgUnit ConvertFrom(string unit)
    {
      if (unit == null)
        return new SvgUnit(SvgUnitType.User, 0);

      unit = unit.Trim().ToLowerInvariant();
      if (unit == "none")
        return SvgUnit.None;

      // The first two values as listed, "none" and the empty user suffix, are skipped because
      // every string ends with "", which would otherwise match first. The remaining suffixes are
      // tried in their listed order, so "12mm" finds "mm" and is cut to "12".
      var type = UnitDict.Values.Skip(2).FirstOrDefault(u => unit.Trim().ToLowerInvariant().EndsWith(u));
      if (type != null)
        unit = unit.Substring(0, unit.LastIndexOf(type));
      double value = 0.0f;
      // A number with no recognised suffix, such as "7", becomes a user unit; unparsable text like
      // "10xx" throws FormatException.
      if (!double.TryParse(unit, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
        throw new FormatException(
            "Unit is in an invalid format '" + unit + "'.");
      if (type == null)
        return new SvgUnit(value);
      // Suffixes are unique, so searching the dictionary by value recovers the unit type.
      return new SvgUnit(UnitDict.FirstOrDefault(u => u.Value == type).Key, value);
    }
  }
}
