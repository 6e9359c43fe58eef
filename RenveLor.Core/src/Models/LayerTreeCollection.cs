/*
 * Layer tree for the canvas that ties tree items to their canvas objects and answers questions
 * about the current selection. Selecting all and clearing are delegated to the manager's selection
 * logic, while selected items are read from the tree and cached until the tree raises TreeChanged.
 * Property queries flatten the selection through GetAllTerminalItemList, and free-form checks walk
 * nested groups recursively. Drag and drop reorders objects through the manager's z-index logic
 * inside a HistoryProhibitManager scope. Paste checks compare the selection's hierarchy plus the
 * clipboard's group depth with a limit.
 */
using RenveLor.Core.Services;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ScanCanvas.Structures;
using TORMENEX.Core.Model;
using TORMENEX.Core.Interface;

namespace RenveLor.Core.Models
{
    public class LayerTreeCollection<T> : TreeCollection<T> where T : class, ITreeViewItemContext, IScanCanvasObjectOwner
    {
        private Manager Manager;
        /// <summary>
        /// Starts true so the first read of SelectedItems builds the cache.
        /// </summary>
        private bool collectionChanged = true;
        private ObservableCollection<T> selectedItems;

        public LayerTreeCollection(Manager canvasManager)
        { 
            this.Manager = canvasManager;
            this.TreeChanged += TreeChangedHandler;
        }

        public override void SelectAllItem()
        {
            this.Manager.SelectionImpl.SelectAll();
        }
        public override void ClearSelection()
        {
            this.Manager.SelectionImpl.ClearSelection();
        }

        public class PropertyComparer<T1> : IEqualityComparer<T1>
        {
            private Func<T1, T1, bool> _comparer;
            public PropertyComparer(Func<T1, T1, bool> comparer)
            {
                _comparer = comparer;
            }
            public bool Equals(T1 x, T1 y) => _comparer(x, y);
            /// <summary>
            /// A constant hash puts every element in one bucket, so Distinct decides each pair
            /// through the comparer function.
            /// </summary>
            public int GetHashCode(T1 obj) => 0;
            public static implicit operator PropertyComparer<T1>(Func<T1, T1, bool> comparer)
                 => comparer != null ? new PropertyComparer<T1>(comparer) : null;
        }

        public T1 GetProperty<T1>(Func<IScanCanvasObject, T1> getValueFunc, Func<IScanCanvasObject, T1> getGroupValueFunc = null, Func<T1, T1, bool> comparer = null)
        {
            if (this.SelectedItems == null || this.SelectedItems.Count == 0)
            {
                return default(T1);
            }

            // With a group function, a single selection reads getValueFunc from that item, while
            // any larger selection reads getGroupValueFunc from the first selected item only.
            if (getGroupValueFunc != null)
            {
                if (this.SelectedItems.Count == 1)
                {
                    return getValueFunc(this.SelectedItems[0].ScanCanvasObject);
                }
                return getGroupValueFunc(this.SelectedItems[0].ScanCanvasObject);
            }
            // Otherwise values from all flattened objects are collected, with nulls dropped and
            // duplicates removed under the optional comparer, before SingleValue reduces them.
            return GetAllSCObjectList(this.SelectedItems).Select(getValueFunc).Where(v => v != null).Distinct((PropertyComparer<T1>)comparer).SingleValue();
        }

        public Nullable<T1> GetMinimumDisplayProperty<T1>(Func<IScanCanvasObject, Nullable<T1>> getValueFunc) where T1 : struct
        {
            if (this.SelectedItems == null || this.SelectedItems.Count == 0)
            {
                return null;
            }
           
            // Only values that box to double survive OfType, which also drops nulls; the unboxing
            // cast back succeeds only when T1 is double.
            return (T1)(object)GetAllSCObjectList(this.SelectedItems).Select(getValueFunc).OfType<double>().Min();
        }

