/*
 * Backs the object palette: it loads the object categories, gives every object an action that
 * records an analytics event and places the object on the canvas, and selects the first category.
 * Item selection runs that action, and Ctrl+A forwards to the layer tree's select-all command on
 * the shared CanvasViewModel. The actions are only wired when the category collection is non-null
 * and non-empty.
 */
using System;
using System.Collections.ObjectModel;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using MvvmCross.Plugin.Messenger;
using RenveLor.Core.MvxMessages;
using ScanCanvas;
using RenveLor.Resources.Strings;
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Utils;

namespace RenveLor.Core.ViewModels
{
    public class ObjectViewModel : FloatableViewModel
    {
        /// <summary>
        /// Used later by each object's action to reach the canvas manager, and by Ctrl+A to reach
        /// the layer tree.
        /// </summary>
        private CanvasViewModel canvasViewModel;

        public ObjectViewModel(IDockFloatWindowService service, CanvasViewModel canvasViewModel)
            : base(service)
        {
            this.canvasViewModel = canvasViewModel;
            this.ObjectCategoryCollection = ObjectCategory.GetObjectCategoryCollection();

			// With no categories, no PressedAction is assigned here and SelectedCategory stays
			// null.
			if (ObjectCategoryCollection != null && ObjectCategoryCollection.Count > 0) {
				this.setObjectDefaultSettting();
				this.SelectedCategory = this.ObjectCategoryCollection[0];
			}
        }

        public ObservableCollection<ObjectCategory> ObjectCategoryCollection { get; set; }
        #region RenveLor.Core.DisplayObjects.ObjectCategory SelectedCategory
        private ObjectCategory selectedCategory;

        public ObjectCategory SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                selectedCategory = value;
                RaisePropertyChanged(() => SelectedCategory);
            }
        }
        #endregion

        #region RenveLor.Core.ViewModels.PropertyBindableCommand<ObjectData> ItemSelectedCommand
        private PropertyBindableCommand<ObjectData> itemSelectedCommand;
        public PropertyBindableCommand<ObjectData> ItemSelectedCommand
        {
            get
            {
                // Created once and cached; it only invokes the item's PressedAction, which the
                // constructor wired to place the object on the canvas.
                return itemSelectedCommand ?? (itemSelectedCommand = new PropertyBindableCommand<ObjectData>((ObjectData button) =>
                {
                    button.PressedAction.Invoke();
                }));
            }
        }
        #endregion

        #region RenveLor.Core.ViewModels.PropertyBindableCommand DoubleClickCommand

        private PropertyBindableCommand doubleClickCommand;
        public PropertyBindableCommand DoubleClickCommand
        {
            get
            {
                // Its action is empty, so binding a double-click to it has no effect.
                return doubleClickCommand ?? (doubleClickCommand = new PropertyBindableCommand(() =>
                {
                }));
            }
        }
        #endregion

        private void setObjectDefaultSettting()
        {
            foreach (var category in ObjectCategoryCollection)
            {
                foreach (var subCategory in category.SubCategories)
                {
                    foreach (var obj in subCategory.ObjectDatas)
                    {  
						// The lambda captures this iteration's category and obj, so each object
						// reports its own category type and id.
						obj.PressedAction = delegate () {
                            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsExtension.GetSelectedObjectCategory(category.Type), 
                                                                 GoogleAnalyticsConsts.GAAction_SelectData, obj.Id.ToString(), 1);
                            
                            // Places the object at its DropPoint, then clears it so a later press
                            // does not reuse the old drop position.
                            ManagerImplementer.AddDefaultContent(canvasViewModel.CanvasManager, obj, obj.DropPoint);
                            obj.DropPoint = null;    
                        };
                    }
                }
            }
        }

        #region RenveLor.Core.ViewModels.PropertyBindableCommand CtrlAKeyCommand

        private PropertyBindableCommand ctrlAKeyCommand;
        public PropertyBindableCommand CtrlAKeyCommand
        {
            get
            {
                return ctrlAKeyCommand ?? (ctrlAKeyCommand = new PropertyBindableCommand(() =>
                {
                    // Checks CanExecute first so select-all is skipped when the layer tree reports
                    // it unavailable.
                    if (!canvasViewModel.LayerTreeViewModel.SelectAllCommand.CanExecute()) return;
                    canvasViewModel.LayerTreeViewModel.SelectAllCommand.Execute();
                }));
            }
        }
        #endregion
    }
}
