using System.Collections.Generic;

namespace ScanCanvas.Collections
{
    /// <summary>
    /// Extensions of the engine's lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Removes each of the given items from the list.
        /// </summary>
        public static void Remove<T>(this List<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Remove(item);
            }
        }
    }
}
