/*
 * Backs the rhinestone panel: it exposes stone size, arrangement pattern and per-pattern spacing
 * and angle values for the current canvas selection or the rhinestone input tool, and turns edits
 * of those values into rearrangements on the canvas. Each option getter reads from
 * targetRhinestoneArrangeParam, which is the selected order-made rhinestone group's parameters or
 * a fresh parameter set carrying the remembered stone size. Each setter builds a new parameter set
 * from the current one, changes one field and passes it to ArrangeRhineStone. That method ungroups
 * the selected group, re-arranges it inside an indicator dialog and reports errors. Canvas
 * messages, which are registered once the manager is initialized, and unit or stretch messages
 * then re-raise bindings or rearrange again.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.CanvasDrawMessages;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RenveLor.Core.ViewModels
{
	public class RhinestoneViewModel : MvxViewModel
	{
		public CanvasViewModel CanvasViewModel { get; private set; }

		/// <summary>
		/// Null-forgiving: it is null until the canvas view model has a manager, so members that
		/// reach canvas state through it assume OnManagerInitialized has already fired.
		/// </summary>
		public Manager Manager => CanvasViewModel?.CanvasManager!;

		private MvxMessageReceiver<UnitSettingUpdatedMessage> messageReceiver;
		private MvxMessageReceiver<StretchExecutedMessage> stretchMessageReceiver;
		private IBaseDialogService baseDialogService;
		private IMessageDialogService messageDialogService;
		private IGoogleAnalyticsService gaService;
		private RhinestoneArrrangementParam defaultArrangementParam;
		private CanvasDrawMessageReceiver? canvasDrawMessageReceiver;

		#region for RhinestoneCount

		/// <summary>
		/// A new collection is built from the manager's size list on every read, so bindings get a
		/// separate copy each time.
		/// </summary>
		public ObservableCollection<int> StoneSizeSSCollection => new(RhinestoneManager.Instance.StoneSizeSSList);

		private PropertyBindableCommand showRhinestoneCountDialogCommand;
		private PropertyBindableCommand showStoneSizeTableCommand;

		/// <summary>
		/// Tool switches can move the stone size between the group path and the free-form path, so
		/// both the value and its enabled state are re-raised.
		/// </summary>
		private void CanvasViewModel_ToolModeChanged()
		{
			RaisePropertyChanged(() => StoneSize);
			RaisePropertyChanged(() => StoneSizeEnable);
		}

		/// <summary>
		/// Only the canvas events are wired here. Canvas message receivers need the manager and are
		/// created later, in CanvasViewModel_OnManagerInitialized.
		/// </summary>
		public RhinestoneViewModel(CanvasViewModel viewModel)
		{
			CanvasViewModel = viewModel;
			CanvasViewModel.ToolModeChanged += CanvasViewModel_ToolModeChanged;
			CanvasViewModel.OnManagerInitialized += CanvasViewModel_OnManagerInitialized;
			// The sender is cast to EditAreaViewModel, so the unit message is expected to come
			// from that view model, and its newly selected unit decides the order in which bounds
			// are re-raised.
			messageReceiver = new MvxMessageReceiver<UnitSettingUpdatedMessage>(message => RaisePropertyChangedByUnit(((EditAreaViewModel)message.Sender).SelectedUnit.ModelValue));
			// A stretch rearranges the selected group with its own current parameters and adds no
			// history step of its own.
			stretchMessageReceiver = new MvxMessageReceiver<StretchExecutedMessage>(message => RearrangeRhinestone(false));
			baseDialogService = Mvx.IoCProvider.Resolve<IBaseDialogService>();
			messageDialogService = CDI.Resolve<IMessageDialogService>();
			gaService = CDI.Resolve<IGoogleAnalyticsService>();
			defaultArrangementParam = new RhinestoneArrrangementParam();
			ArrangePatternCollection = new RhinestonePatternDisplayObjectCreator().CreatePropertyObservableCollection();
		}

		~RhinestoneViewModel()
		{
			CanvasViewModel.ToolModeChanged -= CanvasViewModel_ToolModeChanged;
			canvasDrawMessageReceiver?.Dispose();
		}

		/// <summary>
		/// Remembered size for groups made from now on. Its starting value of 10 is what the panel
		/// shows when no rearrangeable group is selected.
		/// </summary>
		private int? stoneSizeForRhinestoneGroupFromNowOn = 10;

		/// <summary>
		/// Does nothing unless exactly one order-made group is selected and rearrangement is
		/// allowed. It then re-applies that group's stored parameters unchanged.
		/// </summary>
		private void RearrangeRhinestone(bool shouldPushHistory = true)
		{
			if (rearrangementEnable)
			{
				ArrangeRhineStone(targetRhinestoneGroup.ArrrangementParam, shouldPushHistory);
			}
		}

		private void ArrangeRhineStone(RhinestoneArrrangementParam arrangeParams, bool shouldPushHistory = true)
		{
			// The whole arrangement is one history step, pushed when the using scope ends at method
			// exit, after the error path below. With shouldPushHistory false the scope is cancelled,
			// so a rearrangement that follows a stretch adds no step of its own.
			using var controller = new HistoryProhibitManager(Manager.HistoryManager);
			if (!shouldPushHistory)
			{
				controller.Cancel();
			}

			// The lambda's return value is the arrangement result. A null result, which comes from
			// the None pattern, skips both error handling and the property refresh below.
			var result = CDI.Resolve<IIndicatorDialogService>().ShowSynchronously(() =>
			{
				var option = new FreeFormRhinestoneParams
				{
					UseFillColor = false,
					UseStrokeColor = false,
					UseStrokeThickness = true,
					StrokeThickness = 35
				};

				string groupName = "";
				if (rearrangementEnable)
				{
					groupName = targetRhinestoneGroup.Name;
					// The first rhinestone is fetched but not used further in this method.
					var firstRhinestone = targetRhinestoneGroup.GetFirstRhinestone();

					// The group's rotation is read before ungrouping, so the finally block can
					// give it back to the new selection whatever the outcome.
					var angle = targetRhinestoneGroup.Angle;

					// Undo-Redo始点
					var freeForm = RhinestoneManager.Instance.UngroupOrdermadeRhinestoneGroup(Manager, targetRhinestoneGroup);
					try
					{
						Manager.SelectionImpl.SelectAndEdit(freeForm);

						// None keeps the stones as the ungrouped free form. Its own angle is added
						// to the group angle before returning, so the finally block rotates by the
						// sum. For example, a group at 30 and a free form at 15 gives Rotate(45).
						if (arrangeParams.ArrangeType == RhinestoneManager.ArrangementPatterns.None)
						{
							angle += freeForm.Angle;
							return null;
						}
						else
						{
							return RhinestoneManager.Instance.ArrangeRhinestoneData(Manager, arrangeParams, option, groupName);
						}
					}
					finally
					{
						Manager.SelectionManager.SelectionGroup.Rotate(angle);
						Manager.SelectionManager.Update();
					}

					// Undo-Redo終点
				}
				else
				{
					// With no rearrangeable group, the current selection is arranged as a new
					// group with an empty name.
					return RhinestoneManager.Instance.ArrangeRhinestoneData(Manager, arrangeParams, option, groupName);
				}
			});

			if (result == null) return;

			// The error is shown later through the UI context, so it does not block this call. The
			// history change is cancelled right away, before the using scope pushes its step.
			if (!result.Success)
			{
				var errorCode = CanvasWorkspaceError.GetError(result.Error);
				Manager.UIContext.BeginInvoke(() => messageDialogService.ShowError(errorCode, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Rhinestone));
				Manager.HistoryManager.Cancel();
			}
			this.RaiseAllPropertiesChanged();
		}

		/// <summary>
		/// Runs once the canvas manager exists. Each receiver is registered with the integer
		/// message type it validates against.
		/// </summary>
		void CanvasViewModel_OnManagerInitialized()
		{
			#region メッセージレシーバの設定
			// Receivers are created only after the manager exists, since the receiver is bound to
			// the manager.
			canvasDrawMessageReceiver = new(Manager, this);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_Changed>(SelectionChangePropertyMessageReceiver, (int)SCMessageType.Selection_Changed);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_ChangedByLibray>(SelectionChangeByLibraryMessageReceiver, (int)SCMessageType.Selection_ChangedByLibray);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_StretchEnd>(ShapeResizeEndedMessageReceiver, (int)SCMessageType.SCObject_StretchEnd);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_PreviewChangeProperty>(SCObjectPreviewChangePropertyMessageReceiver, (int)SCMessageType.SCObject_PreviewChangeProperty);
			canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_ChangeProperty>(SCObjectChangePropertyMessageReceiver, (int)SCMessageType.SCObject_ChangeProperty);
			#endregion
		}

		/// <summary>
		/// The end of a resize rearranges without pushing history, like the stretch message.
		/// </summary>
		private void ShapeResizeEndedMessageReceiver(SCObjectMessage_StretchEnd msg)
		{
			RearrangeRhinestone(false);
		}

		/// <summary>
		/// Property changes, their previews and selection changes from either source all lead to
		/// the same full refresh.
		/// </summary>
		private void SCObjectChangePropertyMessageReceiver(SCObjectMessage_ChangeProperty msg)
		{
			SelectionChangeProc();
		}

		private void SCObjectPreviewChangePropertyMessageReceiver(SCObjectMessage_PreviewChangeProperty msg)
		{
			SelectionChangeProc();
		}

		private void SelectionChangePropertyMessageReceiver(SelectionMessage_Changed msg)
		{
			SelectionChangeProc();
		}

		private void SelectionChangeByLibraryMessageReceiver(SelectionMessage_ChangedByLibray msg)
		{
			SelectionChangeProc();
		}

		/// <summary>
		/// Every bound property is re-raised, since target group, pattern and stone size all depend
		/// on the selection. Only the count dialog command has a can-execute check to refresh.
		/// </summary>
		private void SelectionChangeProc()
		{
			this.RaiseAllPropertiesChanged();
			RaiseAllCommandCanExecuteChanged();
		}

		private void RaiseAllCommandCanExecuteChanged()
		{
			ShowRhinestoneCountDialogCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// The order of the bound raises depends on the target unit. For mm the minimum is raised
		/// before the spacing values and the maximum after them; for other units it is the other
		/// way round. Keep this order when adding spacing properties.
		/// </summary>
		private void RaisePropertyChangedByUnit(UnitConverter.Unit toUnit)
		{
			RaisePropertyChanged(() => SpaceStep);
			RaisePropertyChanged(() => Decimal);
			RaisePropertyChanged(() => DisplayUnit);

			if (toUnit == UnitConverter.Unit.mm)
			{
				RaisePropertyChanged(() => SpaceMinValue);
			}
			else
			{
				RaisePropertyChanged(() => SpaceMaxValue);
			}

			RaisePropertyChanged(() => AlongLineSpacing);
			RaisePropertyChanged(() => LatticeFillXSpacing);
			RaisePropertyChanged(() => LatticeFillYSpacing);
			RaisePropertyChanged(() => ContFillXSpacing);
			RaisePropertyChanged(() => ContFillYSpacing);
			RaisePropertyChanged(() => CircleFillSpacing);
			RaisePropertyChanged(() => FitFillXSpacing);
			RaisePropertyChanged(() => FitFillYSpacing);

			if (toUnit == UnitConverter.Unit.mm)
			{
				RaisePropertyChanged(() => SpaceMaxValue);
			}
			else
			{
				RaisePropertyChanged(() => SpaceMinValue);
			}
		}

		/// <summary>
		/// Created on first access. It can run while something is selected in the layer tree and
		/// path editing is off, and it logs an analytics event before opening the count dialog.
		/// </summary>
		public PropertyBindableCommand ShowRhinestoneCountDialogCommand =>
		showRhinestoneCountDialogCommand ?? (showRhinestoneCountDialogCommand = new PropertyBindableCommand(
			() =>
			{
				gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Rhinestone, GoogleAnalyticsConsts.GAAction_RhinestoneCount);
				baseDialogService.ShowRhinestoneCountDialog(CanvasViewModel, this);
			},
			() => CanvasViewModel?.LayerTreeCollection?.SelectedItems.Count != 0 && CanvasViewModel?.IsPathEditMode() != true)
			);

		/// <summary>
		/// Opens the bundled stone size table document through the file service.
		/// </summary>
		public PropertyBindableCommand ShowStoneSizeTableCommand =>
		showStoneSizeTableCommand ?? (showStoneSizeTableCommand = new PropertyBindableCommand(
			() => Mvx.IoCProvider.Resolve<IFileService>().ShowPDF("rhinestone.pdf"))
			);

		#endregion

		#region  for Rhinestone Option

		public string DisplayUnit => UnitManager.Instance.DisplayString;

		public double Decimal => UnitManager.Instance.Decimal;

		public ObservableCollection<PropertyDisplayObject<RhinestoneManager.ArrangementPatterns>> ArrangePatternCollection { get; private set; }
		/// <summary>
		/// Looks up the display entry for the arrangement type of the target parameters. With no
		/// rearrangeable group this is the type a default parameter set starts with.
		/// </summary>
		public PropertyDisplayObject<RhinestoneManager.ArrangementPatterns> SelectedArrangementPattern => ArrangePatternCollection.GetDisplayObject(targetRhinestoneArrangeParam().ArrangeType);

		private PropertyBindableCommand<PropertyDisplayObject<RhinestoneManager.ArrangementPatterns>>? arrangePatternSelectedCommand;
		public PropertyBindableCommand<PropertyDisplayObject<RhinestoneManager.ArrangementPatterns>> ArrangePatternSelectedCommand => arrangePatternSelectedCommand ?? (
			arrangePatternSelectedCommand = new PropertyBindableCommand<PropertyDisplayObject<RhinestoneManager.ArrangementPatterns>>(
				selectedItem =>
				{
					// Picking the pattern that is already shown does nothing, so no arrangement or
					// history step is made.
					if (SelectedArrangementPattern.Equals(selectedItem)) return;

					// Only a first selected layer with hierarchy 0 to 3 may be arranged. Hierarchy
					// 4 or deeper, or an empty selection, shows error E94005.
					if (!CanArrangeRhinestoneByHierarchy())
					{
						messageDialogService.ShowError(ErrorCode.E94005, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Rhinestone);
						return;
					}

					var arrangement = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					arrangement.ArrangeType = selectedItem.ModelValue;
					var label = GoogleAnalyticsExtension.GetRhinestoneArrangementLabel(arrangement.ArrangeType);
					gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Rhinestone, GoogleAnalyticsConsts.GAAction_FillPatterns, label);

					ArrangeRhineStone(arrangement);
					// Raised here as well because ArrangeRhineStone returns without refreshing
					// when the new pattern is None.
					RaisePropertyChanged(() => SelectedArrangementPattern);
				})
			);

		/// <summary>
		/// Only the first selected layer's hierarchy is checked, and other selected layers are not
		/// looked at.
		/// </summary>
		public bool CanArrangeRhinestoneByHierarchy() =>
			 CanvasViewModel.LayerTreeCollection.SelectedItems.Count > 0 && CanvasViewModel.LayerTreeCollection.SelectedItems[0].Hierarchy < 4;


		public double SpaceStep => UnitManager.Instance.RhinestoneSpacingStep;
		public int SizeStep => 1;
		public int AngleStep => 1;
		public int StepStep => 1;

		public double SpaceMinValue => UnitManager.Instance.RhinestoneSpacingMinValue;
		public double SpaceMaxValue => UnitManager.Instance.RhinestoneSpacingMaxValue;
		public int SizeMinValue => RhinestoneManager.Instance.MinStoneSizeSS();
		public int SizeMaxValue => RhinestoneManager.Instance.MaxStoneSizeSS();
		public int AngleMinValue => 0;
		/// <summary>
		/// Angle controls cover 0 to 359, slant 45 to 135 and circle step 2 to 50. The spacing
		/// bounds and step come from the unit manager, so they follow the display unit.
		/// </summary>
		public int AngleMaxValue => 359;
		public int SlantAngleMinValue => 45;
		public int SlantAngleMaxValue => 135;
		public int StepMinValue => 2;
		public int StepMaxValue => 50;

		/// <summary>
		/// Stone size as stored in the target parameters. Writing it logs the new size and starts a
		/// rearrangement, and it assumes a non-null value.
		/// </summary>
		private int? inputedStoneSizeForRhinestoneGroup
		{
			get => targetRhinestoneArrangeParam().RhinestoneSizeSS;
			set
			{
				var targetParam = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
				targetParam.RhinestoneSizeSS = value!.Value;
				gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Rhinestone, GoogleAnalyticsConsts.GAAction_StoneSize, targetParam.RhinestoneSizeSS.ToString());
				ArrangeRhineStone(targetParam);
			}
		}

		/// <summary>
		/// ラインストーングループオブジェクトが対象の「ラインストーンの石サイズ」<br/>
		/// ラインストーングループオブジェクト、かつ選択中の場合は直接値を持つ。<br/>
		/// </summary>
		public int? StoneSizeForRhinestoneGroup
		{
			get
			{
				if (RhinestoneManager.CanRearrangeRhinestone(Manager))
				{
					return inputedStoneSizeForRhinestoneGroup;
				}
				else
				{
					return stoneSizeForRhinestoneGroupFromNowOn;
				}
			}
			set
			{
				if (value is null) return;
				// The comparison uses the target parameters' size, not the remembered one. For
				// example, with no group selected the remembered size is 10; setting 16 passes
				// this check and then only updates the remembered size, so later default parameter
				// sets carry 16.
				if (inputedStoneSizeForRhinestoneGroup == value) return;

				// Only a selected rearrangeable group is rearranged. The remembered size is
				// updated either way, so new groups use the last size entered.
				if (RhinestoneManager.CanRearrangeRhinestone(Manager))
				{
					inputedStoneSizeForRhinestoneGroup = value;
				}
				stoneSizeForRhinestoneGroupFromNowOn = value;
				RaisePropertyChanged(() => StoneSizeForRhinestoneGroup);
				RaisePropertyChanged(() => StoneSize);
			}
		}

		/// <summary>
		/// True only when a tool is active, the selection is non-empty and every selected item is a
		/// free-form rhinestone that is not a pierce.
		/// </summary>
		private bool isOnlyRhinestoneFreeFormSelected => Manager?.ToolManager?.Current != null && Manager.SelectionManager.Items.Count != 0 &&
		Manager.SelectionManager.Items.All(e => e is RhinestoneFreeForm re && !e.AsFreeForm().IsPierce);

		private bool ToolIsInputRhinestone => Manager?.ToolManager?.Current is ToolInputRhinestone;

		/// <summary>
		/// フリーフォームラインストーン、または配置ツール
		/// </summary>
		internal int? StoneSizeForRhinestoneFreeForm
		{
			get
			{
				if (isOnlyRhinestoneFreeFormSelected && !ToolIsInputRhinestone)
				{
					// When only free-form rhinestones are selected, the layer tree supplies their
					// size. The input tool's own size is used only while that tool is active, and
					// otherwise null hides any value.
					return CanvasViewModel.LayerTreeCollection.GetProperty(scObject => (scObject as RhinestoneFreeForm)?.StoneSize);
				}
				else if (ToolIsInputRhinestone)
				{
					return ((ToolInputRhinestone)Manager.ToolManager.Current).StoneSize;
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value is null) return;
				// Writing the value that is already shown is ignored, as is any write before the
				// manager has a tool manager.
				if (Manager?.ToolManager == null || StoneSizeForRhinestoneFreeForm == value) return;

				int size = value!.Value;

				// The input tool's size is always set, even when that tool is not active, so the
				// next stones placed with it use this size.
				Manager.ToolManager.GetTool<ToolInputRhinestone>().StoneSize = size;

				if (Manager.SelectionManager.Items.OfType<RhinestoneFreeForm>().Count() > 0)
				{
					// The size change of all selected free forms runs inside one history scope.
					using var h = new HistoryProhibitManager(Manager.HistoryManager);
					foreach (var rs in Manager.SelectionManager.Items.OfType<RhinestoneFreeForm>())
					{
						rs.StoneSize = size;
					}
				}
				RaisePropertyChanged(() => StoneSizeForRhinestoneFreeForm);
				RaisePropertyChanged(() => StoneSize);
				// Other listeners learn of the new size through the messenger, after the bindings
				// have been raised.
				Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RhinestoneSizeChangedMessage(this));
			}
		}

		/// <summary>
		/// UIが参照するStoneSize
		/// </summary>
		public int? StoneSize
		{
			get
			{
				// The group path is used only while rhinestones are activated and the free-form
				// path is not visible. Otherwise reads and writes go to the free-form and input
				// tool size.
				if (StoneSizeForRhinestoneGroupVisible)
				{
					return StoneSizeForRhinestoneGroup;
				}
				else
				{
					return StoneSizeForRhinestoneFreeForm;
				}
			}
			set
			{
				if (StoneSizeForRhinestoneGroupVisible)
				{
					StoneSizeForRhinestoneGroup = value;
				}
				else
				{
					StoneSizeForRhinestoneFreeForm = value;
				}
			}
		}

		public bool StoneSizeEnable
		{
			get
			{
				if (StoneSizeForRhinestoneGroupVisible)
				{
					return StoneSizeForRhinestoneGroupEnable;
				}
				else
				{
					return StoneSizeForRhinestoneFreeFormEnable;
				}
			}
		}

		public double? AlongLineSpacing
		{
			get
			{
				// Spacing is stored in canvas units and shown in the display unit. Getters convert
				// out, and setters compare in display units before converting the new value back.
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().AlongLineSpacing);
			}
			set
			{
				if (value is null) return;
				if (AlongLineSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.AlongLineSpacing = UnitManager.Instance.ConvertUnitToSC(value)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? LatticeFillXSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().LatticeFillXSpacing);
			}
			set
			{
				if (value is null) return;
				if (LatticeFillXSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.LatticeFillXSpacing = UnitManager.Instance.ConvertUnitToSC(value)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? LatticeFillYSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().LatticeFillYSpacing);
			}
			set
			{
				if (value is null) return;
				if (LatticeFillYSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.LatticeFillYSpacing = UnitManager.Instance.ConvertUnitToSC(value)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? LatticeFillDirAngle
		{
			get
			{
				// Angles and the circle step are not unit dependent, so they pass through without
				// conversion.
				return targetRhinestoneArrangeParam().LatticeFillDirAngle;
			}
			set
			{
				if (value is null) return;
				if (LatticeFillDirAngle != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.LatticeFillDirAngle = value.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? LatticeFillSlantAngle
		{
			get
			{
				return targetRhinestoneArrangeParam().LatticeFillSlantAngle;
			}
			set
			{
				if (value is null) return;
				if (LatticeFillSlantAngle != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.LatticeFillSlantAngle = value.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? ContFillXSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().ContFillXSpacing);
			}
			set
			{
				if (value is null) return;
				if (ContFillXSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.ContFillXSpacing = UnitManager.Instance.ConvertUnitToSC(value!)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? ContFillYSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().ContFillYSpacing);
			}
			set
			{
				if (value is null) return;
				if (ContFillYSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.ContFillYSpacing = UnitManager.Instance.ConvertUnitToSC(value!)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? CircleFillSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().CircleFillSpacing);
			}
			set
			{
				if (value is null) return;
				if (CircleFillSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.CircleFillSpacing = UnitManager.Instance.ConvertUnitToSC(value!)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public int? CircleFillStep
		{
			get
			{
				return targetRhinestoneArrangeParam().CircleFillStep;
			}
			set
			{
				if (value is null) return;
				if (CircleFillStep != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.CircleFillStep = value!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? CircleFillStartAngle
		{
			get
			{
				return targetRhinestoneArrangeParam().CircleFillStartAngle;
			}
			set
			{
				if (value is null) return;
				if (CircleFillStartAngle != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					// The stored start angle is an integer, so fractions are dropped. For example,
					// 45.7 becomes 45.
					param.CircleFillStartAngle = (int)value.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? FitFillXSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().FitFillXSpacing);
			}
			set
			{
				if (value is null) return;
				if (FitFillXSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.FitFillXSpacing = UnitManager.Instance.ConvertUnitToSC(value)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? FitFillYSpacing
		{
			get
			{
				return UnitManager.Instance.ConvertUnitFromSC(targetRhinestoneArrangeParam().FitFillYSpacing);
			}
			set
			{
				if (value is null) return;
				if (FitFillYSpacing != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.FitFillYSpacing = UnitManager.Instance.ConvertUnitToSC(value)!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		public double? FitFillDirAngle
		{
			get
			{
				return targetRhinestoneArrangeParam().FitFillDirAngle;
			}
			set
			{
				if (value is null) return;
				if (FitFillDirAngle != value)
				{
					var param = new RhinestoneArrrangementParam(targetRhinestoneArrangeParam());
					param.FitFillDirAngle = value!.Value;
					ArrangeRhineStone(param);
				}
			}
		}

		/// <summary>
		/// False when an image, a pierce or a path-fitting object is selected, and also when the
		/// layer tree is null, because null compared with false is not equal.
		/// </summary>
		public bool ArrangementEnable =>
			this.CanvasViewModel.LayerTreeCollection?.IsImageElementSelected() == false &&
			this.CanvasViewModel.LayerTreeCollection?.IsPierceSelected() == false &&
			this.CanvasViewModel.LayerTreeCollection?.IsPathFittingSelected() == false &&
			RhinestoneManager.CanArrangeRhinestone(Manager);

		/// <summary>
		/// 再配置可能な状態かどうか
		/// </summary>
		private bool rearrangementEnable => this.CanvasViewModel.LayerTreeCollection != null &&
			RhinestoneManager.CanRearrangeRhinestone(Manager);

		/// <summary>
		/// 配置のターゲットとなる ラインストーングループ<br/>
		/// 再配置可能なオブジェクトが選択されていない場合は null
		/// </summary>
		/// <returns></returns>
		private OrderMadeRhinestoneGroup? targetRhinestoneGroup
		{
			get
			{
				// A group is a target only when exactly one item is selected and that item is an
				// order-made rhinestone group. Multiple selections or an empty selection give
				// null.
				if (Manager.SelectionManager.Count != 1)
				{
					return null;
				}
				else
				{
					var scObj = Manager.SelectionManager.Items.FirstOrDefault();
					if (scObj.IsOrderMadeRhinestoneGroup())
					{
						return scObj as OrderMadeRhinestoneGroup;
					}
					else
					{
						return null;
					}
				}
			}
		}

		/// <summary>
		/// 対象となるラインストーングループから配置パラメタを取り出す。<br/>
		/// 再配置可能な状態でない場合は 配置ツール用のパラメタを返す
		/// </summary>
		/// <returns></returns>
		private RhinestoneArrrangementParam targetRhinestoneArrangeParam()
		{
			if (rearrangementEnable)
			{
				return targetRhinestoneGroup!.ArrrangementParam;
			}
			else
			{
				// The remembered stone size is non-null in practice, because the group size setter
				// ignores null values.
				return new RhinestoneArrrangementParam() { RhinestoneSizeSS = stoneSizeForRhinestoneGroupFromNowOn!.Value };
			}
		}

		/// <summary>
		/// 「ラインストーンの石サイズ（ラインストーングループ）」が有効かどうか
		/// </summary>
		internal bool StoneSizeForRhinestoneGroupEnable => CanvasAccessUtil.ActivatedRhinestone && ArrangementEnable;

		/// <summary>
		/// 「ラインストーンの石サイズ（フリーフォームラインストーン）」が有効かどうか
		/// </summary>
		internal bool StoneSizeForRhinestoneFreeFormEnable => CanvasAccessUtil.ActivatedRhinestone && StoneSizeForRhinestoneFreeFormVisible &&
			Manager.SelectionManager.Items.All(e => e.AsFreeForm()?.IsPierce == false);

		/// <summary>
		/// 「ラインストーンの石サイズ（ラインストーングループ）」が表示されるかどうか
		/// </summary>
		internal bool StoneSizeForRhinestoneGroupVisible => CanvasAccessUtil.ActivatedRhinestone &&
			!StoneSizeForRhinestoneFreeFormVisible;

		/// <summary>
		/// 「ラインストーンの石サイズ（フリーフォームラインストーン）」が表示されるかどうか
		/// </summary>
		internal bool StoneSizeForRhinestoneFreeFormVisible =>
			ToolIsInputRhinestone || isOnlyRhinestoneFreeFormSelected;

		/// <summary>
		/// These flags pick which option block is shown. All follow SelectedArrangementPattern and
		/// so change with the selection.
		/// </summary>
		public bool IsOptionVisible => SelectedArrangementPattern.ModelValue != RhinestoneManager.ArrangementPatterns.None;
		public bool IsAlongLine => SelectedArrangementPattern.ModelValue == RhinestoneManager.ArrangementPatterns.AlongLine;
		public bool IsLatticeFill => SelectedArrangementPattern.ModelValue == RhinestoneManager.ArrangementPatterns.LatticeFill;
		public bool IsContFill => SelectedArrangementPattern.ModelValue == RhinestoneManager.ArrangementPatterns.ContourFill;
		public bool IsCircleFill => SelectedArrangementPattern.ModelValue == RhinestoneManager.ArrangementPatterns.CircularFill;
		public bool IsFitFill => SelectedArrangementPattern.ModelValue == RhinestoneManager.ArrangementPatterns.FitFill;

		#endregion
	}
}
