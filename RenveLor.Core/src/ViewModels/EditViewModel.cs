/*
 * Shows the current canvas selection's position, size, rotation and distribution spacing in the
 * user's display unit, and offers flip, align, distribute, pathfinder, crop, offset, weeding-box
 * and stretch-dialog commands for the edit panel. Getters read values through
 * CanvasViewModel.LayerTreeCollection.GetProperty and convert them from canvas units with
 * UnitManager. Setters check the value against unit-dependent ranges and apply it through
 * Manager.SCObjectImpl group operations. Selection, group-property, text, rhinestone-size and
 * element-mode events all lead to re-raising every property and command enable state, so bound
 * controls refresh. Canvas message handlers and the resize tooltip lines are registered in the
 * OnManagerInitialized handler, because they need Manager.
 */
using System;
using System.Linq;
using MvvmCross.ViewModels;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.UIOperationImplementer;
using ScanCanvas.EditMode;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.CanvasDrawMessages;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Utils;
using static ScanCanvas.Geometry.UnitConverter;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;
using RenveLor.Resources.Strings;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using TORMENEX.Core.Utils;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// Most getters dereference CanvasViewModel.LayerTreeCollection directly; only
    /// ShouldEnableForCommon checks it for null, so those getters need the collection to exist
    /// before bindings read them.
    /// </summary>
    public class EditViewModel : MvxViewModel
    {
        public CanvasViewModel CanvasViewModel { get; private set; }
        /// <summary>
        /// Looked up on every access instead of cached, so it always reflects the manager the
        /// canvas view model holds at that moment.
        /// </summary>
        public ScanCanvas.Manager Manager { get { return CanvasViewModel?.CanvasManager; } }
        MvxMessageReceiver<UnitSettingUpdatedMessage> messageReceiver;
        MvxMessageReceiver<TextPropertyChangedMessage> textMessageReceiver;
        MvxMessageReceiver<RhinestoneSizeChangedMessage> rhinestoneSizeChangedMessageReceiver;
        IBaseDialogService baseDialogService;
        IMessageDialogService messageDialogService;
        IGoogleAnalyticsService gaService;
        CanvasDrawMessageReceiver canvasDrawMessageReceiver;

        /// <summary>
        /// Services come from two containers: the base dialog service from Mvx.IoCProvider, the
        /// message dialog and analytics services from CDI.
        /// </summary>
        public EditViewModel(CanvasViewModel viewModel)
        {
            CanvasViewModel = viewModel;
            // Canvas message registration waits for this event because the receiver and the
            // tooltip both need a live Manager.
            CanvasViewModel.OnManagerInitialized += CanvasViewModel_OnManagerInitialized;

            this.messageReceiver = new MvxMessageReceiver<UnitSettingUpdatedMessage>((message) =>
            {
                // Assumes the sender is an EditAreaViewModel; with any other sender the as-cast
                // gives null and reading SelectedUnit throws.
                RaisePropertyChangedByUnit((message.Sender as EditAreaViewModel).SelectedUnit.ModelValue);
            });
            this.textMessageReceiver = new MvxMessageReceiver<TextPropertyChangedMessage>((message) =>
            {
                // A text property change can alter bounds, so it gets the same full refresh as a
                // selection change.
                SelectionChangeProc();
            });
            this.rhinestoneSizeChangedMessageReceiver = new MvxMessageReceiver<RhinestoneSizeChangedMessage>((message) =>
            {
                // A rhinestone size change is handled the same way, since the reported width and
                // height may change.
                SelectionChangeProc();
            });
            baseDialogService = Mvx.IoCProvider.Resolve<IBaseDialogService>();
            messageDialogService = CDI.Resolve<IMessageDialogService>();
            gaService = CDI.Resolve<IGoogleAnalyticsService>();
        }

        /// <summary>
        /// The same properties are raised in both branches, but their order depends on the target
        /// unit and, for positions, on the sign of the current value. Bound controls receive range
        /// limits and values in exactly this sequence, so reordering changes which limits are in
        /// force when each value arrives. Keep the order when adding unit-dependent properties.
        /// </summary>
        void RaisePropertyChangedByUnit(Unit toUnit)
        {
            var resetSizeRange = toUnit == ScanCanvas.Geometry.UnitConverter.Unit.inch;
            if (resetSizeRange)
            {
                RaisePropertyChanged(() => Step);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => SizeMinValue);
                RaisePropertyChanged(() => StretchX);
                RaisePropertyChanged(() => StretchY);
                RaisePropertyChanged(() => SizeMaxValue);
                RaisePropertyChanged(() => DistributeDistanceMinValue);
                RaisePropertyChanged(() => DistributeDistanceMaxValue);
                RaisePropertyChanged(() => DistributeDistance);
                RaisePropertyChanged(() => PositionXMinValue);
                RaisePropertyChanged(() => PositionYMinValue);
                RaisePropertyChanged(() => MoveX);
                RaisePropertyChanged(() => MoveY);
                RaisePropertyChanged(() => PositionXMaxValue);
                RaisePropertyChanged(() => PositionYMaxValue);
            }
            else
            {
                // Any other unit: the size maximum comes first and the minimum after the stretch
                // values.
                RaisePropertyChanged(() => Step);
                RaisePropertyChanged(() => Decimal);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => SizeMaxValue);
                RaisePropertyChanged(() => StretchX);
                RaisePropertyChanged(() => StretchY);
                RaisePropertyChanged(() => SizeMinValue);
                RaisePropertyChanged(() => DistributeDistanceMinValue);
                RaisePropertyChanged(() => DistributeDistanceMaxValue);
                RaisePropertyChanged(() => DistributeDistance);
                RaisePropertyChanged(() => PositionXMaxValue);
                RaisePropertyChanged(() => PositionYMaxValue);
                // A negative X position gets its minimum raised before the value. Zero, positive
                // or null values are raised before the minimum. Example: MoveX = -3 raises
                // PositionXMinValue, then MoveX.
                if (MoveX != null && MoveX < 0)
                {
                    RaisePropertyChanged(() => PositionXMinValue);
                    RaisePropertyChanged(() => MoveX);
                }
                else
                {
                    RaisePropertyChanged(() => MoveX);
                    RaisePropertyChanged(() => PositionXMinValue);
                }
                // Same ordering rule for Y as for X above.
                if (MoveY != null && MoveY < 0)
                {
                    RaisePropertyChanged(() => PositionYMinValue);
                    RaisePropertyChanged(() => MoveY);
                }
                else
                {
                    RaisePropertyChanged(() => MoveY);
                    RaisePropertyChanged(() => PositionYMinValue);
                }
            }
        }

        /// <summary>
        /// Registers the canvas message handlers with their SCMessageType ids and adds two
        /// resize-tooltip lines that are evaluated each time the tooltip asks for text.
        /// </summary>
        void CanvasViewModel_OnManagerInitialized()
        {
            this.canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(Manager, this);
            this.canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionGroupMessage_ChangeProperty>(SelectionGroupChangePropertyMessageReceiver, (int)SCMessageType.SelectionGroup_ChangeProperty);
            this.canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_Changed>(SelectionChangePropertyMessageReceiver, (int)SCMessageType.Selection_Changed);
            this.canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_ChangedByLibray>(SelectionChangeByLibraryMessageReceiver, (int)SCMessageType.Selection_ChangedByLibray);
            CanvasViewModel.ElementModeChanged += CanvasViewModel_ElementModeChanged;
            // The format {StretchX,7:0.0} right-aligns to 7 characters with one decimal. For
            // example, 12.345 becomes "   12.3" followed by the unit display string. A null width
            // formats as seven spaces.
            Manager.SelectionManager.ResizeToolTip.AddText(() => { return $"{Resources.Strings.Resources.LABEL_WIDTH}:{StretchX,7:0.0}{Unit}"; });
            Manager.SelectionManager.ResizeToolTip.AddText(() => { return $"{Resources.Strings.Resources.LABEL_HEIGHT}:{StretchY,7:0.0}{Unit}"; });
        }

        /// <summary>
        /// A change of element mode can change every enable condition below, so everything is
        /// re-raised.
        /// </summary>
        void CanvasViewModel_ElementModeChanged()
        {
            RaiseAllPropertiesChanged();
            RaiseAllCommandCanExecuteChanged();
        }

        /// <summary>
        /// Cleanup runs only from the finalizer, on the garbage collector's schedule, not at a
        /// fixed point in the view model's life.
        /// </summary>
        ~EditViewModel()
        {
            this.canvasDrawMessageReceiver?.Dispose();
            CanvasViewModel.ElementModeChanged -= CanvasViewModel_ElementModeChanged;
        }

        void SelectionChangePropertyMessageReceiver(SelectionMessage_Changed msg)
        {
            SelectionChangeProc();
        }

        void SelectionChangeByLibraryMessageReceiver(SelectionMessage_ChangedByLibray msg)
        {
            SelectionChangeProc();
        }

        /// <summary>
        /// Single refresh path shared by the selection, library-selection, text and rhinestone
        /// handlers.
        /// </summary>
        void SelectionChangeProc()
        {
            RaiseAllPropertiesChanged();
            RaiseAllCommandCanExecuteChanged();
        }

        /// <summary>
        /// Only membership and ungroup operations trigger a refresh; other group property
        /// operations are ignored here.
        /// </summary>
        void SelectionGroupChangePropertyMessageReceiver(SelectionGroupMessage_ChangeProperty msg)
        {
            if (msg.Operation == ChangePropOperation.Add
                || msg.Operation == ChangePropOperation.Remove
                || msg.Operation == ChangePropOperation.Set
                || msg.Operation == ChangePropOperation.Ungroup
                )
            {
                RaiseAllPropertiesChanged();
                RaiseAllCommandCanExecuteChanged();
            }
        }

        /// <summary>
        /// Makes each command re-evaluate its enable predicate after the selection or mode changes.
        /// The pathfinder menu flag is raised last because it is derived from PathfinderCommand and
        /// CropCommand.
        /// </summary>
        void RaiseAllCommandCanExecuteChanged()
        {
            AlignCommand.RaiseCanExecuteChanged();
            DistributeCommand.RaiseCanExecuteChanged();
            DistributeByValueCommand.RaiseCanExecuteChanged();
            ShowStretchPercentDialogCommand.RaiseCanExecuteChanged();
            FlipCommand.RaiseCanExecuteChanged();
            AlignCommand.RaiseCanExecuteChanged();
            PathfinderCommand.RaiseCanExecuteChanged();
            CropCommand.RaiseCanExecuteChanged();
            PathFittingCommand.RaiseCanExecuteChanged();
            ShowOffsetDialogCommand.RaiseCanExecuteChanged();

            
            // The weeding-box command's predicate depends on selection kinds, so it needs the same
            // refresh.
            ShowWeedingBoxDialogCommand.RaiseCanExecuteChanged();

            //ショートカットキーの場合のために再度メニューの活性をチェック
            RaisePropertyChanged(() => PathfinderMenuEnabled);
        }

        /// <summary>
        /// Left edge of the bounding box, converted from canvas units to the display unit. The
        /// first lambda reads a single object, the second the selection group's frame; which one
        /// applies, and when null comes back, is decided by GetProperty.
        /// </summary>
        public double? MoveX
        {
            get
            {
                var mmOrInch = CanvasViewModel.LayerTreeCollection.GetProperty(
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject.ObjFrame.Bounds.TopLeft.X),
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject?.Manager.SelectionManager.SelectionGroup.ObjFrame.Bounds.TopLeft.X));
                return mmOrInch;
            }
            set
            {
                // A null value, as from an empty field, is ignored and leaves the object unmoved.
                if (value == null) return;

                // Compares with a freshly computed getter value, so an unchanged entry neither
                // moves anything nor logs an analytics event.
                if (MoveX != value)
                {
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_PositionX);
                    // ValidateRange takes the maximum first, then the minimum.
                    var validatedValue = value.Value.ValidateRange(PositionXMaxValue, PositionXMinValue);
                    // The value stays in the display unit; BaseUnit tells SCObjectImpl how to
                    // convert it.
                    Manager.SCObjectImpl.MoveXForGroup(validatedValue, UnitManager.Instance.BaseUnit);
                    RaisePropertyChanged(() => MoveX);
                }
            }
        }
        /// <summary>
        /// Inclusive range check used when the field loses focus. For example, with a range of -10
        /// to 500, both -10 and 500 pass, and 500.1 fails.
        /// </summary>
        public Func<double, bool> ShouldUpdateValueOnLostFocusMoveX => (val) => PositionXMinValue <= val && val <= PositionXMaxValue;

        /// <summary>
        /// Top edge of the bounding box; read and written with the same rules as MoveX.
        /// </summary>
        public double? MoveY
        {
            get
            {
                var mmOrInch = CanvasViewModel.LayerTreeCollection.GetProperty(
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject.ObjFrame.Bounds.TopLeft.Y),
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject?.Manager.SelectionManager.SelectionGroup.ObjFrame.Bounds.TopLeft.Y));
                return mmOrInch;
            }
            set
            {
                if (value == null) return;

                if (MoveY != value)
                {
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_PositionY);
                    // Note that the maximum argument comes first, as in MoveX.
                    var validatedValue = value.Value.ValidateRange(PositionYMaxValue, PositionYMinValue);
                    Manager.SCObjectImpl.MoveYForGroup(validatedValue, UnitManager.Instance.BaseUnit);
                    RaisePropertyChanged(() => MoveY);
                }
            }
        }
        public Func<double, bool> ShouldUpdateValueOnLostFocusMoveY => (val) => PositionYMinValue <= val && val <= PositionYMaxValue;

        /// <summary>
        /// Bounding-box width in the display unit.
        /// </summary>
        public double? StretchX
        {
            get
            {
                var mmOrInch = CanvasViewModel.LayerTreeCollection.GetProperty(
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject.ObjFrame.Bounds.Width),
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject?.Manager.SelectionManager.SelectionGroup.ObjFrame.Bounds.Width));
                return mmOrInch;
            }
            set
            {
                if (value == null) return;

                if (StretchX != value)
                {
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_SizeWidth);
                    var validatedValue = value.Value.ValidateRange(SizeMaxValue, SizeMinValue);
                    // With the ratio kept, height is scaled by the same factor as width. For
                    // example, 40×20 with a new width of 60 gives height 20 × 60 / 40 = 30, and
                    // both are applied together.
                    if (KeepAspectRatio)
                    {
                        var originalWidth = StretchX;
                        var originalHeight = StretchY;
                        // A missing or zero dimension would make the ratio undefined, so the edit
                        // is dropped without any change or notification.
                        if (originalWidth == null || originalWidth == 0 || originalHeight == null || originalHeight == 0)
                        {
                            return;
                        }
                        double height = (double)originalHeight * validatedValue / (double)originalWidth;
                        stretchXandY(validatedValue, height);
                    }
                    else
                    {
                        // Without ratio locking, only the width changes.
                        stretchX(validatedValue);
                    }
                }
            }
        }
        /// <summary>
        /// Bounding-box height; mirror of StretchX with the roles of width and height swapped.
        /// </summary>
        public double? StretchY
        {
            get
            {
                var mmOrInch = CanvasViewModel.LayerTreeCollection.GetProperty(
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject.ObjFrame.Bounds.Height),
                    (SCObject) => UnitManager.Instance.ConvertUnitFromSC(SCObject?.Manager.SelectionManager.SelectionGroup.ObjFrame.Bounds.Height));
                return mmOrInch;
            }
            set
            {
                if (value == null) return;

                if (StretchY != value)
                {
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_SizeHeight);
                    var validatedValue = value.Value.ValidateRange(SizeMaxValue, SizeMinValue);
                    if (KeepAspectRatio)
                    {
                        var originalWidth = StretchX;
                        var originalHeight = StretchY;
                        if (originalWidth == null || originalWidth == 0 || originalHeight == null || originalHeight == 0)
                        {
                            return;
                        }
                        // For example, 40×20 with a new height of 10 gives width 40 × 10 / 20 =
                        // 20.
                        double width = (double)originalWidth * validatedValue / (double)originalHeight;
                        stretchXandY(width, validatedValue);
                    }
                    else
                    {
                        stretchY(validatedValue);
                    }
                }
            }
        }
        /// <summary>
        /// Same inclusive bounds for width and height, since both use SizeMinValue and
        /// SizeMaxValue.
        /// </summary>
        public Func<double, bool> ShouldUpdateValueOnLostFocusStretch => (val) => SizeMinValue <= val && val <= SizeMaxValue;

        /// <summary>
        /// Stored preference only; the getter below can report true even when this is false.
        /// </summary>
        private bool keepAspectRatio = true;
        public bool KeepAspectRatio
        {
            get
            {

                // ShouldEnableForAspectRatio is ShouldEnableForSize AND XPointIsVisible, so the
                // two differ only when sizing is allowed but XPointIsVisible is false. In that
                // case the ratio is forced locked whatever the stored preference.
                return keepAspectRatio || (ShouldEnableForAspectRatio != ShouldEnableForSize);
            }
            set
            {
                // Logs on/off before storing. No change notification is raised here.
                gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_AspectRatio, value.GetOnOffLabel());

                keepAspectRatio = value;
            }
        }

        /// <summary>
        /// Anchor is default(PointPosition). The stretch and both notifications happen inside the
        /// HistoryProhibitManager scope. StretchExecutedMessage is published only after that scope
        /// is disposed.
        /// </summary>
        void stretchXandY(double width, double height)
        {
            using (new HistoryProhibitManager(this.Manager.HistoryManager))
            {
                Manager.SCObjectImpl.StretchBySizeForGroup(width, height, default(PointPosition), UnitManager.Instance.BaseUnit);
                this.RaisePropertyChanged(() => StretchX);
                this.RaisePropertyChanged(() => StretchY);
            }
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new StretchExecutedMessage(this));

        }

        /// <summary>
        /// Width-only variant; the same scope and message order apply.
        /// </summary>
        void stretchX(double width)
        {
            using (new HistoryProhibitManager(this.Manager.HistoryManager))
            {
                Manager.SCObjectImpl.StretchBySizeXForGroup(width, default(PointPosition), UnitManager.Instance.BaseUnit);
                this.RaisePropertyChanged(() => StretchX);
            }
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new StretchExecutedMessage(this));
        }

        /// <summary>
        /// Height-only variant; the same scope and message order apply.
        /// </summary>
        void stretchY(double height)
        {
            using (new HistoryProhibitManager(this.Manager.HistoryManager))
            {
                Manager.SCObjectImpl.StretchBySizeYForGroup(height, default(PointPosition), UnitManager.Instance.BaseUnit);
                this.RaisePropertyChanged(() => StretchY);
            }
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new StretchExecutedMessage(this));
        }

        PropertyBindableCommand showStretchPercentDialogCommand;
        public PropertyBindableCommand ShowStretchPercentDialogCommand =>
            showStretchPercentDialogCommand ?? (showStretchPercentDialogCommand = new PropertyBindableCommand(() =>
        {
            // A selection holding a locked object, or a group containing one, shows E90002 instead
            // of the dialog.
            if (!noneLockedObject())
            {
                messageDialogService.ShowError(RenveLor.Core.Models.ErrorCode.E90002);
                return;
            }
            // The dialog works in canvas (SC) units. If either dimension has no value, nothing
            // happens.
            var scStretchX = UnitManager.Instance.ConvertUnitToSC(StretchX);
            var scStretchY = UnitManager.Instance.ConvertUnitToSC(StretchY);
            if (scStretchX == null || scStretchY == null) return;

            using (var historyProhibitManager = new HistoryProhibitManager(this.Manager.HistoryManager))
            {
                // Stretches the group to its own current size in SC units inside the history
                // scope, then re-reads the size. The re-read values are what the dialog starts
                // from.
                Manager.SCObjectImpl.StretchBySizeForGroup((double)scStretchX, (double)scStretchY, default(PointPosition), ScanCanvas.Geometry.UnitConverter.Unit.SC);
                scStretchX = UnitManager.Instance.ConvertUnitToSC(StretchX);
                scStretchY = UnitManager.Instance.ConvertUnitToSC(StretchY);
                // The dialog receives a callback that cancels this history scope.
                baseDialogService.ShowShapeStretchDialog(CanvasViewModel, (double)scStretchX, (double)scStretchY, () => { historyProhibitManager.Cancel(); });
            }
        }, () => ShouldEnableForSize));

        PropertyBindableCommand<FlipDirection> flipCommand;
        public PropertyBindableCommand<FlipDirection> FlipCommand =>
            flipCommand ?? (flipCommand = new PropertyBindableCommand<FlipDirection>((direction) =>
        {
            // Enum values other than Horizontal and Vertical do nothing.
            switch (direction)
            {
                case FlipDirection.Horizontal: Manager.SCObjectImpl.FlipHorizontal(); return;
                case FlipDirection.Vertical: Manager.SCObjectImpl.FlipVertical(); return;
            }
        }, (direction) => ShouldEnableForCommon && !CanvasViewModel.LayerTreeCollection.IsPathFittingSelected()
        ));

        PropertyBindableCommand<AlignmentPosition> alignCommand;
        public PropertyBindableCommand<AlignmentPosition> AlignCommand =>
            alignCommand ?? (alignCommand = new PropertyBindableCommand<AlignmentPosition>((pos) =>
        {
            // ToEnum converts the panel's AlignmentPosition to the canvas alignment enum.
            FreeFormAlignment.Position p = pos.ToEnum<FreeFormAlignment.Position>();
            this.Manager.SCObjectImpl.AlignFreeForm(p);
        }, (pos) => ShouldEnableForAlignment
        ));

        PropertyBindableCommand<AlignmentPosition> distributeCommand;
        public PropertyBindableCommand<AlignmentPosition> DistributeCommand =>
            distributeCommand ?? (distributeCommand = new PropertyBindableCommand<AlignmentPosition>((pos) =>
        {
            FreeFormAlignment.Position p = pos.ToEnum<FreeFormAlignment.Position>();
            this.Manager.SCObjectImpl.DistributeFreeForm(p);
        }, (pos) => ShouldEnableForAlignment && CanvasViewModel.LayerTreeCollection.SelectedItems?.Count >= 3
        ));

        public double? DistributeDistance
        {
            get
            {
                // Shows no value while alignment is unavailable, so the field appears empty.
                if (!ShouldEnableForAlignment)
                {
                    return null;
                }
                // Stored in a shared singleton, so the distance survives selection changes and is
                // shared with everything else that uses DistributeDistanceManager.
                return DistributeDistanceManager.Instance.DistributeDistance;
            }
            set
            {
                // A null value is stored as well; the setter does no range check.
                DistributeDistanceManager.Instance.DistributeDistance = value;
                RaisePropertyChanged(() => DistributeDistance);
            }
        }
        public Func<double, bool> ShouldUpdateValueOnLostFocusDistributeDistance => (val) => DistributeDistanceMinValue <= val && val <= DistributeDistanceMaxValue;
        PropertyBindableCommand<AlignmentPosition> distributeByValueCommand;
        public PropertyBindableCommand<AlignmentPosition> DistributeByValueCommand =>
            distributeByValueCommand ?? (distributeByValueCommand = new PropertyBindableCommand<AlignmentPosition>((pos) =>
        {
            // Horizontal maps to the horizontal analytics action; every other position logs the
            // vertical one.
            var gaAction = (pos == AlignmentPosition.Horizontal)
                          ? GoogleAnalyticsConsts.GAAction_Horizontal_Distribute_Space : GoogleAnalyticsConsts.GAAction_Vertical_Distribute_Space;
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, gaAction);
            FreeFormAlignment.Position p = pos.ToEnum<FreeFormAlignment.Position>();
            // Spacing is converted to SC units before distributing. Unlike DistributeCommand, two
            // selected items are enough here.
            Manager.SCObjectImpl.DistributeFreeForm(p, UnitManager.Instance.ConvertUnitToSC(DistributeDistance));
        }, (pos) => ShouldEnableForAlignment
        ));

        /// <summary>
        /// DuplicateCommand and FillPageCommand are passed through from the layer tree view model
        /// and are null until it exists.
        /// </summary>
        public PropertyBindableCommand DuplicateCommand => CanvasViewModel?.LayerTreeViewModel?.DuplicateCommand;
        public PropertyBindableCommand FillPageCommand => CanvasViewModel?.LayerTreeViewModel?.FillPageCommand;

        PropertyBindableCommand<PathfinderKind> pathfinderCommand;
        public PropertyBindableCommand<PathfinderKind> PathfinderCommand =>
            pathfinderCommand ?? (pathfinderCommand = new PropertyBindableCommand<PathfinderKind>(
                execPathFinder,
                ((pfKind) =>
            {
                // Disabled for image, rhinestone, pierce and path-fitting selections, on top of
                // the common conditions.
                return ShouldEnableForCommon && !CanvasViewModel.LayerTreeCollection.IsImageElementSelected() && !CanvasViewModel.LayerTreeCollection.IsRhinestoneSelected() && !CanvasViewModel.LayerTreeCollection.IsPierceSelected() && !CanvasViewModel.LayerTreeCollection.IsPathFittingSelected();
            })));

        PropertyBindableCommand cropCommand;
        public PropertyBindableCommand CropCommand =>
            cropCommand ?? (cropCommand = new PropertyBindableCommand(() =>
        {
            execPathFinder(PathfinderKind.Crop);
        }, () =>
        {
            var layerTreeCollection = CanvasViewModel.LayerTreeCollection;
            // Needs exactly two selected items that also pass the common and crop-specific
            // conditions.
            bool executable = ShouldEnableForCrop && ShouldEnableForCommon && !layerTreeCollection.IsRhinestoneSelected() && !layerTreeCollection.IsPierceSelected() && !layerTreeCollection.IsPathFittingSelected() && layerTreeCollection.SelectedItems.Count == 2;
            if (!executable)
                return false;
            // Both items must be free-form, at least one must be an image, and at least one must
            // not be. In effect: one image plus one non-image shape.
            if (!layerTreeCollection.SelectedItems.All(o => o.ScanCanvasObject.IsFreeForm())) return false;
            if (!layerTreeCollection.SelectedItems.Any(o => o.ScanCanvasObject.AsFreeForm().Figure.IsImage)) return false;
            return layerTreeCollection.SelectedItems.Any(o => !o.ScanCanvasObject.AsFreeForm().Figure.IsImage);
        }));

        /// <summary>
        /// True only if every selected item is unlocked and no selected group contains a locked
        /// object. An empty selection also gives true.
        /// </summary>
        private bool noneLockedObject()
        {
            return Manager.SelectionManager.Items.All(obj =>
            {
                var b = !obj.Locked;
                if (b && obj.IsGroup())
                {
                    b = !obj.AsGroup().HasLockedObject();
                }
                return b;
            });
        }

        /// <summary>
        /// Single flag for the pathfinder menu: enabled if either the pathfinder or the crop
        /// command can run.
        /// </summary>
        public bool PathfinderMenuEnabled => PathfinderCommand.Executable || CropCommand.Executable;

        void execPathFinder(PathfinderKind pfKind)
        {
            // Locked content blocks every pathfinder operation with E90002, before any geometry is
            // touched.
            if (!noneLockedObject())
            {
                messageDialogService.ShowError(RenveLor.Core.Models.ErrorCode.E90002);
                return;
            }
            try
            {
                // A new combiner is built on the current Manager for each call.
                FreeFormOverlapImplementer ffoi = new FreeFormOverlapImplementer(Manager);
                FreeFormCombinerResult result = null;

                switch (pfKind)
                {
                    case PathfinderKind.Weld:
                        {
                            result = ffoi.Weld();
                            break;
                        }
                    case PathfinderKind.Divide:
                        {
                            result = ffoi.Divide();
                            break;
                        }
                    case PathfinderKind.OverlapRemove:
                        {
                            result = ffoi.RemoveOverlapped();
                            break;
                        }
                    case PathfinderKind.Subtract:
                        {
                            result = ffoi.Subtract();
                            break;
                        }
                    case PathfinderKind.Crop:
                        {
                            result = ffoi.Crop();
                            break;
                        }
                    // Unknown kinds leave result null, and no message is shown for them.
                    default:
                        break;
                }
                // A reported failure is mapped through CanvasWorkspaceError and shown with the
                // edit-panel analytics category.
                if (result != null && !result.Success)
                {
                    var err = CanvasWorkspaceError.GetError(result.Error);
                    messageDialogService.ShowError(err, Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit);
                }
            }
            catch
            {
                // Any exception becomes the generic E92002 dialog, plus an analytics event whose
                // label is E92002's string followed by "_Exception".
                messageDialogService.ShowError(ErrorCode.E92002);
                //念のためETをして調査情報を集める
                CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_Error, ErrorCode.E92002.ToString() + "_Exception");
            }
        }

        /// <summary>
        /// PathFittingCommand is also passed through from the layer tree view model, yet it is
        /// raised in RaiseAllCommandCanExecuteChanged like the commands defined here.
        /// </summary>
        public PropertyBindableCommand PathFittingCommand => CanvasViewModel?.LayerTreeViewModel?.PathFittingCommand;

        public PropertyBindableCommand ConvertToShapeCommand => CanvasViewModel?.LayerTreeViewModel?.ConvertToShapeCommand;

        /// <summary>
        /// Rotation angle, read with the same single-object or selection-group lambdas as the
        /// geometry values. No unit conversion applies.
        /// </summary>
        public double? RotateAngle
        {
            get
            {
                return CanvasViewModel.LayerTreeCollection.GetProperty(
                    (SCObject) => SCObject.Angle,
                    (SCObject) => SCObject?.Manager.SelectionManager.SelectionGroup.Angle);
            }
            set
            {
                // Null is ignored. The setter does no range check; the ±360 limits are exposed
                // separately for the control.
                if (value == null) return;

                if (RotateAngle != value)
                {
                    gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_Angle);
                    Manager.SCObjectImpl.RotateForGroup(value.Value);
                    RaisePropertyChanged(() => RotateAngle);
                }
            }
        }
        /// <summary>
        /// Rejects ±360 only when the current angle is 0. For example, typing 360 on an unrotated
        /// object fails, while 360 on an object at 45 passes.
        /// </summary>
        public Func<double, bool> ShouldUpdateValueOnLostFocusRotate => (val) => { return !(Math.Abs(val) == 360 && RotateAngle == 0); };
        public double MaxRotateAngle => 360;
        public double MinRotateAngle => -360;

        PropertyBindableCommand showOffsetDialogCommand;
        public PropertyBindableCommand ShowOffsetDialogCommand =>
            showOffsetDialogCommand ?? (showOffsetDialogCommand = new PropertyBindableCommand(() =>
        {
            //サービスとしてGAを追加
            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_OffsetLine);
            // Enabled unless the selection includes an image, rhinestone, pierce or path-fitting
            // element.
            baseDialogService.ShowOffsetDialog(CanvasViewModel);
        }, () => !(!ShouldEnableForCommon || CanvasViewModel.LayerTreeCollection.IsImageElementSelected() || CanvasViewModel.LayerTreeCollection.IsRhinestoneSelected() || CanvasViewModel.LayerTreeCollection.IsPierceSelected() || CanvasViewModel.LayerTreeCollection.IsPathFittingSelected())));

        PropertyBindableCommand showWeedingBoxDialogCommand;
        public PropertyBindableCommand ShowWeedingBoxDialogCommand => showWeedingBoxDialogCommand ?? (showWeedingBoxDialogCommand = new PropertyBindableCommand(() =>
        {
            // Unlike the offset dialog, rhinestones are allowed here. The dialog also requires
            // that the layer tree could group the selection; if not, E93001 is shown.
            if (!CanvasViewModel.LayerTreeViewModel.CanExecuteGroup())
            {
                // 黒枠未選択。エラー表示しボタンクリック無効化
                messageDialogService.ShowError(RenveLor.Core.Models.ErrorCode.E93001, Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit);
                return;
            }
            //サービスとしてGAを追加
            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(Core.Services.GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_WeedingBox);
            baseDialogService.ShowWeedingBoxDialog(CanvasViewModel);
        }
        , () => !(!ShouldEnableForCommon || CanvasViewModel.LayerTreeCollection.IsImageElementSelected() || CanvasViewModel.LayerTreeCollection.IsPierceSelected() || CanvasViewModel.LayerTreeCollection.IsPathFittingSelected())));

        /// <summary>
        /// All unit-related values are read live from the UnitManager singleton, which is why
        /// RaisePropertyChangedByUnit must re-notify them after a unit change.
        /// </summary>
        public string Unit => UnitManager.Instance.DisplayString;
        public double Decimal => UnitManager.Instance.Decimal;
        public double Step => UnitManager.Instance.Step;

        public double SizeMinValue => UnitManager.Instance.SizeMinValue;
        public double SizeMaxValue => UnitManager.Instance.SizeMaxValue;

        /// <summary>
        /// Fixed display limits, independent of the chosen unit.
        /// </summary>
        public double DispSizeMinValue => 0;
        public double DispSizeMaxValue => 100000;

        public double PositionXMinValue => UnitManager.Instance.PositionXMinValue;
        public double PositionXMaxValue => UnitManager.Instance.PositionXMaxValue;
        public double PositionYMinValue => UnitManager.Instance.PositionYMinValue;
        public double PositionYMaxValue => UnitManager.Instance.PositionYMaxValue;
        public double DispPositionMinValue => -100000;
        public double DispPositionMaxValue => 100000;

        public double DistributeDistanceMinValue => UnitManager.Instance.DistributeDistanceMinValue;
        public double DistributeDistanceMaxValue => UnitManager.Instance.DistributeDistanceMaxValue;

        // 共通条件
        public bool ShouldEnableForCommon
        {
            // All other enable flags build on this one.
            get
            {
                if (CanvasViewModel?.LayerTreeCollection == null)
                {
                    return false;
                }
                // Disabled when the selection is empty, when the canvas is in path edit mode, or
                // when text is selected while the edit mode group is a PathFittingGroup.
                var shouldEnableForSelection = !CanvasViewModel.LayerTreeCollection.IsSelectionEmpty(false);
                var isPhotoMode = CanvasViewModel.IsPathEditMode();
                var isPathScalingAndTxt = Manager.EditModeManager.EditMode.Group is PathFittingGroup && CanvasViewModel.LayerTreeCollection.IsTextSelected();
                return shouldEnableForSelection && !isPhotoMode && !isPathScalingAndTxt;
            }
        }

        // 拡縮可能か
        public bool ShouldEnableForSize => Manager?.SelectionManager?.SelectionFrame?.PointIsVisible == true && ShouldEnableForCommon;
        // 回転可能か
        public bool ShouldEnableForAngle => Manager?.SelectionManager?.SelectionFrame?.RotationPointIsVisible == true && ShouldEnableForCommon;
        // 縦横比固定可能か
        public bool ShouldEnableForAspectRatio => (ShouldEnableForSize && Manager.SelectionManager.SelectionFrame.XPointIsVisible);
        // 整列可能か
        public bool ShouldEnableForAlignment => ShouldEnableForCommon && CanvasViewModel?.LayerTreeCollection?.SelectedItems?.Count >= 2;
        // 黒枠編集可能か
        public bool ShouldEnableForWeedingBox => CanvasAccessUtil.ActivatedRollFeeder || CanvasAccessUtil.ActivatedVinylBlade;
        // 前面で切り抜きが可能か
        public bool ShouldEnableForCrop => false;

        /// <summary>
        /// 600 when a single order-made rhinestone is selected, otherwise 0.
        /// </summary>
        public int Delay => RhinestoneManager.IsOrderMadeRhinestoneSingleSelect(Manager) ? 600 : 0;
    }
}
