/*
 * Searches the WPF visual tree: upward for the nearest ancestor of a type, depth-first downward
 * for the first descendant or all descendants of a type. It also reads typed data from an
 * IDataObject.
 */
using System.Windows;
using System.Windows.Media;

namespace TORMENEX.Utils;

public static class TreeHelper
{
	/// <summary>
	/// ビジュアルツリーの中から指定したタイプの親要素を WPF の VisualTreeHelper を利用して検索する
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="target"></param>
	/// <returns></returns>
	public static T? FindAncestor<T>(this DependencyObject? target) where T : DependencyObject
	{
		if (target is null)
		{
			return default;
		}

		while (target != null)
		{
			// The start element itself counts, so it is returned when it already has type T.
			if (target is T)
				break;
			// The walk ends with null at the root, and then the method returns null.
			target = VisualTreeHelper.GetParent(target);
		}

		return target as T;
	}

	public static T? FindChild<T>(DependencyObject target) where T : DependencyObject
	{
		var count = VisualTreeHelper.GetChildrenCount(target);

		for (int i = 0; i < count; i++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(target, i);

			// Checks each child before its own subtree, so the result is the first match in
			// depth-first pre-order.
			if (child is T tchild)
			{
				return tchild;
			}

			T? returnChild = FindChild<T>(child);
			if (returnChild is T)
			{
				return returnChild;
			}
		}

		return null;
	}
	/// <summary>
	/// Results are yielded lazily. A matching child is yielded and its subtree is still searched,
	/// so nested matches are included.
	/// </summary>
	public static IEnumerable<T> GetAllChildren<T>(DependencyObject target) where T : DependencyObject
	{
		var count = VisualTreeHelper.GetChildrenCount(target);
		for (int i = 0; i < count; i++)
		{
			var child = VisualTreeHelper.GetChild(target, i);
			if (child is T t)
			{
				yield return t;
			}

			foreach (var res in GetAllChildren<T>(child))
			{
				yield return res;
			}
		}
	}

	public static T? GetData<T>(this IDataObject dataObject) where T : class
	{
		// Returns null when the data is missing or cannot be cast to T.
		return dataObject.GetData(typeof(T)) as T;
	}
}
