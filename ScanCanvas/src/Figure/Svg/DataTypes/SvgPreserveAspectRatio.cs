using System;

namespace ScanCanvas.Figure.Svg.DataTypes
{
  /// <summary>
  /// Represents the "preserveAspectRatio" SVG file value from https://www.w3.org/TR/SVG/coords.html#PreserveAspectRatioAttribute.
  /// preserveAspectRatio = [defer] <align> [<meetOrSlice>]
  /// </summary>
  public class SvgPreserveAspectRatio
  {
    private SvgAspectRatioType align = SvgAspectRatioType.XMidYMid;
    private SvgAspectRatioOptionType option;

    /// <summary>
    /// Gets the align part of the SVG aspect ratio value (separated by space from option)
    /// </summary>
    public SvgAspectRatioType Align => align;

    /// <summary>
    /// Gets the X part of the align value.
    /// </summary>
    public SvgAspectRatioAlignType XAlign => (SvgAspectRatioAlignType)((int)align % 3);

    /// <summary>
    /// Gets the Y part of the align value.
    /// </summary>
    public SvgAspectRatioAlignType YAlign => (SvgAspectRatioAlignType)((int)align / 3);

    /// <summary>
    /// Gets the option part of the SVG aspect ratio value (separated by space from align).
    /// </summary>
    public SvgAspectRatioOptionType Option => option;

    /// <summary>
    /// An empty or null value falls through to the default pair XMidYMid Meet.
    /// </summary>
    public SvgPreserveAspectRatio(string? value)
    {
      value = (value ?? "").Trim();
      string[] strs = value.Split(new char[] { ' ' }, 2);
      // Handles align and option written without a space: "noneslice" splits after 4 characters,
      // "xMidYMidslice" after 8, the length of every other align name.
      if (strs.Length == 1)
      {
        if (value.StartsWith("none", StringComparison.OrdinalIgnoreCase) && strs[0].Length > 4)
        {
          strs = new string[2] { value.Substring(0, 4), value.Substring(4) };
        }
        else if (strs[0].Length > 8)
        {
          strs = new string[2] { value.Substring(0, 8), value.Substring(8) };
        }
      }

      // If either part fails to parse, both fall back to XMidYMid Meet. With one part, option
      // stays at its default.
      if (!Enum.TryParse(strs[0], true, out align) || !(strs.Length <= 1 || Enum.TryParse(strs[1], true, out option)))
      {
        align = SvgAspectRatioType.XMidYMid;
        option = SvgAspectRatioOptionType.Meet;
      }
    }

    public static implicit operator SvgPreserveAspectRatio(string value)
    {
      return new SvgPreserveAspectRatio(value);
    }

    public override string ToString()
    {
      return $"{Align} {Option}";
    }
  }
}
