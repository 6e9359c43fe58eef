/*
 * Backs the editor's toolbar. It exposes zoom, tool-switching, point-editing and outline
 * open/close commands that act on the canvas held by CanvasViewModel, plus visibility flags read
 * from ControlViewModel and PropertyViewModelBase. Zoom goes through the ZoomValue property, which
 * reads and writes the scale percent via CanvasSettingManager and then re-raises the step
 * properties and command states that depend on it. Events from the canvas and the property view
 * model become property-change notifications, so bindings re-query state rather than caching it.
 * Most commands are created on first read and cached, and several edits run inside a
 * HistoryProhibitManager scope on the canvas history manager.
 */
using System;
using System.Linq;
using RenveLor.Core.Models;
using RenveLor.Core.Models.Canvas.Tool;
using RenveLor.Core.Services;
using MvvmCross.ViewModels;
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Tool;

namespace RenveLor.Core.ViewModels
{
	public class ToolBarViewModel : MvxViewModel
	{
		public PropertyViewModelBase PropertyViewModelBase { get; private set; }

		public CanvasViewModel CanvasViewModel { get; private set; }

		public ControlViewModel ControlViewModel { get; private set; }

		private RenveLor.Core.Services.IGoogleAnalyticsService gaService;

		/// <summary>
		/// Zoom step size in percent; the increment and decrement steps snap the zoom to multiples
		/// of this value.
		/// </summary>
		private static readonly int zoomRange = 10;

		/// <summary>
		/// Subscribes to the canvas zoom-scale and tool-mode events and to property changes on
		/// PropertyViewModelBase; the finalizer detaches the same three handlers. The analytics
		/// service is resolved once here and is used by the ZoomValue setter and by ZoomCommand.
		/// </summary>
		public ToolBarViewModel(CanvasViewModel canvasViewModel, PropertyViewModelBase propertyViewModelBase, ControlViewModel controlViewModel)
		{
			CanvasViewModel = canvasViewModel;
			CanvasViewModel.ZoomScaleChanged += CanvasViewModelZoomScaleChanged;
			CanvasViewModel.ToolModeChanged += CanvasViewModel_ToolModeChanged;

			this.PropertyViewModelBase = propertyViewModelBase;
			this.PropertyViewModelBase.OnPropertiesChanged += this.PropertyViewModelBase_OnPropertiesChanged;
			this.ControlViewModel = controlViewModel;

			// Built over the same canvas view model, so outline state and actions are computed
			// from the live selection.
			this.OpenAndCloseFunc = new OpenAndCloseFunction(canvasViewModel);
			gaService = CDI.Resolve<RenveLor.Core.Services.IGoogleAnalyticsService>();
		}

		/// <summary>
		/// Stone-size visibility depends on state outside this class, so a tool change re-raises
		/// only that one flag.
		/// </summary>
		private void CanvasViewModel_ToolModeChanged()
		{
			RaisePropertyChanged(() => this.StoneSizeVisible);
		}

		/// <summary>
		/// Detaches the three handlers attached in the constructor; it runs only when the object is
		/// finalized.
		/// </summary>
		~ToolBarViewModel()
		{
			this.CanvasViewModel.ZoomScaleChanged -= CanvasViewModelZoomScaleChanged;
			this.CanvasViewModel.ToolModeChanged -= CanvasViewModel_ToolModeChanged;
			this.PropertyViewModelBase.OnPropertiesChanged -= this.PropertyViewModelBase_OnPropertiesChanged;
		}

		/// <summary>
		/// Any property change on the property view model refreshes every binding here, since flags
		/// such as PierceSpacingVisible read from it.
		/// </summary>
		private void PropertyViewModelBase_OnPropertiesChanged()
		{
			this.RaiseAllPropertiesChanged();
		}

		/// <summary>
		/// Runs when the canvas scale changes elsewhere: it refreshes the zoom value and both step
		/// sizes, then rescales the ruler to match.
		/// </summary>
		private void CanvasViewModelZoomScaleChanged()
		{
			RaisePropertyChanged(() => this.ZoomValue);
			RaisePropertyChanged(() => this.ZoomIncrementStep);
			RaisePropertyChanged(() => this.ZoomDecrementStep);

			CanvasSettingManager.Instance.SetRulerScale(this.CanvasViewModel.CanvasManager);
		}

