using System.Collections.Generic;

namespace ScanCanvas
{
    /// <summary>
    /// Ordered collection of the engine's items: the list itself, moving an item to a place, and
    /// finding an item by id.
    /// </summary>
    public interface ICollection2<T> : ICollection<T> where T : ICollectable
    {
        /// <summary>
        /// The items in order; index 0 is the top or the bottom as the manager's order says.
        /// </summary>
        List<T> Items { get; }

        T this[int index] { get; }

        /// <summary>
        /// Appends the item and returns its index.
        /// </summary>
        new int Add(T item);

        int IndexOf(T item);

        /// <summary>
        /// Puts the item at the index, taking it out of its old place first. The index is clamped
        /// to the list; the index the item ends at is returned.
        /// </summary>
        int Move(int index, T item);

        /// <summary>
        /// The item with the id, or the default value.
        /// </summary>
        T Find(int id);

        bool IsValid(int index);
    }
}
