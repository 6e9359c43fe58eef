/*
 * Hosts a panel that shows one of five sub view models at a time, all built over the same
 * CanvasViewModel, and tracks which of them are docked here or floated into separate windows.
 * SelectedControlModeIndex drives everything: setting it remaps CurrentControlModeViewModel
 * through the selected item's Type, and -1 means nothing is selected. Floating starts in
 * FloatCommand, which publishes a DockFloatMessage; UpdateFloatableViews handles such messages by
 * enabling or disabling the item and then choosing another docked item or floating the whole
 * panel. The activated-rhinestone settings event reselects when exactly one usable item remains.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
	public class ControlViewModel : FloatableViewModel
	{
		public PropertyViewModel PropertyViewModelInstance { get; private set; }
		public EditViewModel EditViewModelInstance { get; private set; }
		public LayerViewModel LayerViewModelInstance { get; private set; }
		public EditAreaViewModel EditAreaViewModelInstance { get; private set; }
		public RhinestoneViewModel RhinestoneViewModelInstance { get; private set; }

		private PropertyViewModelBase propertyViewModelBaseInstance;

		private readonly IDockFloatWindowService windowService;
		private readonly IGoogleAnalyticsService gaService;

		private readonly MvxMessageReceiver<DockFloatMessage> messageReceiver;

		public ObservableCollection<ControlModeDisplayObject> ControlModeCollection { get; set; }

		private int selectedControlModeIndex;

		/// <summary>
		/// The sub view models are created before the collection and index are set, so the first
		/// index assignment can map item 0 to an existing instance. windowService is assigned last,
		/// which works because it is read only inside FloatCommand.
		/// </summary>
		public ControlViewModel(IDockFloatWindowService service, CanvasViewModel canvasViewModel, PropertyViewModelBase propertyViewModelBase) : base(service)
		{
			propertyViewModelBaseInstance = propertyViewModelBase;
			PropertyViewModelInstance = new PropertyViewModel(canvasViewModel, propertyViewModelBaseInstance);
			EditViewModelInstance = new EditViewModel(canvasViewModel);
			LayerViewModelInstance = new LayerViewModel(canvasViewModel);
			EditAreaViewModelInstance = new EditAreaViewModel(canvasViewModel);
			RhinestoneViewModelInstance = new RhinestoneViewModel(canvasViewModel);

			ControlModeCollection = ControlModeDisplayObject.GetControlModeCollection();
			// This goes through the property setter, so CurrentControlModeViewModel becomes the
			// view model for the first item's Type.
			SelectedControlModeIndex = 0;

			// 决定最后选中项的工具类别
			ApplicationSettingManager.Instance.Setting.ActivatedRhinestoneChanged += Setting_ActivatedStateChanged;

			// The receiver is kept in a field so it stays referenced while this view model lives;
			// each DockFloatMessage it gets is passed to UpdateFloatableViews.
			messageReceiver = new MvxMessageReceiver<DockFloatMessage>(obj => UpdateFloatableViews(obj));

			windowService = service;
			gaService = CDI.Resolve<IGoogleAnalyticsService>();
		}

		private void Setting_ActivatedStateChanged()
		{
			// An item counts as usable only when it is both enabled (not floated) and activated.
			// The reselect and dock happen only when exactly one such item exists; with two usable
			// items, for example, nothing changes.
			if (ControlModeCollection.Count(y => y.IsItemEnabled && y.IsActivated) == 1)
			{
				SelectedControlModeIndex = ControlModeCollection.IndexOf(ControlModeCollection.First(y => y.IsItemEnabled && y.IsActivated));

				DockWindow();
			}
		}

		/// <summary>
		/// Any int is accepted. -1 clears the selection, while any other value outside the
		/// collection makes SelectedControlModeItem throw when it indexes the list.
		/// </summary>
		public int SelectedControlModeIndex
		{
			get { return selectedControlModeIndex; }

			set
			{
				selectedControlModeIndex = value;

				// This runs before the index change is raised, so bindings that react to
				// SelectedControlModeIndex already see the matching CurrentControlModeViewModel.
				updateCurrentControlModeViewModel();

				RaisePropertyChanged(() => SelectedControlModeIndex);
			}
		}

		private MvxViewModel currentControlModeViewModel;

		/// <summary>
		/// 获取由当前所选的 ControlModeCollection 项目所代表的视图模型实例
		/// </summary>
		/// <value>The current selected control mode view model.</value>
		public MvxViewModel CurrentControlModeViewModel
		{
			get { return currentControlModeViewModel; }
			set
			{
				currentControlModeViewModel = value;
				RaisePropertyChanged(() => CurrentControlModeViewModel);
			}
		}

		void updateCurrentControlModeViewModel()
		{
			// With index -1 the current view model is left as it was, not cleared; a Type with no
			// case below also leaves it unchanged.
			if (SelectedControlModeItem == null) return;

			switch (SelectedControlModeItem.Type)
			{
				case ControlModeTypes.Property:
					CurrentControlModeViewModel = PropertyViewModelInstance;
					break;
				case ControlModeTypes.Edit:
					CurrentControlModeViewModel = EditViewModelInstance;
					break;
				case ControlModeTypes.Layer:
					CurrentControlModeViewModel = LayerViewModelInstance;
					break;
				case ControlModeTypes.EditArea:
					CurrentControlModeViewModel = EditAreaViewModelInstance;
					break;
				case ControlModeTypes.Rhinestone:
					CurrentControlModeViewModel = RhinestoneViewModelInstance;
					break;
			}
		}

		/// <summary>
		/// 获取当前所选的 ControlModeCollection 项目，由于水钻的可选性受用户管理，所以要以 index 作为数据保存而不能直接保存其 DisplayObject 或者其类型
		/// </summary>
		/// <value>The selected control mode item.</value>
		public ControlModeDisplayObject SelectedControlModeItem => selectedControlModeIndex == -1 ? null : ControlModeCollection[selectedControlModeIndex];

		#region 浮动需要的属性

		PropertyBindableCommand floatCommand;

		/// <summary>
		/// The command is built on first read and then reused. It needs a selected item when
		/// executed, because it reads SelectedControlModeItem.Type.
		/// </summary>
		public PropertyBindableCommand FloatCommand
		{
			get
			{
				return floatCommand ??
				(floatCommand = new PropertyBindableCommand(() =>
				{
					// Shows the current sub view model in a float window sized by this panel's
					// actual height and width.
					windowService.ShowFloatWindow(CurrentControlModeViewModel, ActualHeight, ActualWidth);

					// The message is marked as floated and carries the current Type;
					// UpdateFloatableViews handles that case on its floated branch.
					Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DockFloatMessage(this, SelectedControlModeItem.Type, true));
				}));
			}
		}

		void UpdateFloatableViews(DockFloatMessage obj)
		{
			if (obj == null) return;

			// Messages whose ViewType matches no item are ignored.
			var selectedControlMode = ControlModeCollection.FirstOrDefault(x => x.Type == obj.ViewType);

			if (selectedControlMode != null)
			{
				// Floating disables the item and docking re-enables it; the count below is taken
				// after this change.
				selectedControlMode.IsItemEnabled = !obj.IsFloated;

				int count = ControlModeCollection.Count(y => y.IsItemEnabled && y.IsActivated);
				// With no usable item left, the selection is cleared, the whole panel floats, and
				// the event is tracked as a float.
				if (count == 0)
				{
					SelectedControlModeIndex = -1;

					FloatWindow();

					gaService.TrackEvent(GoogleAnalyticsExtension.GetSelectedControlCategory(obj.ViewType), GoogleAnalyticsConsts.GAAction_FloatDock, GoogleAnalyticsConsts.GALabel_Float, 1);
				}
				else if (obj.IsFloated)
				{
					// Example with five usable items: floating item 2 leaves four, and the next
					// docked index is 3. Floating item 4 instead wraps to the first usable item,
					// 0.
					var index = getNextDockedControlModeIndex(ControlModeCollection.IndexOf(selectedControlMode));

					SelectedControlModeIndex = index;

					gaService.TrackEvent(GoogleAnalyticsExtension.GetSelectedControlCategory(obj.ViewType), GoogleAnalyticsConsts.GAAction_FloatDock, GoogleAnalyticsConsts.GALabel_Float, 1);
				}
				else
				{
					// A count of one means the item just docked is the only usable one, so
					// DockWindow is called before that item is selected.
					if (count == 1)
					{
						DockWindow();
					}

					SelectedControlModeIndex = ControlModeCollection.IndexOf(selectedControlMode);

					gaService.TrackEvent(GoogleAnalyticsExtension.GetSelectedControlCategory(obj.ViewType), GoogleAnalyticsConsts.GAAction_FloatDock, GoogleAnalyticsConsts.GALabel_Dock, 1);
				}
			}
		}

		/// <summary>
		/// 根据传入的 index 参数获取下一个未被浮动，且可启用的控制区域按钮的 index
		/// </summary>
		/// <param name="index">subscript in the ControlModeCollection.</param>
		/// <returns>index in the ControlModeCollection as the next future.</returns>
		int getNextDockedControlModeIndex(int index)
		{
			// Searches only positions after index and skips items that are floated or not
			// activated; the IndexOf inside the predicate compares collection positions.
			var firstDock = ControlModeCollection.FirstOrDefault(y => y.IsItemEnabled && ControlModeCollection.IndexOf(y) > index && y.IsActivated);

			if (firstDock == null)
			{
				// With nothing usable after index, the search wraps to the start; -1 is returned
				// when no item is usable at all.
				var firstEnableDock = ControlModeCollection.FirstOrDefault(y => y.IsItemEnabled && y.IsActivated);
				if (firstEnableDock != null) return ControlModeCollection.IndexOf(firstEnableDock);
				return -1;
			}

			return ControlModeCollection.IndexOf(firstDock);
		}

		#endregion
	}
}