		/// <summary>
		/// Reads the scale percent from the canvas manager on every access; no value is stored in
		/// this class.
		/// </summary>
		public double ZoomValue
		{
			get
			{
				return CanvasSettingManager.Instance.GetScalePercent(this.CanvasViewModel.CanvasManager);
			}

			set
			{
				// Returning on equality skips the analytics event and all notifications when a
				// binding writes back the current value.
				if (ZoomValue.CompareTo(value) == 0)
				{
					return;
				}
				
				// The event is tracked before clamping, so a request below the minimum still
				// counts as a zoom.
				gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Zoom, "", 1);

				// Only the lower bound is applied here; this setter has no upper clamp, and
				// ZoomInCommand limits the top through its can-execute check.
				if (value < this.CanvasViewModel.ZoomMinValue)
				{
					value = this.CanvasViewModel.ZoomMinValue;
				}
				// The settings object is created before the scale is set, and its Update is called
				// after; keep SetScalePercent between the two.
				var setting = new CanvasSettingOnZoom(this.CanvasViewModel.CanvasManager.CanvasManager);

				CanvasSettingManager.Instance.SetScalePercent(this.CanvasViewModel.CanvasManager, value);

				setting.Update();

				// Raises the same notifications as the ZoomScaleChanged handler and also refreshes
				// the zoom-in and zoom-out can-execute states.
				RaisePropertyChanged(() => this.ZoomValue);
				RaisePropertyChanged(() => this.ZoomIncrementStep);
				RaisePropertyChanged(() => this.ZoomDecrementStep);

				ZoomInCommand.RaiseCanExecuteChanged();
				ZoomOutCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Distance up to the next multiple of zoomRange. Example: 123.4 rounds to 123, mod gives
		/// 3, so the step is 7 and zooming in lands on 130; at exactly 120 the mod is 0 and the
		/// step is a full 10. Math.Round sends halves to the even number, so 122.5 counts as 122.
		/// </summary>
		public int ZoomIncrementStep
		{
			get
			{
				var mod = ((int)System.Math.Round(this.ZoomValue)) % zoomRange;
				return zoomRange - mod;
			}
		}

		/// <summary>
		/// Distance down to the previous multiple of zoomRange, or a full step when already on one.
		/// Example: 123 gives 3 (down to 120); 120 gives 10 (down to 110).
		/// </summary>
		public int ZoomDecrementStep
		{
			get
			{
				var mod = ((int)System.Math.Round(this.ZoomValue)) % zoomRange;
				return mod == 0 ? zoomRange : mod;
			}
		}

		#region Rhinestone 

		/// <summary>
		/// Needs all three rhinestone flags: visible, enabled and option visible.
		/// </summary>
		internal bool StoneSizeForRhinestoneGroupVisible
		{
			get
			{
				return this.ControlViewModel.RhinestoneViewModelInstance.StoneSizeForRhinestoneGroupVisible
					&& this.ControlViewModel.RhinestoneViewModelInstance.StoneSizeForRhinestoneGroupEnable 
					&& this.ControlViewModel.RhinestoneViewModelInstance.IsOptionVisible;
			}
		}

		/// <summary>
		/// Free-form needs only its visible and enabled flags.
		/// </summary>
		internal bool StoneSizeForRhinestoneFreeFormVisible
		{
			get
			{
				return this.ControlViewModel.RhinestoneViewModelInstance.StoneSizeForRhinestoneFreeFormVisible 
					&& this.ControlViewModel.RhinestoneViewModelInstance.StoneSizeForRhinestoneFreeFormEnable;
			}
		}

		//
		// Summary:
		//     Gets a flag that indicates whether the stone size is visible.
		public bool StoneSizeVisible
		{
			get
			{
				return this.StoneSizeForRhinestoneGroupVisible || this.StoneSizeForRhinestoneFreeFormVisible;
			}
		}
		#endregion

		#region Pierce

		//
		// Summary:
		//     Gets a flag that indicates whether the point pierce spacing is visible.
		public bool PierceSpacingVisible
		{
			get
			{
				// Both flags must be true; a change to either reaches the view through
				// PropertyViewModelBase_OnPropertiesChanged.
				return PropertyViewModelBase.ShouldEnableForPierceSpacing && PropertyViewModelBase.PierceSpacingIsVisible;
			}
		}
		#endregion

		private bool controlPointIsInvisible = false;

		/// <summary>
		/// Holds the inverse of what the canvas takes: true here hides control points, so the
		/// canvas is passed the negated value. The canvas is called only when the value actually
		/// changes.
		/// </summary>
		public bool ControlPointIsInvisible
		{
			get { return controlPointIsInvisible; }
			set
			{
				if (controlPointIsInvisible != value)
				{
					controlPointIsInvisible = value;
					CanvasViewModel.CanvasManager.SCObjectImpl.SetControlPointVisibility(!controlPointIsInvisible);
					RaisePropertyChanged(() => this.ControlPointIsInvisible);
				}
				
			}
		}

		#region commands
		private PropertyBindableCommand pointerCommand;

		public PropertyBindableCommand PointerCommand
		{
			get
			{
				// Ends any text edit before switching to the select tool; ZoomCommand and
				// HandCommand do the same before their own tool switches.
				return pointerCommand ?? (pointerCommand = new PropertyBindableCommand(() =>
				{
					this.CanvasViewModel.CanvasManager.TextObjectCanvasManager.EndTextEdit();
					this.CanvasViewModel.CanvasManager.ToolManager.ChangeTool<ToolSelect>();
				}));
			}
		}

		private PropertyBindableCommand fitToScreenCommand;

		public PropertyBindableCommand FitToScreenCommand
		{
			get
			{
				// Fits the canvas and then returns to the select tool; this path changes the scale
				// without the ZoomValue setter, so no zoom analytics event is tracked.
				// FitToSelectionCommand and FitToAllContentCommand follow the same pattern.
				return fitToScreenCommand ?? (fitToScreenCommand = new PropertyBindableCommand(() =>
				{
					CanvasSettingManager.Instance.FitCanvasToScreen(this.CanvasViewModel.CanvasManager);
					this.CanvasViewModel.CanvasManager.ToolManager.ChangeTool<ToolSelect>();
				}));
			}
		}

		private PropertyBindableCommand fitToSelectionCommand;

		public PropertyBindableCommand FitToSelectionCommand
		{
			get
			{
				return fitToSelectionCommand ?? (fitToSelectionCommand = new PropertyBindableCommand(() =>
				{
					CanvasSettingManager.Instance.ZoomToSelectedShapes(this.CanvasViewModel.CanvasManager);
					this.CanvasViewModel.CanvasManager.ToolManager.ChangeTool<ToolSelect>();					
				}));
			}
		}

		private PropertyBindableCommand fitToAllContentCommand;

		public PropertyBindableCommand FitToAllContentCommand
		{
			get
			{
				return fitToAllContentCommand ?? (fitToAllContentCommand = new PropertyBindableCommand(() =>
				{
					CanvasSettingManager.Instance.ZoomToAllShapes(this.CanvasViewModel.CanvasManager);
					this.CanvasViewModel.CanvasManager.ToolManager.ChangeTool<ToolSelect>();
				}));
			}
		}

		private PropertyBindableCommand<int> zoomPercentCommand;

		public PropertyBindableCommand<int> ZoomPercentCommand
		{
			get
			{
				return zoomPercentCommand ?? (zoomPercentCommand = new PropertyBindableCommand<int>(percent =>
				{
					// Goes through the ZoomValue setter, so a preset percent gets the minimum
					// clamp, the analytics event and all notifications.
					ZoomValue = percent;
				}));
			}
		}

		private PropertyBindableCommand zoomCommand;

		public PropertyBindableCommand ZoomCommand
		{
			get
			{
				return zoomCommand ?? (zoomCommand = new PropertyBindableCommand(() =>
				{
					gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Zoom_Tool, "", 1);
					this.CanvasViewModel.CanvasManager.TextObjectCanvasManager.EndTextEdit();
					this.CanvasViewModel.CanvasManager.ToolManager.ChangeTool<ToolZoomEx>();
				}));
			}
		}

