/*
 * View model for the canvas edit area settings: area type, direction, width and height, print
 * mark, mat image, grid, ruler and measurement unit. Almost no value is stored here. Getters read
 * the singleton CanvasSettingManager, CanvasAreaSizeManager and UnitManager through the canvas
 * Manager each time, and setters write back to those managers and then raise change notifications
 * for every dependent property. Area type and direction changes both go through updateCanvasSize,
 * which picks the size for the type before calling SetCanvasType. A manager-initialized event or a
 * FileStateUpdatedMessage refreshes every binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

using TORMENEX.Core.DisplayObject;
using TORMENEX.Core.Utils;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using Strings = RenveLor.Resources.Strings.Resources;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using ScanCanvas;
using static ScanCanvas.Geometry.UnitConverter;

namespace RenveLor.Core.ViewModels
{
    public class EditAreaViewModel : MvxViewModel
    {
        /// <summary>
        /// Held in a field so the receiver stays reachable for as long as this view model; its
        /// callback re-raises every property when a file state update is published.
        /// </summary>
        MvxMessageReceiver<FileStateUpdatedMessage> messageReceiver;

        IGoogleAnalyticsService gaService;

        public CanvasViewModel CanvasViewModel { get; private set; }

        /// <summary>
        /// Forwarded on each access rather than captured, so every settings getter and setter below
        /// always talks to whatever CanvasManager the canvas view model currently holds.
        /// </summary>
        public Manager Manager => CanvasViewModel.CanvasManager;

        public EditAreaViewModel(CanvasViewModel viewModel)
        {
            CanvasViewModel = viewModel;
            // Unit and direction lists are built once here, while the area type list is rebuilt on
            // every read because its contents are refreshed after a unit change.
            UnitDisplayCollection = new UnitDisplayObjectCreator().CreatePropertyObservableCollection();
            DirectionDisplayCollection = new CanvasAreaDirectionDisplayObjectCreator().CreatePropertyObservableCollection();
            // Defaults can only be applied once the canvas manager exists, so they are deferred to
            // this event instead of being set in the constructor.
            CanvasViewModel.OnManagerInitialized += CanvasViewModel_OnManagerInitialized;
            messageReceiver = new MvxMessageReceiver<FileStateUpdatedMessage>(message => RaiseAllPropertiesChanged());
            gaService = CDI.Resolve<IGoogleAnalyticsService>();
        }

        void CanvasViewModel_OnManagerInitialized()
        {
            // Applies the default canvas settings first and only then refreshes all bindings, so
            // every getter reads the initialized state.
            CanvasSettingManager.Instance.SetCanvasViewDefaultSetting(Manager);
            RaiseAllPropertiesChanged();
        }

        public ObservableCollection<PropertyDisplayObject<Unit>> UnitDisplayCollection { get; private set; }

        public ObservableCollection<PropertyDisplayObject<CanvasAreaType>> CanvasTypeDisplayCollection
        {
            get
            {
                // Each read returns a new collection built from AreaTypeCollection; SelectedUnit
                // raises a change for this property so the list is re-read after the unit
                // switches.
                return new CanvasAreaTypeDisplayObjectCreator().CreatePropertyObservableCollection(CanvasAreaSizeManager.Instance.AreaTypeCollection);
            }
        }

        public ObservableCollection<PropertyDisplayObject<CanvasAreaDirection>> DirectionDisplayCollection { get; private set; }

        /// <summary>
        /// Plain auto-property with no notification of its own; only
        /// ForceUpdateSelectedCanvasAreaType raises a change for it.
        /// </summary>
        public int SelectedCanvasAreaTypeIndex { get; set; }

        private void ForceUpdateSelectedCanvasAreaType()
        {
            // Going through -1 first gives a bound selector two distinct changes, so it re-applies
            // the selection even when the index is unchanged (for example 2, then -1, then 2
            // again) after the type list was rebuilt.
            SelectedCanvasAreaTypeIndex = -1;
            RaisePropertyChanged(() => SelectedCanvasAreaTypeIndex);
            SelectedCanvasAreaTypeIndex = CanvasTypeDisplayCollection.IndexOf(SelectedCanvasAreaType);
            RaisePropertyChanged(() => SelectedCanvasAreaTypeIndex);
        }

        public PropertyDisplayObject<CanvasAreaType> SelectedCanvasAreaType
        {
            get
            {
                // The selected type is not stored; it is derived from the canvas manager's current
                // type, so it changes as soon as SetCanvasType runs.
                var canvasMatType = CanvasAreaSizeManager.Instance.GetAreaTypeFromCanvasType(Manager.CanvasManager.Type);
                return CanvasTypeDisplayCollection.GetDisplayObject(canvasMatType);
            }
            set
            {
                if (value == null)
                    return;

                // Compares model values rather than display objects, so picking the already active
                // type does nothing.
                if (SelectedCanvasAreaType?.ModelValue == value.ModelValue)
                    return;

                // Roll feeder and tiling areas cannot keep a print mark (ShouldEnableForPrintMark
                // is false for them), so the user must agree to hide it first. Declining leaves
                // the canvas type untouched.
                if (PrintMarkVisible && (value.ModelValue == CanvasAreaType.RollFeeder || value.ModelValue == CanvasAreaType.Tiling))
                {
                    var message = value.ModelValue == CanvasAreaType.RollFeeder ? Strings.MESSAGE_BODY_HIDE_PRINT_MARK_ROLLFEEDER : Strings.MESSAGE_BODY_HIDE_PRINT_MARK_LARGE_TILING;
                    if (CDI.Resolve<IMessageDialogService>().ShowQuestion(Strings.MESSAGE_TITLE_HIDE_PRINT_MARK, message))
                    {
                        PrintMarkVisible = false;
                    }
                    else
                    {
                        // I feel raising the event twice is wastefull. but if I don't do this, the ui will keep the unchanged state of the control
                        Manager.UIContext.BeginInvoke(()=>{
                            // Queued on the UI context so it runs after this setter returns and
                            // the control re-reads the unchanged type from the canvas.
                            RaisePropertyChanged(() => SelectedCanvasAreaType);
                        });
                        return;
                    }
                }
                // Reached only after any print mark prompt was accepted or was not needed.
                updateCanvasType(value.ModelValue);
            }
        }

        public PropertyDisplayObject<CanvasAreaDirection> SelectedDirection
        {
            get
            {
                var canvasMatType = CanvasAreaSizeManager.Instance.GetDirectionFromCanvasType(Manager.CanvasManager.Type);
                return DirectionDisplayCollection.GetDisplayObject(canvasMatType);
            }
            set
            {
                // Compares display object references, unlike the area type setter, which compares
                // ModelValue.
                if (value != null && SelectedDirection != value)
                {
                    updateDirection(value.ModelValue);
                }
            }
        }

        /// <summary>
        /// Keeps the current direction unless the new type does not support one, in which case
        /// Portrait is used so the mat type conversion gets a valid pair.
        /// </summary>
        private void updateCanvasType(CanvasAreaType type)
        {
            var direction = SelectedDirection.ModelValue;

            if (!CanvasAreaSizeManager.Instance.IsDirectionAvailable(type))
            {
                direction = CanvasAreaDirection.Portrait;
            }

            updateCanvasSize(type, direction);
        }

        private void updateDirection(CanvasAreaDirection direction)
        {
            // Keeps the current area type and only swaps the direction.
            updateCanvasSize(SelectedCanvasAreaType.ModelValue, direction);
        }

        /// <summary>
        /// Runs before SetCanvasType, so SelectedCanvasAreaType and SelectedDirection still report
        /// the previous state here. The roll feeder branch relies on that to tell a direction flip
        /// on an existing roll feeder apart from a switch into roll feeder.
        /// </summary>
        private void updateCanvasSize(CanvasAreaType type, CanvasAreaDirection direction)
        {
            switch (type)
            {
                case CanvasAreaType.Free:
                    // Free keeps the current width and height but clamps each to the maximum
                    // before applying them.
                    AreaWidth = Math.Min(AreaWidth.Value, AreaSizeWidthMaxValue);
                    AreaHeight = Math.Min(AreaHeight.Value, AreaSizeHeightMaxValue);
                    CanvasSettingManager.Instance.SetCanvasType(Manager, CanvasMatType.Free, AreaWidth, AreaHeight);
                    break;
                case CanvasAreaType.Tiling: {
                    // Tiling uses a square whose side is the default large tiling length converted
                    // from SC units into the current display unit.
                    var largeTilingSize = UnitManager.Instance.ConvertUnitFromSC(CanvasAreaSizeManager.DEFAULT_LARGE_TILING_LENGTH_SC);
                    CanvasSettingManager.Instance.SetCanvasType(Manager, CanvasMatType.TilingLarge, largeTilingSize, largeTilingSize);
                    break;
                }
                case CanvasAreaType.RollFeeder: {
                    double? w = AreaWidth;
                    double? h = AreaHeight;
                    var currentCanvasType = SelectedCanvasAreaType.ModelValue;
                    var currentDirection = SelectedDirection.ModelValue;
                    // Example: a roll feeder area of width 300 and height 500 flipping direction
                    // becomes width 500 and height 300. Switching in from another type instead
                    // resets both sides to the default roll feeder length.
                    if (currentCanvasType == CanvasAreaType.RollFeeder && currentDirection != direction)
                    {
                        w = AreaHeight;
                        h = AreaWidth;
                    }
                    else if (currentCanvasType != CanvasAreaType.RollFeeder)
                    {
                        h = w = UnitManager.Instance.ConvertUnitFromSC(CanvasAreaSizeManager.DEFAULT_ROLLFEEDER_LENGTH_SC);
                    }
                    var canvasType = CanvasAreaSizeManager.Instance.ConvertToCanvasMatType(type, direction);
                    CanvasSettingManager.Instance.SetCanvasType(Manager, canvasType, w, h);
                    break;
                }
                default:
                    // Every other area type has a fixed size given by its mat type, so no width or
                    // height is passed.
                    var matType = CanvasAreaSizeManager.Instance.ConvertToCanvasMatType(type, direction);
                    CanvasSettingManager.Instance.SetCanvasType(Manager, matType);
                    break;
            }

            // Whether the print mark and mat commands can run depends on the area type, so bound
            // buttons are told to re-query.
            ChangeMatImageVisibleCommand.RaiseCanExecuteChanged();
            ChangePrintMarkVisibleCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(() => AreaSizeWidthMaxValue);
            RaisePropertyChanged(() => AreaSizeHeightMaxValue);
            RaisePropertyChanged(() => AreaSizeMinValue);

            // Refreshes every remaining binding, including the type and direction selectors that
            // now read the new canvas type.
            RaiseAllPropertiesChanged();
        }

        public bool IsFixedSize
        {
            // Read from the canvas settings each time, so it follows whatever type
            // updateCanvasSize or the width and height setters last applied.
            get { return CanvasSettingManager.Instance.IsFixedSize(Manager); }
        }

        public double? AreaWidth
        {
            get { return CanvasSettingManager.Instance.GetCanvasAreaWidth(Manager); }
            set
            {
                // Null input and an unchanged width are ignored. Otherwise the canvas is
                // re-applied with the current type, direction and height and only the width
                // replaced.
                if (value.HasValue)
                {
                    if (AreaWidth != value)
                    {
                        var type = CanvasAreaSizeManager.Instance.ConvertToCanvasMatType(SelectedCanvasAreaType.ModelValue, SelectedDirection.ModelValue);
                        CanvasSettingManager.Instance.SetCanvasType(Manager, type, value, AreaHeight);
                        // Re-raised because SetCanvasType may change what the type selector and
                        // the mat-visibility enablement read back from the canvas.
                        RaisePropertyChanged(() => SelectedCanvasAreaType);
                        RaisePropertyChanged(() => AreaWidth);
                        RaisePropertyChanged(() => ShouldEnableForMatVisible);
                    }
                }
            }
        }
        public double? AreaHeight
        {
            get
            {
                return CanvasSettingManager.Instance.GetCanvasAreaHeight(Manager);
            }
            set
            {
                if (value.HasValue)
                {
                    // Mirrors the width setter: null and unchanged values are ignored, and the
                    // current width is kept while the height is replaced.
                    if (AreaHeight != value)
                    {
                        var type = CanvasAreaSizeManager.Instance.ConvertToCanvasMatType(SelectedCanvasAreaType.ModelValue, SelectedDirection.ModelValue);
                        CanvasSettingManager.Instance.SetCanvasType(Manager, type, AreaWidth, value);
                        RaisePropertyChanged(() => SelectedCanvasAreaType);
                        RaisePropertyChanged(() => AreaHeight);
                        RaisePropertyChanged(() => ShouldEnableForMatVisible);
                    }
                }
            }
        }
        public bool ShouldEnableForAreaWidth
        {
            // Width is editable for free and tiling areas and for the IsRollFeederL case; the
            // height check below uses IsRollFeederP instead.
            get { return CanvasSettingManager.Instance.IsRollFeederL(Manager) || CanvasSettingManager.Instance.IsFreeSize(Manager) || CanvasSettingManager.Instance.IsTilingSize(Manager); }
        }

        public bool ShouldEnableForAreaHeight
        {
            get { return CanvasSettingManager.Instance.IsRollFeederP(Manager) || CanvasSettingManager.Instance.IsFreeSize(Manager) || CanvasSettingManager.Instance.IsTilingSize(Manager); }
        }

        public bool ShouldEnableForDirection
        {
            get { return CanvasSettingManager.Instance.IsDirectionAvailable(Manager); }
        }

        public bool ShouldEnableForMatVisible
        {
            // The mat toggle is enabled only when the canvas has no mat; the width and height
            // setters raise this because a size change can alter that.
            get { return !CanvasSettingManager.Instance.HasCanvasMat(Manager); }
        }

        public bool ShouldShowAreaSizeOption
        {
            // Both visibility flags depend on which features are activated, and for some features
            // also on the support service reporting that the feature is supported.
            get { return CanvasAccessUtil.ActivatedRollFeeder || (CanvasAccessUtil.ActivatedVinylBlade && CDI.Resolve<ISupportFunctionService>().IsVinylBladeSupported()); }
        }

        public bool ShouldShowDirection
        {
            get { return CanvasAccessUtil.ActivatedRollFeeder || (CanvasAccessUtil.ActivatedPrintToCut && CDI.Resolve<ISupportFunctionService>().IsArtBoardLandscapeSupported()); }
        }

        public bool ShouldShowPrintMark
        {
            get { return CanvasAccessUtil.ActivatedPrintToCut && CDI.Resolve<ISupportFunctionService>().IsPrintToCutSupported(); }
        }

        public bool ShouldEnableForPrintMark
        {
            // False for roll feeder and tiling, matching the prompt in the area type setter that
            // hides the mark before switching to those types.
            get { return !CanvasSettingManager.Instance.IsRollFeeder(Manager) && !CanvasSettingManager.Instance.IsTilingSize(Manager); }
        }

        public bool PrintMarkVisible
        {
            get { return CanvasSettingManager.Instance.GetPrintMarkVisible(Manager); }
            set
            {
                // Raises the toggle text along with the flag, so the menu label flips whenever the
                // value changes.
                if (PrintMarkVisible != value)
                {
                    CanvasSettingManager.Instance.SetPrintMarkVisible(Manager, value);
                    RaisePropertyChanged(() => PrintMarkVisible);
                    RaisePropertyChanged(() => PrintMarkVisibleToggleString);
                }
            }
        }

        /// <summary>
        /// Commands are created lazily on first access and cached here, so the same instance is
        /// always returned and RaiseCanExecuteChanged reaches the one the view is bound to.
        /// </summary>
        PropertyBindableCommand changePrintMarkVisibleCommand;
        PropertyBindableCommand changeMatImageVisibleCommand;
        PropertyBindableCommand changeGridVisibleCommand;
        PropertyBindableCommand changeGridSnapCommand;
        PropertyBindableCommand changeRulerVisibleCommand;
        PropertyBindableCommand<ScanCanvas.Geometry.UnitConverter.Unit> changeUnitCommand;

        public PropertyBindableCommand ChangePrintMarkVisibleCommand =>
            changePrintMarkVisibleCommand ?? (changePrintMarkVisibleCommand = new PropertyBindableCommand(
            () =>
            {
                // The analytics label is evaluated after the toggle, so it records the resulting
                // state (Show after making the mark visible).
                PrintMarkVisible = !PrintMarkVisible;
                gaService.TrackEvent(
                    GoogleAnalyticsConsts.GACategory_PC_Main, 
                    GoogleAnalyticsConsts.GAAction_HideShowPrintMark, 
                    PrintMarkVisible ? GoogleAnalyticsConsts.GALabel_Show : GoogleAnalyticsConsts.GALabel_Hide, 1);
            }, () => ShouldEnableForPrintMark));

        public string PrintMarkVisibleToggleString
        {
            get
            {
                if (PrintMarkVisible)
                    return Strings.PREMIUM_MENU_HIDE_PRINT_MARK;

                return Strings.PREMIUM_MENU_SHOW_PRINT_MARK;
            }
        }

        public bool MatImageVisible
        {
            get { return CanvasSettingManager.Instance.GetMatImageVisible(Manager); }
            set
            {
                if (MatImageVisible != value)
                {
                    CanvasSettingManager.Instance.SetMatImageVisible(Manager, value);
                    RaisePropertyChanged(() => MatImageVisible);
                    RaisePropertyChanged(() => MatVisibleToggleString);
                }
            }
        }

        public string MatVisibleToggleString
        {
            get
            {
                if (MatImageVisible)
                    return Strings.DISPLAY_MENU_HIDE_MAT;

                return Strings.DISPLAY_MENU_SHOW_MAT;
            }
        }

        public PropertyBindableCommand ChangeMatImageVisibleCommand =>
            changeMatImageVisibleCommand ?? (changeMatImageVisibleCommand = new PropertyBindableCommand(
                () =>
                {
                    // Same toggle-then-track pattern as the print mark; enablement follows
                    // ShouldEnableForMatVisible, which updateCanvasSize re-queries after a type
                    // change.
                    MatImageVisible = !MatImageVisible;
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_HideShowMatImage,
                        MatImageVisible ? GoogleAnalyticsConsts.GALabel_Show : GoogleAnalyticsConsts.GALabel_Hide, 1);
                }, () => ShouldEnableForMatVisible));

        public bool GridVisible
        {
            get { return CanvasSettingManager.Instance.GetGridVisible(Manager); }
            set
            {
                if (GridVisible != value)
                {
                    CanvasSettingManager.Instance.SetGridVisible(Manager, value);
                    RaisePropertyChanged(() => GridVisible);
                    RaisePropertyChanged(() => GridVisibleToggleString);
                }
            }
        }

        /// <summary>
        /// No enablement predicate is passed, unlike the print mark and mat commands.
        /// </summary>
        public PropertyBindableCommand ChangeGridVisibleCommand =>
            changeGridVisibleCommand ?? (changeGridVisibleCommand = new PropertyBindableCommand(
                () =>
                {
                    GridVisible = !GridVisible;
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_HideShowGrid,
                        GridVisible ? GoogleAnalyticsConsts.GALabel_Show : GoogleAnalyticsConsts.GALabel_Hide,
                        1);
                }));

        public string GridVisibleToggleString
        {
            get
            {
                if (GridVisible)
                    return Strings.DISPLAY_MENU_HIDE_GRID;

                return Strings.DISPLAY_MENU_SHOW_GRID;
            }
        }
        public double? GridSize
        {
            get
            {
                return CanvasSettingManager.Instance.GetGridSize(Manager);
            }
            set
            {
                // A null value skips both the equality check and validation and is handed straight
                // to SetGridSize.
                if (value != null)
                {
                    if (GridSize.Value.CompareTo(value.Value) == 0)
                        return;  // in order to avoid keyborad disappearance

                    // Clamps into the unit-dependent grid range; note the argument order is value,
                    // maximum, minimum.
                    value = ValidationManager.ValidateRange(value.Value, GridSizeMaxValue, GridSizeMinValue);
                }


                // The change is raised only when SetGridSize reports that it applied a value.
                if (CanvasSettingManager.Instance.SetGridSize(Manager, value))
                    RaisePropertyChanged(() => GridSize);
            }
        }

        /// <summary>
        /// Fixed display bounds that do not depend on the unit, unlike GridSizeMinValue and
        /// GridSizeMaxValue.
        /// </summary>
        public double DispGridSizeMinValue => 0;

        public double DispGridSizeMaxValue => 100000;

        public bool GridSnapEnable
        {
            get { return CanvasSettingManager.Instance.GetGridSnapEnable(Manager); }
            set
            {
                if (GridSnapEnable != value)
                {
                    CanvasSettingManager.Instance.SetGridSnapEnable(Manager, value);
                    RaisePropertyChanged(() => GridSnapEnable);
                }
            }
        }

        public PropertyBindableCommand ChangeGridSnapCommand =>
            changeGridSnapCommand ?? (changeGridSnapCommand = new PropertyBindableCommand(() =>
                {
                    // Grid snap toggling is not tracked in analytics, unlike the other toggles in
                    // this class.
                    GridSnapEnable = !GridSnapEnable;
                }));

        public bool RulerAvailable => false;

        public bool RulerVisible
        {
            get { return CanvasSettingManager.Instance.GetRulerVisible(Manager); }
            set
            {
                if (RulerVisible != value)
                {
                    CanvasSettingManager.Instance.SetRulerVisible(Manager, value);
                    RaisePropertyChanged(() => RulerVisible);
                    RaisePropertyChanged(() => RulerVisibleToggleString);
                }
            }
        }

        public PropertyBindableCommand ChangeRulerVisibleCommand =>
            changeRulerVisibleCommand ?? (changeRulerVisibleCommand = new PropertyBindableCommand(
                () =>
            {
                RulerVisible = !RulerVisible;
                gaService.TrackEvent(
                    GoogleAnalyticsConsts.GACategory_PC_Main,
                    GoogleAnalyticsConsts.GAAction_ShowHideRuler,
                    RulerVisible ? GoogleAnalyticsConsts.GALabel_Show : GoogleAnalyticsConsts.GALabel_Hide, 1);
            }, () => RulerAvailable));

        public string RulerVisibleToggleString
        {
            get
            {
                if (RulerVisible)
                    return Strings.DISPLAY_MENU_HIDE_RULER;

                return Strings.DISPLAY_MENU_SHOW_RULER;
            }
        }

        public PropertyDisplayObject<Unit> SelectedUnit {
            get
            {
                return UnitDisplayCollection.GetDisplayObject(UnitManager.Instance.BaseUnit);
            }
            set
            {
                // Switching unit updates the live UnitManager, stores it in the application
                // settings and starts the save on the thread pool without awaiting it, so the
                // setter returns before the save finishes.
                if (SelectedUnit != value)
                {
                    UnitManager.Instance.BaseUnit = value.ModelValue;
                    ApplicationSettingManager.Instance.Setting.Unit = value.ModelValue;
                    Task.Run(async () => {
                        await ApplicationSettingManager.Instance.SaveSettingAsync();
                    });
                    // The ruler, every unit-dependent value and the area type list are refreshed,
                    // then the selector index is forced because the list was rebuilt.
                    CanvasSettingManager.Instance.SetRulerUnit(Manager);
                    RaisePropertyChanged(() => SelectedUnit);
                    RaisePropertyChangedByUnit(value.ModelValue);
                    RaisePropertyChanged(() => CanvasTypeDisplayCollection);
                    ForceUpdateSelectedCanvasAreaType();

                    // Published so other view models can react to the unit change.
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<UnitSettingUpdatedMessage>(new UnitSettingUpdatedMessage(this));
                }
            }
        }

        public PropertyBindableCommand<Unit> ChangeUnitCommand =>
            changeUnitCommand ?? (changeUnitCommand = new PropertyBindableCommand<Unit>(unit => SelectedUnit = UnitDisplayCollection.GetDisplayObject(unit)));

        /// <summary>
        /// Both branches raise the same eleven properties; only the order differs. For inch, the
        /// minimums come before the values and the maximums come last; for other units, the
        /// maximums come first and the minimums last.
        /// </summary>
        private void RaisePropertyChangedByUnit(Unit toUnit)
        {
            if (toUnit == Unit.INCH)
            {
                RaisePropertyChanged(() => Step);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => DisplayUnit);
                RaisePropertyChanged(() => AreaSizeMinValue);
                RaisePropertyChanged(() => GridSizeMinValue);
                RaisePropertyChanged(() => AreaWidth);
                RaisePropertyChanged(() => AreaHeight);
                RaisePropertyChanged(() => GridSize);
                RaisePropertyChanged(() => AreaSizeWidthMaxValue);
                RaisePropertyChanged(() => AreaSizeHeightMaxValue);
                RaisePropertyChanged(() => GridSizeMaxValue);
            }
            else
            {
                RaisePropertyChanged(() => Step);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => DisplayUnit);
                RaisePropertyChanged(() => AreaSizeWidthMaxValue);
                RaisePropertyChanged(() => AreaSizeHeightMaxValue);
                RaisePropertyChanged(() => GridSizeMaxValue);
                RaisePropertyChanged(() => AreaWidth);
                RaisePropertyChanged(() => AreaHeight);
                RaisePropertyChanged(() => GridSize);
                RaisePropertyChanged(() => AreaSizeMinValue);
                RaisePropertyChanged(() => GridSizeMinValue);
            }
        }

        /// <summary>
        /// Chosen by the current area type: roll feeder and tiling have their own minimums, and
        /// every other type falls back to the free area minimum.
        /// </summary>
        public double AreaSizeMinValue
        {
            get
            {
                if (SelectedCanvasAreaType.ModelValue == CanvasAreaType.RollFeeder)
                {
                    return UnitManager.Instance.RollFeederSizeMinValue;
                }
                else if (SelectedCanvasAreaType.ModelValue == CanvasAreaType.Tiling)
                {
                    return UnitManager.Instance.TilingAreaSizeMinValue;
                }
                return UnitManager.Instance.FreeAreaSizeMinValue;
            }
        }

        /// <summary>
        /// Roll feeder uses one maximum for both sides, while tiling and free have separate width
        /// and height maximums.
        /// </summary>
        public double AreaSizeWidthMaxValue
        {
            get
            {
                if (SelectedCanvasAreaType.ModelValue == CanvasAreaType.RollFeeder)
                {
                    return UnitManager.Instance.RollFeederSizeMaxValue;
                }
                else if (SelectedCanvasAreaType.ModelValue == CanvasAreaType.Tiling)
                {
                    return UnitManager.Instance.TilingAreaWidthMaxValue;
                }
                return UnitManager.Instance.FreeAreaWidthMaxValue;
            }
        }

        public double AreaSizeHeightMaxValue
        {
            get
            {
                if (SelectedCanvasAreaType.ModelValue == CanvasAreaType.RollFeeder)
                {
                    return UnitManager.Instance.RollFeederSizeMaxValue;
                }
                else if (SelectedCanvasAreaType.ModelValue == CanvasAreaType.Tiling)
                {
                    return UnitManager.Instance.TilingAreaHeightMaxValue;
                }
                return UnitManager.Instance.FreeAreaHeightMaxValue;
            }
        }

        public double GridSizeMinValue
        {
            get
            {
                // Grid limits come from UnitManager, so they follow the current unit and are
                // re-raised on every unit change.
                return UnitManager.Instance.GridSizeMinValue;
            }
        }
        public double GridSizeMaxValue
        {
            get
            {
                return UnitManager.Instance.GridSizeMaxValue;
            }
        }
        public Func<double, bool> ShouldUpdateValueOnLostFocusGridSize
        {
            get
            {
                // Both ends are inclusive, and the limits are re-read on each call, so the current
                // unit applies: with a range of 1 to 10, 10 passes and 10.5 fails.
                return val => GridSizeMinValue <= val && val <= GridSizeMaxValue;
            }
        }

        public double Step
        {
            // Step, Decimal and DisplayUnit come straight from UnitManager and are raised first on
            // every unit change.
            get { return UnitManager.Instance.Step; }
        }

        public double Decimal
        {
            get { return UnitManager.Instance.Decimal; }
        }

        public string DisplayUnit
        {
            get { return UnitManager.Instance.DisplayString; }
        }
    }
}
