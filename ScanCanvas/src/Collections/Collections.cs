/*
 * Keeps items in one List whose order is also the drawing order named by Order, and answers the
 * collection calls from it. Add returns the new index, Move relocates an item to a clamped
 * position, and Find looks an item up by its engine-wide id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ScanCanvas.Collections
{
    /// <summary>
    /// List-backed <see cref="ICollection2{T}"/>.
    /// </summary>
    public class Collections<T> : ICollection2<T> where T : ICollectable
    {
        public Collections(CollectionOrder order)
        {
            Order = order;
        }

        public List<T> Items { get; } = new List<T>();

        /// <summary>
        /// Which end of <see cref="Items"/> is drawn on top.
        /// </summary>
        public CollectionOrder Order { get; }

        public int Count => Items.Count;

        public bool IsReadOnly => false;

        public T this[int index] => Items[index];

        public int Add(T item)
        {
            Items.Add(item);
            // The new item is always last, so its index is Count - 1.
            return Items.Count - 1;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public int IndexOf(T item)
        {
            return Items.IndexOf(item);
        }

        public int Move(int index, T item)
        {
            // Removing first means the target index counts positions without the item: with three
            // items, moving one to 5 clamps to 2 and puts it last. An item not in the list is
            // simply inserted.
            Items.Remove(item);
            index = Math.Max(0, Math.Min(index, Items.Count));
            Items.Insert(index, item);
            return index;
        }

        public T Find(int id)
        {
            // Null entries are skipped; with no match the default value of T is returned.
            return Items.Find(item => item != null && item.Id == id);
        }

        public bool IsValid(int index)
        {
            return index >= 0 && index < Items.Count;
        }

        public bool Remove(T item)
        {
            return Items.Remove(item);
        }

        public void Clear()
        {
            Items.Clear();
        }

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