		private PropertyBindableCommand zoomInCommand;
		
		public PropertyBindableCommand ZoomInCommand
		{
			get
			{
				// Adds ZoomIncrementStep so the result lands on a multiple of zoomRange. It is
				// enabled only while the rounded zoom is below ZoomMaxValue, and the setter
				// refreshes this check after every change.
				return zoomInCommand ?? (zoomInCommand = new PropertyBindableCommand(() =>
				{
					this.ZoomValue += ZoomIncrementStep;
				},
                    () => Math.Round(this.ZoomValue, 0) < this.CanvasViewModel.ZoomMaxValue));
			}
		}

		private PropertyBindableCommand zoomOutCommand;

		public PropertyBindableCommand ZoomOutCommand
		{
			get
			{
				// Subtracts ZoomDecrementStep, snapping down to a multiple of zoomRange. It is
				// enabled only while the rounded zoom is above ZoomMinValue, and the setter raises
				// any overshoot back up to that minimum.
				return zoomOutCommand ?? (zoomOutCommand = new PropertyBindableCommand(() =>
				{
					this.ZoomValue -= ZoomDecrementStep;
				},
                    () => this.CanvasViewModel.ZoomMinValue < Math.Round(this.ZoomValue, 0)));
			}
		}

		private PropertyBindableCommand handCommand;

