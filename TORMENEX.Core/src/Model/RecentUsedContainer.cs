/*
 * Keeps a raw history of added values but exposes only a view of it: the most recent Size distinct
 * values, oldest first. Add appends to the raw list, reads go through the view, and Refresh
 * compacts the raw list down to the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TORMENEX.Core.Model
{
    public class RecentUsedContainer<T> : ICollection<T>
    {
        private List<T> data;

        public RecentUsedContainer()
        {
            data = new List<T>();
            Size = int.MaxValue;
        }

        public RecentUsedContainer(int size)
        {
            data = new List<T>();
            Size = size;
        }

        public RecentUsedContainer(IEnumerable<T> collection)
        {
            data = new List<T>(collection);
            Size = int.MaxValue;
        }

        public RecentUsedContainer(IEnumerable<T> collection, int size)
        {
            data = new List<T>(collection);
            Size = size;
        }


        /// <summary>
        /// Reverse, Distinct, Take, Reverse keeps the last occurrence of each value. Example: data
        /// [a, b, a, c] with Size 2 reverses to [c, a, b, a], distinct [c, a, b], take [c, a],
        /// result [a, c].
        /// </summary>
        private IEnumerable<T> view => data.AsEnumerable().Reverse().Distinct().Take(Size).Reverse();

        public int Size { get; set; }

        public int Count => view.Count();

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            data.Add(item);
        }

        public void Clear()
        {
            data.Clear();
        }

        // View を最新情報に更新する
        public void Refresh()
        {
            // Drops duplicates and everything beyond Size from the raw list.
            data = view.ToList();
        }


        public bool Contains(T item)
        {
            return view.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            view.ToList().CopyTo(array, arrayIndex);
        }


        public IEnumerator<T> GetEnumerator()
        {
            return view.GetEnumerator();
        }

        public bool Remove(T item)
        {
            // Compacting first leaves one entry per value, so a single List.Remove takes the value
            // out of the view completely.
            Refresh();
            return data.Remove(item);
        }

        public bool RemoveLast()
        {
            // Works on the raw list: removes the latest Add, and if that was a repeat, the value
            // stays visible at its earlier position.
            if (data.Count == 0) return false;
            data.RemoveAt(data.Count - 1);
            return true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var item in view)
            {
                yield return item;
            }
        }


    }
}