        private IEnumerable<IScanCanvasObject> GetAllSCObjectList(IList<T> items)
        {
            return GetAllTerminalItemList(items).Select(item => item.ScanCanvasObject);
        }

        private void TreeChangedHandler()
        {
            collectionChanged = true;
        }

        public ObservableCollection<T> SelectedItems
        {
            get
            {
                // The cache is rebuilt only when the tree changed since the last build; otherwise
                // the same collection instance is returned.
                if (collectionChanged)
                {
                    UpdateSelectedItems();
                }
                return selectedItems;
            }
        }

        public void UpdateSelectedItems()
        {
            selectedItems = GetSelectedItems();
            collectionChanged = false;
        }

        public ObservableCollection<T> GetSelectedItems()
        {
            return new ObservableCollection<T>(GetAllSelectedItemList().OfType<T>());
        }

        public T GetLayerObject<T1>(T1 container)
        {
            return GetLayerObject(GetAllItemList(), container);
        }

        public T GetLayerObject<T1>(IEnumerable<ITreeViewItemContext> hintList, T1 container)
        {
            // Layer containers yield null instead of a tree item.
            if (container is ILayer)
            {
                return null;
            }
            // Matching uses each item's Equals against the container, returning the first hit or
            // null.
            return hintList.OfType<T>().FirstOrDefault(item => item.Equals(container));
        }

        /// <summary>
        /// Set a selected layer editing
        /// </summary>
        public void SetLayerTextEditMode()
        {
            // Editing is switched on only when exactly one item is selected.
            if (SelectedItems.Count != 1)
            {
                return;
            }
            SelectedItems.FirstOrDefault().IsEditing = true;
        }

        /// <summary>
        /// Drop selected layers(Drag & Drop)
        /// </summary>
        /// <param name="orgItem"></param>
        /// <param name="dstItem">drop target; its insertion position decides where the layers go</param>
        internal void DropAction(ITreeViewItemContext orgItem, ITreeViewItemContext dstItem)
        {
            // dstItem must be a T for this cast to give its canvas object.
            IScanCanvasObject dst = (dstItem as T).ScanCanvasObject;

            // The moves run inside this scope, which is disposed when the block ends, even on
            // exception.
            using (new HistoryProhibitManager(Manager.HistoryManager))
            {
                // A drop on Top or Bottom, or on any free form, places the layers next to the
                // target in its parent. Bottom passes bottom = true.
                if (dstItem.InsertionPosition == InsertionPosition.Top || dstItem.InsertionPosition == InsertionPosition.Bottom || dst.IsFreeForm())
                {
                    bool bottom = (dstItem.InsertionPosition == InsertionPosition.Bottom);
                    // All selected objects move as one list into the target's parent, next to the
                    // target itself.
                    dst.Manager.ObjectZIndexImpl.MoveTo(this.SelectedItems.Select(e => e.ScanCanvasObject).ToList(), dst.Parent, dst, bottom);
                }
                else
                {
                    // A drop onto the middle of a group moves the selection into that group
                    // relative to its first child, so the group needs at least one item.
                    dst.Manager.ObjectZIndexImpl.MoveTo(this.SelectedItems.Select(e => e.ScanCanvasObject).ToList(), (IBaseSCObjectContainer)dst.AsGroup(), dst.AsGroup().Items.Items[0], false);
                }
            }
        }

        /// <summary>
        /// Check pasted group depth in counting original group depth.
        /// </summary>
        /// <param name="max">Max depth</param>
        /// <returns>If depth is over max, return false</returns>
        internal bool IsPasteAvailable(int max)
        {
            // Calculate paste group depth
            int stickerStage = 0;
            if (this.SelectedItems.Count > 0)
            {
                // Only the first selected item's Hierarchy is used; with nothing selected the
                // stage stays 0.
                stickerStage = this.SelectedItems[0].Hierarchy;
            }
            int copiedGroupDepth = 0;
            if (Manager.Clipboard.CopiedObjects != null)
            {
                foreach (var obj in Manager.Clipboard.CopiedObjects)
                {
                    if (obj.IsGroup())
                    {
                        int depth = 1;
                        // The copied group counts as depth 1 and each nested level adds one;
                        // copied objects that are not groups add nothing.
                        getGroupDepth(obj.AsGroup(), 1, ref depth);
                        if (depth > copiedGroupDepth) // 貼り付けるグループの階層数
                        {
                            copiedGroupDepth = depth;
                        }
                    }
                }
            }
            // Example: a selection at Hierarchy 2 and a copied group nested three deep give 2 + 3
            // = 5, allowed when max is 5 and refused when it is 4.
            return stickerStage + copiedGroupDepth <= max;
        }