		public PropertyBindableCommand HandCommand
		{
			get
			{
				return handCommand ?? (handCommand = new PropertyBindableCommand(() =>
				{
                    this.CanvasViewModel.CanvasManager.TextObjectCanvasManager.EndTextEdit();
                    this.CanvasViewModel.CanvasManager.ToolManager.ChangeTool<ToolMove>();
				}));
			}
		}

		public PropertyBindableCommand ConvertToShapeCommand
		{
			get
			{
				// Forwards the layer tree's command; the result is null if the canvas or layer
				// tree view model is missing.
				return this.CanvasViewModel?.LayerTreeViewModel?.ConvertToShapeCommand;
			}
		}

		/// <summary>
		/// Always false, so a control bound to it stays hidden whatever ConvertToShapeCommand
		/// holds.
		/// </summary>
		public bool ConvertToShapeIsVisible
		{
			get
			{
				return false;
			}
		}

		public bool CanExecutePointControl
		{
			get
			{
				return IsSelectedPoint();
			}
		}

		public bool CanExecuteLineControl
		{
			get
			{
                // Line controls need at least one selected point and at least one selected
                // segment.
                return (IsSelectedPoint() && IsSelectedLine());
			}
		}

        private bool IsSelectedPoint()
        {
            // A null anywhere in the chain makes the count null, and null > 0 is false, so missing
            // managers read as an empty selection. Count() enumerates the selection on each call.
            return  (this.CanvasViewModel?.CanvasManager?.ElementManager?.GetSelectedPoints()?.Count()) > 0;
        }

        private bool IsSelectedLine()
        {
            return  (this.CanvasViewModel?.CanvasManager?.ElementManager?.GetSelectedSegments()?.Count()) > 0;
        }

        private PropertyBindableCommand addPointCommand;

		public PropertyBindableCommand AddPointCommand
		{
			get
			{
				return addPointCommand ?? (addPointCommand = new PropertyBindableCommand(() =>
				{
                    // The insertion runs inside a HistoryProhibitManager scope that is disposed as
                    // soon as it returns; RemovePointCommand, the segment-type setter and the
                    // outline actions use the same wrapping.
                    using (new HistoryProhibitManager(CanvasViewModel.CanvasManager.HistoryManager)){
                        this.CanvasViewModel.CanvasManager.ElementManager.InsertFreeFormPoint();
                    }
				}));
			}
		}

		private PropertyBindableCommand removePointCommand;

		public PropertyBindableCommand RemovePointCommand
		{
			get
			{
				return removePointCommand ?? (removePointCommand = new PropertyBindableCommand(() =>
				{
                    using (new HistoryProhibitManager(CanvasViewModel.CanvasManager.HistoryManager))
                    {
                        this.CanvasViewModel.CanvasManager.SCObjectImpl.DeleteFreeFormPoint();
                    }
				}));
			}
		}

        public bool IsSymmetricalMode
        {
            get
            {
                // Null-safe read that defaults to false; the setter below dereferences the same
                // chain without null checks.
                return this.CanvasViewModel?.CanvasManager?.SCObjectImpl?.IsControlPointLink ?? false;
            }
            set
            {
                if (this.CanvasViewModel.CanvasManager.SCObjectImpl.IsControlPointLink != value)
                {
                    this.CanvasViewModel.CanvasManager.SCObjectImpl.IsControlPointLink = value;
                    RaisePropertyChanged(() => IsSymmetricalMode);
                }
            }
        }

        public enum SegmentLineType
        {
            Straight,
            Curve,
            None
        }

