/*
 * Counts the rhinestone free forms in the canvas manager's selected items, grouped by stone size,
 * for a dialog. The collection, total and flag are rebuilt on every read, so no count is cached. A
 * change on the rhinestone view model with a null or empty property name makes every property be
 * raised again, so bindings re-read the counts. The single OK button detaches that handler, then
 * dismisses through the dialog service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using RenveLor.Resources.Strings;
using RenveLor.Core.Services;
using RenveLor.Core.DisplayObjects;

using ScanCanvas;
using ScanCanvas.Rhinestone;

namespace RenveLor.Core.ViewModels
{
	
	public class RhinestoneCountDialogViewModel : BaseDialogViewModel
	{
		private CanvasViewModel canvasViewModel;
		private RhinestoneViewModel rhinestoneViewModel;
		private IBaseDialogService dialogService;

		public RhinestoneCountDialogViewModel (CanvasViewModel canvasViewModel, RhinestoneViewModel rhinestoneViewModel, IBaseDialogService service)
		{
			this.canvasViewModel = canvasViewModel;
			this.rhinestoneViewModel = rhinestoneViewModel;
			this.dialogService = service;
			this.rhinestoneViewModel.PropertyChanged += RhinestoneViewModel_PropertyChanged;
		}

		/// <summary>
		/// The handler is removed when the dialog is dismissed with its OK button, and otherwise
		/// when the finalizer runs.
		/// </summary>
		~RhinestoneCountDialogViewModel()
		{
			this.rhinestoneViewModel.PropertyChanged -= RhinestoneViewModel_PropertyChanged;
		}

		void RhinestoneViewModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// Only a null or empty name, the whole-object change signal, triggers a refresh;
			// changes to named properties are ignored.
			if (string.IsNullOrEmpty (e.PropertyName)) {
				this.RaiseAllPropertiesChanged ();	
			}
		}

		public ObservableCollection<RhinestoneCountInformation> RhinestoneCountCollection {
			get {
				// Sorting before grouping keeps the groups in ascending size; for example, sizes
				// 3, 2, 3 give size 2 with Count 1, then size 3 with Count 2.
				return new ObservableCollection<RhinestoneCountInformation>(
					RhinestoneManager.RhinestoneFreeFormsInSelectedItems(this.canvasViewModel.CanvasManager)
					.OrderBy( r => r.StoneSize)
					.GroupBy( r => r.StoneSize)
					.Select( g => 
				                         new RhinestoneCountInformation(g.Key, RenveLor.Resources.Strings.Resources.LABEL_RHINESTONE_UNIT)
				                         {
						Count = g.Count()
					})
				);
			}
		}

		public int TotalCount {
			get {
				// Rebuilds the whole collection, so each read of this or ExistRhinestone runs the
				// selection query again.
				return RhinestoneCountCollection.Sum (r => r.Count);
			}
		}

		public bool ExistRhinestone {
			get {
				return this.TotalCount > 0;
			}
		}

		#region implemented abstract members of BaseDialogViewModel

		public override List<BaseDialogButton> CommonButtonList {
			get {
				return new List<BaseDialogButton>() {
					new BaseDialogButton(RenveLor.Resources.Strings.Resources.BUTTON_TITLE_OK, this.DismissAndDetach, BaseDialogButton.BaseDialogButtonStyleKind.Positive, true)
				};
			}
		}

		private void DismissAndDetach ()
		{
			// Detaching first means the dismissed dialog no longer re-raises its properties on
			// later changes.
			this.rhinestoneViewModel.PropertyChanged -= RhinestoneViewModel_PropertyChanged;
			this.dialogService.Dismiss ();
		}

		#endregion
	}
}