        private void getGroupDepth(IGroup group, int parent_depth, ref int max_depth)
        {
            // max_depth rises to parent_depth + 1 for each child level reached; a group with no
            // child groups leaves it unchanged.
            foreach (IGroup childGroup in group.GetChildGroup())
            {
                if (parent_depth + 1 > max_depth)
                {
                    max_depth = parent_depth + 1;
                }
                getGroupDepth(childGroup.AsGroup(), (parent_depth + 1), ref max_depth);
            }
        }

        /// <summary>
        /// Check text object is selected
        /// </summary>
        /// <returns>
        /// true:  parts selected
        /// false: only text object is selected, no parts is selected.
        /// </returns>
        public bool IsSelectedIncludeNontext()
        {
            return GetAllSCObjectList(this.SelectedItems).Any(obj =>
            {
                var freeForm = obj?.AsFreeForm();
                // An object counts as non-text when no free form comes back, or when its free form
                // is neither text nor a guideline.
                return freeForm == null || (!freeForm.IsTextObject && !freeForm.IsGuideLine);
            });
        }

        public bool IsSelectionEmpty(bool ignoreGuideLine = false)
        {
            if (this.SelectedItems.Count == 0)
            {
                return true;
            }
            if (!ignoreGuideLine)
            {
                return false;
            }
            // With ignoreGuideLine, the selection still counts as empty when every flattened
            // object is a guideline or gives no free form.
            return GetAllSCObjectList(this.SelectedItems).All(obj =>
            {
                var freeForm = obj?.AsFreeForm();
                return freeForm == null || freeForm.IsGuideLine;
            });
        }

        public bool IsImageElementSelected()
        {
            return CheckSelectedFreeForm(f => f.IsImage);
        }

        public bool IsRhinestoneSelected()
        {
            return CheckSelectedFreeForm(f => f.IsRhinestone);
        }

        public bool IsTextSelected()
        {
            return CheckSelectedFreeForm(f => f.IsTextObject);
        }
        public bool IsPierceSelected()
        {
            return CheckSelectedFreeForm(f => f.IsPierce);
        }
        public bool IsReadyMadePierceSelected()
        {
            // Both flags must hold on the same free form.
            return CheckSelectedFreeForm(f => f.IsPierce && f.IsRhinestone);
        }

        public bool IsPathFittingSelected()
        {
            return CheckSelectedFreeForm(f => f.IsPathFitting);
        }

        public bool CheckSelectedFreeForm(Func<IFreeForm, bool> pred)
        {
            // Starts from the selected items themselves; nested groups are reached by the
            // recursion below.
            return CheckSelectedFreeForm(this.SelectedItems.Select(e => e.ScanCanvasObject), pred);
        }
        private bool CheckSelectedFreeForm(IEnumerable<IScanCanvasObject> scanCanvasObjectList, Func<IFreeForm, bool> pred)
        {
            foreach (var obj in scanCanvasObjectList)
            {
                // Anything that is not a free form is treated as a group and searched depth first;
                // the first match stops the whole search.
                if (obj.IsFreeForm())
                {
                    var freeformObj = obj.AsFreeForm();
                    if (pred(freeformObj))
                    {
                        return true;
                    }
                }
                else
                {
                    if (CheckSelectedFreeForm(obj.AsGroup().Items.Items, pred))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
