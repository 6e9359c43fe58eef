/*
 * Adds batch operations and a notification switch to ObservableCollection. Batch methods change
 * the backing list directly and announce the result with a single Reset. While notification is
 * switched off, any change only sets a flag, so switching it back on raises one Reset covering
 * everything missed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;

namespace TORMENEX.Core.Model
{
    // ObservableCollectionを拡張し、
    // イベント発火を制御するメソッド､
    // 複数個の要素を挿入するメソッド・削除するメソッドを
    // 持たせたクラス
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Set when a change event was swallowed; cleared only after the catch-up Reset has been
        /// raised.
        /// </summary>
        private bool _notificationSupressed = false;

        private bool _supressNotification = false;
        public virtual bool SupressNotification
        {
            // Collectionが変更されたときにイベント通知を行うかどうか
            get => _supressNotification;
            set
            {
                _supressNotification = value;
                if (!_supressNotification && _notificationSupressed)
                {
                    // falseになったとき
                    OnCollectionReset();
                    _notificationSupressed = false;
                }
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SupressNotification)
            {
                _notificationSupressed = true;
                return;
            }
            // falseなら通知する
            base.OnCollectionChanged(e);
        }

        protected void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Relies on the default List&lt;T&gt; backing store; writing to it directly skips the
        /// per-item events.
        /// </summary>
        protected List<T> RawItems => Items as List<T>;

        // 複数アイテムの挿入
        public void AddRange(IEnumerable<T> collection)
        {
            RawItems.AddRange(collection);
            OnCollectionReset();
        }
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            RawItems.InsertRange(index, collection);
            OnCollectionReset();
        }

        // 複数アイテムの削除
        public void RemoveRange(IEnumerable<T> collection)
        {
            // Removes the first equal occurrence of each given item; items that are not found are
            // skipped.
            foreach (var item in collection)
            {
                RawItems.Remove(item);
            }
            OnCollectionReset();
        }

    }
}
