/*
 * Parses an inline CSS style string such as "fill:red; stroke:blue" into a key-to-value dictionary
 * and answers lookups from it, returning "" for any key that is not present.
 */
using System.Collections.Generic;

namespace ScanCanvas.Figure.Svg.DataTypes
{
  public class SvgStyleAttribute
  {
    private Dictionary<string, string> styleKeyValue = new Dictionary<string, string>();

    public SvgStyleAttribute(string styleValue)
    {
      if (string.IsNullOrEmpty(styleValue))
      {
        return;
      }
      // Empty segments from stray or trailing semicolons are dropped, and segments without a colon
      // are skipped.
      string[] split = styleValue.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
      foreach (string part in split)
      {
        if (!part.Contains(":")) continue;
        string[] keyValue = part.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (keyValue.Length < 2) continue;
        string key = keyValue[0].Trim();
        string value = keyValue[1].Trim();
        if (string.IsNullOrEmpty(key) && string.IsNullOrEmpty(value))
        {
          continue;
        }
        // Indexer assignment lets a later duplicate key overwrite an earlier one, e.g.
        // "fill:red;fill:blue" keeps blue; keys are compared case-sensitively.
        styleKeyValue[key] = value;
      }
    }

    /// <summary>
    /// styleで設定されたstroke-dasharrayの値を取得
    /// </summary>
    public string GetStrokeDasharray()
    {
      string value = GetValue("stroke-dasharray");
      // Mapping "none" to "" makes callers treat an explicit none the same as an absent value.
      if (value == "none")
      {
        return "";
      }
      return value;
    }

    /// <summary>
    /// styleで設定されたfillの値を取得
    /// </summary>
    public string GetFill()
    {
      return GetValue("fill");
    }

    /// <summary>
    /// styleで設定されたstrokeの値を取得
    /// </summary>
    public string GetStroke()
    {
      return GetValue("stroke");
    }

    /// <summary>
    /// SVGのstyle属性内の指定keyの値を取得
    /// </summary>
    /// <param name="key">取得したいデータのキー</param>
    /// <returns>取得したデータの文字列</returns>
    public string GetValue(string key)
    {
      if (!styleKeyValue.TryGetValue(key, out string? value))
      {
        return "";
      }
      return value;
    }
  }
}