        /// <summary>
        /// Decided by the first selected segment only: Line gives Straight, Bezier gives Curve, and
        /// any other type or an empty selection gives None.
        /// </summary>
        public SegmentLineType SelectionSegmentLineType
        {
            get
            {
                if ( !IsSelectedLine() )
                {
                    return SegmentLineType.None;
                }
                else
                {
                    var sel = this.CanvasViewModel.CanvasManager.ElementManager.GetSelectedSegments().FirstOrDefault();
                    if( sel is ScanCanvas.Figure.Line )
                    {
                        return SegmentLineType.Straight;
                    }
                    else if( sel is ScanCanvas.Figure.Bezier )
                    {
                        return SegmentLineType.Curve;
                    }
                    else
                    {
                        return SegmentLineType.None;
                    }
                }
            }
            set
            {
                // The comparison uses the first segment's type. Setting None matches no case, so
                // nothing changes, but the notification is still raised.
                if (SelectionSegmentLineType != value)
                {
                    switch (value)
                    {
                        case SegmentLineType.Straight:
                            using (new HistoryProhibitManager(CanvasViewModel.CanvasManager.HistoryManager))
                            {
                                CanvasViewModel.CanvasManager.SCObjectImpl.SetSegmentType(ScanCanvas.Figure.FreeFormSegmentType.Line);
                            }
                            break;
                        case SegmentLineType.Curve:
                            using (new HistoryProhibitManager(CanvasViewModel.CanvasManager.HistoryManager))
                            {
                                CanvasViewModel.CanvasManager.SCObjectImpl.SetSegmentType(ScanCanvas.Figure.FreeFormSegmentType.Bezier);
                            }
                            break;
                    }
                    RaisePropertyChanged(() => SelectionSegmentLineType);
                }
            }
        }

        /// <summary>
        /// Names the action available for the selected outline: Open when its figure is closed,
        /// Close when it is open, and None when there is not exactly one selected start or end
        /// point.
        /// </summary>
        public enum functionShouldExecute
		{
			Open,
			Close,
			None
		}

		public OpenAndCloseFunction OpenAndCloseFunc { get; private set; }

		/// <summary>
		/// Decides from the canvas selection whether the outline can be opened or closed, and
		/// supplies the matching action; the state is recomputed on every read.
		/// </summary>
		public class OpenAndCloseFunction
		{
			private CanvasViewModel canvasViewModel;

			/// <summary>
			/// Returns a new delegate chosen when the property is read, so invoking it later runs
			/// the action picked at read time. For None it returns a no-op.
			/// </summary>
			public Action Function
			{
				get
				{
					switch (GetFunctionShouldExecute())
					{
						case functionShouldExecute.Open:
							return () =>
							{
                                using (new HistoryProhibitManager(canvasViewModel.CanvasManager.HistoryManager))
                                {
                                    canvasViewModel.CanvasManager.ElementManager.OpenOutline();
                                }
                            };

						case functionShouldExecute.Close:
							return () =>
							{
                                using (new HistoryProhibitManager(canvasViewModel.CanvasManager.HistoryManager))
                                {
                                    canvasViewModel.CanvasManager.ElementManager.CloseOutline();
                                }
                            };

						default:
							return () => {};
					}
				}
			}

			public bool CanExecute
			{
				get
				{
					switch (GetFunctionShouldExecute())
					{
						case functionShouldExecute.Open:
						case functionShouldExecute.Close:
							return true;

						default:
							return false;
					}
				}
			}

			public OpenAndCloseFunction(CanvasViewModel canvasViewModel)
			{
				this.canvasViewModel = canvasViewModel;
			}

			public functionShouldExecute GetFunctionShouldExecute()
			{
				if (this.canvasViewModel?.CanvasManager?.ElementManager == null)
				{
					return functionShouldExecute.None;
				}

				var StartEndPoints = this.canvasViewModel.CanvasManager.ElementManager.GetSelectedStartEndPoints().ToList();

				// Exactly one selected start or end point is needed; zero, two or more give None,
				// as does a missing element manager.
				if (StartEndPoints.Count == 1)
				{
					if (StartEndPoints.FirstOrDefault().Figure.Closed)
					{
						return functionShouldExecute.Open;
					}
					else
					{
						return functionShouldExecute.Close;
					}
				}
				else
					return functionShouldExecute.None;
			}
		}



		public functionShouldExecute OutlineStatus
		{
			get
			{
				return this.OpenAndCloseFunc.GetFunctionShouldExecute();
			}

			set
			{
				// The requested value is not used to pick the action: any value that differs from
				// the current state, None included, runs the one action the selection allows.
				// Example: a closed figure gives state Open, so setting Close runs OpenOutline.
				if (this.OpenAndCloseFunc.GetFunctionShouldExecute() != value)
				{
					this.OpenAndCloseFunc.Function();
				}
			}
		}

		public bool CanChageOutlineStatus
		{
			get
			{
				// True whenever the state is Open or Close.
				return this.OpenAndCloseFunc.CanExecute;
			}
		}
		#endregion
	}
}
