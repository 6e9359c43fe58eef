using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ScanCanvas.Figure;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 図形を置くキャンバスです。Each figure's native WPF element is a child of the panel, so the
    /// figures take their own mouse events; the list keeps the figures in the order they were
    /// added.
    /// </summary>
    public class CanvasContainer : PanelWrapper, ICanvasContainer, IShapeOperatorCanvas, ICollection<IFigure>
    {
        private readonly List<IFigure> mItems = new List<IFigure>();

        /// <summary>
        /// 指定位置の図形
        /// </summary>
        public IFigure this[int index] => mItems[index];

        /// <summary>
        /// 並び順。The order of the owning manager.
        /// </summary>
        public CollectionOrder Order => Owner.Owner.Order;

        /// <summary>
        /// 図形の一覧
        /// </summary>
        public IList<IFigure> Items => mItems;

        public CanvasContainer(Panel canvas) : base(canvas)
        {
        }

        /// <summary>
        /// Init must be called with a Panel before use.
        /// </summary>
        public CanvasContainer()
        {
        }

        #region ICollection

        /// <summary>
        /// 図形を追加します。A figure without a WPF element, or whose element is already on the
        /// panel, is refused with -1 and not recorded.
        /// </summary>
        public int Add(IFigure item)
        {
            var element = item?.GetNativeShape<UIElement>();
            if (element == null)
            {
                return -1;
            }

            bool added = false;
            Container.Dispatcher.Invoke(new Action(() =>
            {
                if (Container.Children.IndexOf(element) < 0)
                {
                    Container.Children.Add(element);
                    added = true;
                }
            }));
            if (!added)
            {
                return -1;
            }
            mItems.Add(item);
            return mItems.Count - 1;
        }

        /// <summary>
        /// すべての図形を取り除きます。
        /// </summary>
        public void Clear()
        {
            foreach (var item in mItems.ToList())
            {
                Remove(item);
            }
            mItems.Clear();
        }

        /// <summary>
        /// Returns the first figure with the Id, or null.
        /// </summary>
        public IFigure Find(int Id)
        {
            return mItems.FirstOrDefault(item => (item as BaseFreeFormElement)?.Id == Id);
        }

        public bool IsValid(int index)
        {
            return index > -1 && index < mItems.Count;
        }

        /// <summary>
        /// 図形を取り除きます。Its element leaves the panel even when the figure was not recorded.
        /// </summary>
        public void Remove(IFigure item)
        {
            var element = item?.GetNativeShape<UIElement>();
            if (element != null)
            {
                Container.Dispatcher.Invoke(new Action(() => Container.Children.Remove(element)));
            }
            mItems.Remove(item);
        }

        public void Remove(int Id)
        {
            Remove(Find(Id));
        }

        public int Count => mItems.Count;

        public bool IsReadOnly => false;

        public bool Contains(IFigure item) => mItems.Contains(item);

        public void CopyTo(IFigure[] array, int arrayIndex) => mItems.CopyTo(array, arrayIndex);

        public IEnumerator<IFigure> GetEnumerator() => mItems.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => mItems.GetEnumerator();

        void ICollection<IFigure>.Add(IFigure item) => Add(item);

        bool ICollection<IFigure>.Remove(IFigure item)
        {
            bool contained = mItems.Contains(item);
            Remove(item);
            return contained;
        }

        #endregion
    }
}
