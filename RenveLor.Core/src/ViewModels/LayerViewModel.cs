/*
 * View model for the layer palette. It keeps the canvas view model it was built with and gives the
 * layer tree view two selection rules. It also offers a lazily created command that ends text
 * editing on that canvas's layer tree collection.
 */
using System;
using System.Collections.Generic;
using TORMENEX.Core.Interface;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using MvvmCross.ViewModels;
using ScanCanvas;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// レイヤーオブジェクト操作パレットのViewModelです。
    /// </summary>
    public class LayerViewModel : MvxViewModel
    {
        /// <summary>
        /// 該当キャンバスのビューモデル
        /// </summary>
        public CanvasViewModel CanvasViewModel { get; private set; }

        public LayerViewModel(CanvasViewModel canvasViewModel)
        {
            CanvasViewModel = canvasViewModel;
        }

        /// <summary>
        /// For LayerTreeView.(Platform specific code need to detect control key operation)
        /// </summary>
        public Func<IList<ITreeViewItemContext>, ITreeViewItemContext, bool> ControlSelectCondition
        {
            // Each read returns a new delegate instance.
            get
            {
                // Control-selection stays within one set of siblings. With nothing selected, or
                // when the item has the same parent as the first selected item, it returns true.
                // Otherwise it sets the item's IsSelected itself and returns false.
                return (selectItemList, item) =>
               {
                   if (selectItemList.Count == 0 || selectItemList[0].Parent == item.Parent)
                       return true;
                   else
                   {
                       item.IsSelected = true;
                       return false;
                   }
               };
            }
        }
        /// <summary>
        /// For LayerTreeView
        /// </summary>
        public Func<ITreeViewItemContext, ITreeViewItemContext, bool> ShiftSelectCondition
        {
            get
            {
                // Shift range selection is allowed only when the anchor and the clicked item have
                // the same parent.
                return (anchor, item) =>
                {
                    return anchor.Parent == item.Parent;
                };
            }
        }

        private PropertyBindableCommand exitTextEdit;
        public PropertyBindableCommand ExitTextEdit
        {
            get
            {
                // The command is created on first access and then reused. Its can-execute check
                // always returns true.
                return exitTextEdit ?? (exitTextEdit = new PropertyBindableCommand(() => CanvasViewModel.LayerTreeCollection.ExitTextEdit(), () => { return true; }));
            }
        }
    }
}
