/*
 * Recognises CSS-style rgb() and rgba() colour functions, in integer or percentage form with comma
 * or space separators, and turns them into a packed ARGB long. IsFunction only tests whether any
 * of the eight patterns matches. Parse picks the first family whose patterns match, and the
 * matching Parse*Version method then tries the comma pattern and, failing that, the space pattern
 * to pull out the captured components. Components are clamped by TryParseInt or TryParseDouble and
 * packed by ConvertColor. The patterns are not anchored, so a function embedded in longer text
 * still matches.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ScanCanvas.Figure.Svg.Color
{
  public static class Rgb
  {
    /// <summary>
    /// Integer forms capture only digit runs, so signs, decimals and percent signs never match
    /// them; the percentage and alpha captures accept any mix of digits and dots.
    /// </summary>
    private const string PatternIntComma = @"rgb\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)";
    private const string PatternIntSpace = @"rgb\(\s*(\d+)\s+(\d+)\s+(\d+)\s*\)";
    private const string PatternIntAlphaComma = @"rgba\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\,\s*([\d\.]+)\s*\)";
    private const string PatternIntAlphaSpace = @"rgba\(\s*(\d+)\s+(\d+)\s+(\d+)\s+([\d\.]+)\s*\)";

    private const string PatternPercentComma = @"rgb\(\s*([\d\.]+)\s*\%\s*,\s*([\d\.]+)\s*\%\s*,\s*([\d\.]+)\s*\%\s*\)";
    private const string PatternPercentSpace = @"rgb\(\s*([\d\.]+)\s*\%\s+([\d\.]+)\s*\%\s+([\d\.]+)\s*\%\s*\)";
    private const string PatternPercentAlphaComma = @"rgba\(\s*([\d\.]+)\s*\%\s*,\s*([\d\.]+)\s*\%\s*,\s*([\d\.]+)\s*\%\s*,\s*([\d\.]+)\s*\)";
    private const string PatternPercentAlphaSpace = @"rgba\(\s*([\d\.]+)\s*\%\s+([\d\.]+)\s*\%\s+([\d\.]+)\s*\%\s*([\d\.]+)\s*\)";

    public static bool IsFunction(string value)
    {
      // Trimming and lowercasing make the check case-insensitive, so "RGB(1,2,3)" is accepted; the
      // rgb\( patterns cannot match rgba( text because the a sits before the parenthesis.
      string data = value.Trim().ToLower();
      return IsFunctionIntegerCommaVersion(data)
          || IsFunctionIntegerSpaceVersion(data)
          || IsFunctionPercentCommaVersion(data)
          || IsFunctionPercentSpaceVersion(data)
          || IsFunctionIntegerAlphaCommaVersion(data)
          || IsFunctionIntegerAlphaSpaceVersion(data)
          || IsFunctionPercentAlphaCommaVersion(data)
          || IsFunctionPercentAlphaSpaceVersion(data)
          ? true : false;
    }

    private static bool IsFunctionIntegerCommaVersion(string value)
    {
      return Regex.IsMatch(value, PatternIntComma);
    }

    private static bool IsFunctionIntegerSpaceVersion(string value)
    {
      return Regex.IsMatch(value, PatternIntSpace);
    }

    private static bool IsFunctionIntegerAlphaCommaVersion(string value)
    {
      return Regex.IsMatch(value, PatternIntAlphaComma);
    }

    private static bool IsFunctionIntegerAlphaSpaceVersion(string value)
    {
      return Regex.IsMatch(value, PatternIntAlphaSpace);
    }

    private static bool IsFunctionPercentCommaVersion(string value)
    {
      return Regex.IsMatch(value, PatternPercentComma);
    }

    private static bool IsFunctionPercentSpaceVersion(string value)
    {
      return Regex.IsMatch(value, PatternPercentSpace);
    }

    private static bool IsFunctionPercentAlphaCommaVersion(string value)
    {
      return Regex.IsMatch(value, PatternPercentAlphaComma);
    }

    private static bool IsFunctionPercentAlphaSpaceVersion(string value)
    {
      return Regex.IsMatch(value, PatternPercentAlphaSpace);
    }


    /// <summary>
    /// On success the packed colour is written to result and true is returned; when no pattern
    /// matches, result is left untouched and false is returned. Integer families are tested first,
    /// and percentage strings cannot match them because of their % signs.
    /// </summary>
    public static bool Parse(string value, ref long result)
    {
      string data = value.Trim().ToLower();
      if (IsFunctionIntegerCommaVersion(data) || IsFunctionIntegerSpaceVersion(data))
        return ParseIntegerVersion(data, ref result);
      else if (IsFunctionIntegerAlphaCommaVersion(data) || IsFunctionIntegerAlphaSpaceVersion(data))
        return ParseIntegerAlphaVersion(data, ref result);
      else if (IsFunctionPercentCommaVersion(data) || IsFunctionPercentSpaceVersion(data))
        return ParsePercentVersion(data, ref result);
      else if (IsFunctionPercentAlphaCommaVersion(data) || IsFunctionPercentAlphaSpaceVersion(data))
        return ParsePercentAlphaVersion(data, ref result);
      return false;
    }

    /// <summary>
    /// Out-of-range numbers are clamped, e.g. "300" becomes 255; text that int.TryParse rejects
    /// yields defaultValue instead.
    /// </summary>
    private static byte TryParseInt(string value, byte defaultValue, byte min, byte max)
    {
      if (!int.TryParse(value, out int result))
        return defaultValue;
      if (min > result)
        result = min;
      if (max < result)
        result = max;
      return (byte)result;
    }

    /// <summary>
    /// Packs the components as 0xAARRGGBB with the alpha byte fixed at 0xff, e.g. (255, 0, 0) gives
    /// 0xFFFF0000; an alpha of exactly 0 is the one case that returns 0 instead. Callers pass
    /// components within 0..255, so the shifted bytes never overlap.
    /// </summary>
    private static long ConvertColor(long r, long g, long b, double a = 1.0)
    {
      if (a == 0)
        return 0L;
      return 0xff000000 | r << 16 | g << 8 | b;
    }

    private static bool ParseIntegerVersion(string value, ref long result)
    {
      // The comma pattern is tried first, then the space pattern; Parse routes here only after one
      // of the two has matched.
      var match = Regex.Match(value, PatternIntComma);
      if (!match.Success)
      {
        match = Regex.Match(value, PatternIntSpace);
        if (!match.Success)
          return false;
      }
      byte r = TryParseInt(match.Groups[1].Value, 0, 0, 255);
      byte g = TryParseInt(match.Groups[2].Value, 0, 0, 255);
      byte b = TryParseInt(match.Groups[3].Value, 0, 0, 255);
      result = ConvertColor(r, g, b, 1);
      return true;
    }

    private static bool ParseIntegerAlphaVersion(string value, ref long result)
    {
      var match = Regex.Match(value, PatternIntAlphaComma);
      if (!match.Success)
      {
        match = Regex.Match(value, PatternIntAlphaSpace);
        if (!match.Success)
          return false;
      }
      byte r = TryParseInt(match.Groups[1].Value, 0, 0, 255);
      byte g = TryParseInt(match.Groups[2].Value, 0, 0, 255);
      byte b = TryParseInt(match.Groups[3].Value, 0, 0, 255);
      // A malformed alpha such as "1.2.3" falls back to 1.0, and values above 1 are clamped to 1.
      double a = TryParseDouble(match.Groups[4].Value, 1.0, 0.0, 1.0);
      result = ConvertColor(r, g, b, a);
      return true;
    }

    private static double TryParseDouble(string value, double defaultValue, double min, double max)
    {
      // Invariant culture keeps the dot as the decimal separator whatever the machine's locale;
      // unparsable text returns defaultValue before any clamping.
      if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
        return defaultValue;
      if (min > result)
        result = min;
      if (max < result)
        result = max;
      return result;
    }

    private static bool ParsePercentVersion(string value, ref long result)
    {
      var match = Regex.Match(value, PatternPercentComma);
      if (!match.Success)
      {
        match = Regex.Match(value, PatternPercentSpace);
        if (!match.Success)
          return false;
      }
      double r0 = TryParseDouble(match.Groups[1].Value, 0.0, 0.0, 100.0);
      double g0 = TryParseDouble(match.Groups[2].Value, 0.0, 0.0, 100.0);
      double b0 = TryParseDouble(match.Groups[3].Value, 0.0, 0.0, 100.0);

      // Percentages map onto 0..255 with Math.Round's default to-even rounding, e.g. 50% gives
      // 127.5, which rounds to 128; the earlier clamp keeps 100% at 255.
      long r1 = (long)Math.Round(255.0 * r0 / 100.0);
      long g1 = (long)Math.Round(255.0 * g0 / 100.0);
      long b1 = (long)Math.Round(255.0 * b0 / 100.0);
      result = ConvertColor(r1, g1, b1, 1);
      return true;
    }

    private static bool ParsePercentAlphaVersion(string value, ref long result)
    {
      var match = Regex.Match(value, PatternPercentAlphaComma);
      if (!match.Success)
      {
        match = Regex.Match(value, PatternPercentAlphaSpace);
        if (!match.Success)
          return false;
      }
      double r0 = TryParseDouble(match.Groups[1].Value, 0.0, 0.0, 100.0);
      double g0 = TryParseDouble(match.Groups[2].Value, 0.0, 0.0, 100.0);
      double b0 = TryParseDouble(match.Groups[3].Value, 0.0, 0.0, 100.0);
      // Alpha here is a plain fraction, not a percentage, and defaults to 1.0 when unparsable.
      double a = TryParseDouble(match.Groups[4].Value, 1.0, 0.0, 1.0);

      long r1 = (long)Math.Round(255.0 * r0 / 100.0);
      long g1 = (long)Math.Round(255.0 * g0 / 100.0);
      long b1 = (long)Math.Round(255.0 * b0 / 100.0);
      result = ConvertColor(r1, g1, b1, a);
      return true;
    }
  }
}
