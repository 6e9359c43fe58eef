/*
 * Keeps definitions keyed by element id, with each key given a leading "#" so that lookups made
 * with an href such as "#grad1" find them. The first element registered under an id wins, and
 * later ones with the same id are ignored.
 */
using ScanCanvas.Figure.Svg.BasicShapes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ScanCanvas.Figure.Svg.DocumentStructure
{
	public class SvgDefinitionList
	{
		private Dictionary<string, SvgVisualElement> defs = new Dictionary<string, SvgVisualElement>();

		/// <summary>
		/// An element without an id, or with an empty one, is not registered.
		/// </summary>
		private void Add(string id, SvgVisualElement tag)
		{
			if (string.IsNullOrEmpty(id))
			{
				return;
			}

			// #なしの場合はつける
			string key = id.StartsWith("#") ? id : "#" + id;

			// 既に存在する場合はそれを優先する仕様
			if (!defs.ContainsKey(key))
			{
				defs.Add(key, tag);
			}
		}

		/// <summary>
		/// defに要素を追加
		/// </summary>
		public void Add(XElement element, SvgVisualElement tag)
		{
			var id = element.Attribute("id")?.Value;
			Add(id, tag);
		}

		/// <summary>
		/// dictionary内にstr(href)が存在するかどうか
		/// </summary>
		internal bool Contains(string href)
		{
			return defs.ContainsKey(href);
		}

		/// <summary>
		/// idからVisualElementかえす。
		/// </summary>
		internal SvgVisualElement GetElement(string href)
		{
			// Throws KeyNotFoundException when href is absent, so callers check Contains first.
			return defs[href];
		}

		/// <summary>
		/// すべてチェックしてid存在しないものを返す
		/// </summary>
		internal IEnumerable<string> GetIdNotContains(IEnumerable<string> id)
		{
			// The filter is lazy and runs only when the result is enumerated.
			return id.Where(key => !Contains(key));
		}
	}
}
