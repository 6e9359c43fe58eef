/*
 * Backs the property panel for the current canvas selection. Getters read line, fill, pierce and
 * text attributes from CanvasViewModel.LayerTreeCollection, and setters push edits through the
 * canvas Manager's SCObjectImpl and TextObjectImpl. Canvas draw messages (group changes only for
 * UnionPath) and the selection, text-edit and element-mode events all call
 * ViewUpdateTimingManager.UpdateViewIfNeeded with this instance. PropertiesChanged is the process
 * registered for that instance: it lets the nested TextObjectFunction re-read font state, then
 * raises notifications for every binding and for the line-attribute command. The ShouldEnable
 * properties form a chain that starts at ShouldEnableForProperty, and the IsVisible properties
 * mirror them.
 */
namespace RenveLor.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Collections.ObjectModel;
    using TORMENEX.Core.DisplayObject;
    using TORMENEX.Core.Utils;
    using RenveLor.Core.CanvasDrawMessages;
    using RenveLor.Core.DisplayObjects;
    using RenveLor.Core.Models;
    using RenveLor.Core.MvxMessages;
    using RenveLor.Core.Services;
    using RenveLor.Core.Utils;
    using RenveLor.Resources.Strings;
    using MvvmCross;
    using MvvmCross.Plugin.Messenger;
    using MvvmCross.ViewModels;
    using ScanCanvas;
    using static ScanCanvas.Figure.LineProperty;
    using static ScanCanvas.Geometry.UnitConverter;
    using ScanCanvas.Messages;
    using ScanCanvas.Text;

    /// <summary>
    /// The PropertyViewModelBase.
    /// </summary>
    public class PropertyViewModelBase : MvxViewModel
    {
        /// <summary>
        /// Resolved once in the constructor. The line and fill colour pick commands use it to open
        /// a picker seeded with the current colour.
        /// </summary>
        private IColorPickerService colorPickerService;
        private ILinePatternService linePatternService;
        /// <summary>
        /// Setters and commands call TrackEvent on it when handling a user edit, each with its own
        /// action constant and a count of 1.
        /// </summary>
        private IGoogleAnalyticsService gaService;

        /// <summary>
        /// Invoked from PropertiesChanged after the text state is refreshed and before all
        /// properties are raised, so subscribers run before bindings re-read this view model.
        /// </summary>
        public Action OnPropertiesChanged;

        /// <summary>
        /// The message receiver for unit setting.
        /// </summary>
        private MvxMessageReceiver<UnitSettingUpdatedMessage> unitMessageReceiver;

        /// <summary>
        /// Stays null until the canvas reports its manager initialized. The finalizer disposes it
        /// only if it was created.
        /// </summary>
        private CanvasDrawMessageReceiver canvasDrawMessageReceiver;

        /// <summary>
        /// Built lazily by LineAttributeDisplayInfoCollection and set back to null by
        /// UpdateLineAttributeCollection, which forces a rebuild on the next read.
        /// </summary>
        private ObservableCollection<PropertyDisplayObject<CutDrawType>> lineAttributeDisplayInfoCollection;
        /// <summary>
        /// The three command fields are created on first access by their properties and then
        /// cached, so bindings keep receiving the same command instance.
        /// </summary>
        private PropertyBindableCommand<CutDrawType> setLineAttributeCommand;

        private PropertyBindableCommand lineColorPickCommand;

        private PropertyBindableCommand fillColorPickCommand;

        /// <summary>
        /// Gets the canvasViewModel.
        /// </summary>
        public CanvasViewModel CanvasViewModel { get; private set; }

        /// <summary>
        /// Gets the manager instance.
        /// </summary>
        private Manager Manager
        {
            // Not cached: each access reads CanvasManager from CanvasViewModel, so it reflects
            // whatever manager the canvas currently holds.
            get { return this.CanvasViewModel.CanvasManager; }
        }

        /// <summary>
        /// Initializes a new instance of the PropertyViewModelBase class.
        /// </summary>
        /// <param name="canvasViewModel">The CanvasViewModel instance.</param>
        public PropertyViewModelBase(CanvasViewModel canvasViewModel)
        {
            // Stored first because Manager, the message receivers and every property getter read
            // through the canvas view model.
            this.CanvasViewModel = canvasViewModel;

            // On a unit change only the unit-dependent properties are re-raised. The message
            // sender is cast to EditAreaViewModel to read the unit it selected.
            this.unitMessageReceiver = new MvxMessageReceiver<UnitSettingUpdatedMessage>(message =>
            {
                this.RaisePropertyChangedByUnit(((EditAreaViewModel)message.Sender).SelectedUnit.ModelValue);
            });

            // Created before the view update registration below, because PropertiesChanged calls
            // into TextObjectFunc as soon as a refresh runs.
            this.TextObjectFunc = new TextObjectFunction(canvasViewModel);

            // Two services come from MvvmCross's IoC provider and the analytics service from CDI.
            // All three are resolved once and kept for the instance's lifetime.
            this.colorPickerService = Mvx.IoCProvider.Resolve<IColorPickerService>();
            this.linePatternService = Mvx.IoCProvider.Resolve<ILinePatternService>();
            this.gaService = CDI.Resolve<IGoogleAnalyticsService>();

            // The pattern list is read once at construction. SelectedLinePattern matches selection
            // values against these entries in both directions.
            this.LinePatternDisplayInfoCollection = new ObservableCollection<LinePatternDisplayInfo>(this.linePatternService.GetLinePatternDisplayInfoList());
            // The canvas draw receivers are built on the manager, so their wiring waits for this
            // event instead of running in the constructor.
            this.CanvasViewModel.OnManagerInitialized += CanvasViewModel_OnManagerInitialized;

            // Registers PropertiesChanged as this instance's view update process. Every
            // UpdateViewIfNeeded(this) call in this class refers to this entry, and the finalizer
            // removes it.
            ViewUpdateTimingManager.Instance.UpdateViewProcessDic.Add(this, this.PropertiesChanged);
        }

        private void CanvasViewModel_OnManagerInitialized()
        {
            // The receiver is built against the manager that has just been initialized. Each
            // registration pairs a handler with the integer id of its SCMessageType.
            this.canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(Manager, this);
            this.canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionGroupMessage_ChangeProperty>(this.SelectionGroupChangePropertyMessageReceiver, (int)SCMessageType.SelectionGroup_ChangeProperty);
            this.canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_Changed>(this.SelectionChangePropertyMessageReceiver, (int)SCMessageType.Selection_Changed);
            this.canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_ChangedByLibray>(this.SelectionChangeByLibraryMessageReceiver, (int)SCMessageType.Selection_ChangedByLibray);

            // These are subscribed here rather than in the constructor, so the handlers only run
            // once the manager exists. The finalizer detaches the same three handlers.
            this.CanvasViewModel.TextEditModeChanged += this.CanvasViewModelTextEditModeChanged;
            this.CanvasViewModel.ElementModeChanged += CanvasViewModel_ElementModeChanged;
            this.CanvasViewModel.SelectionElementChanged += this.CanvasViewModelSelectionElementChanged;

            // Requests one refresh right away so the panel reflects the canvas state present when
            // the manager became ready.
            ViewUpdateTimingManager.Instance.UpdateViewIfNeeded(this);
        }

        /// <summary>
        /// Undoes the setup: disposes the draw receiver when one was created, detaches the three
        /// canvas events and drops the view update registration added in the constructor.
        /// </summary>
        ~PropertyViewModelBase()
        {
            this.canvasDrawMessageReceiver?.Dispose();

            this.CanvasViewModel.SelectionElementChanged -= this.CanvasViewModelSelectionElementChanged;
            this.CanvasViewModel.TextEditModeChanged -= this.CanvasViewModelTextEditModeChanged;
            this.CanvasViewModel.ElementModeChanged -= this.CanvasViewModel_ElementModeChanged;

            ViewUpdateTimingManager.Instance.UpdateViewProcessDic.Remove(this);
        }

        /// <summary>
        /// Of the group property change operations, only UnionPath requests a refresh. Every other
        /// operation is ignored by this panel.
        /// </summary>
        private void SelectionGroupChangePropertyMessageReceiver(SelectionGroupMessage_ChangeProperty msg)
        {
            if (msg.Operation == ChangePropOperation.UnionPath)
            {
                ViewUpdateTimingManager.Instance.UpdateViewIfNeeded(this);
            }
        }

        private void SelectionChangePropertyMessageReceiver(SelectionMessage_Changed msg)
        {
            this.SelectionChangeProc();
        }

        private void SelectionChangeByLibraryMessageReceiver(SelectionMessage_ChangedByLibray msg)
        {
            this.SelectionChangeProc();
        }

        /// <summary>
        /// Both the canvas selection change and the library selection change go through here, so
        /// they refresh the panel the same way.
        /// </summary>
        private void SelectionChangeProc()
        {
            ViewUpdateTimingManager.Instance.UpdateViewIfNeeded(this);
        }

        /// <summary>
        /// Virtual so derived panels can extend their reaction to selection element changes. The
        /// base version only requests a refresh.
        /// </summary>
        protected virtual void CanvasViewModelSelectionElementChanged()
        {
            ViewUpdateTimingManager.Instance.UpdateViewIfNeeded(this);
        }

        private void CanvasViewModelTextEditModeChanged()
        {
            ViewUpdateTimingManager.Instance.UpdateViewIfNeeded(this);
        }

        private void CanvasViewModel_ElementModeChanged()
        {
            ViewUpdateTimingManager.Instance.UpdateViewIfNeeded(this);
        }

        /// <summary>
        /// Raises the property changed event depending on unit system.
        /// </summary>
        /// <param name="toUnit">The unit which will be changed.</param>
        private void RaisePropertyChangedByUnit(Unit toUnit)
        {
            // The step, decimal places and unit label are raised before the spacing range and
            // value.
            this.RaisePropertyChanged(() => this.PierceSpacingStep);

            this.RaisePropertyChanged(() => this.Decimal);

            this.RaisePropertyChanged(() => this.Unit);

            // The range is raised in opposite orders. For mm the minimum comes first and the
            // maximum last; for any other unit the maximum comes first and the minimum last. The
            // value is raised between the two bounds in both cases.
            if (toUnit == ScanCanvas.Geometry.UnitConverter.Unit.mm)
            {
                this.RaisePropertyChanged(() => this.PierceSpacingMinValue);
                this.RaisePropertyChanged(() => this.PierceSpacingValue);
                this.RaisePropertyChanged(() => this.PierceSpacingMaxValue);
            }
            else
            {
                this.RaisePropertyChanged(() => this.PierceSpacingMaxValue);
                this.RaisePropertyChanged(() => this.PierceSpacingValue);
                this.RaisePropertyChanged(() => this.PierceSpacingMinValue);
            }
        }

        /// <summary>
        /// Properties changed.
        /// </summary>
        protected virtual void PropertiesChanged()
        {
            // Text state is refreshed first, from the same three selection checks that the text
            // enable properties use. The callback and the bulk notification that follow therefore
            // read the updated font fields.
            this.TextObjectFunc.SelectedObjectChanged(isNoSelect(), IsTextEditMode(), isIncludeNontext());

            this.OnPropertiesChanged?.Invoke();

            // RaiseAllPropertiesChanged makes every binding on this instance re-read its getter,
            // so the enable flags and attribute values follow the new selection.
            this.RaiseAllPropertiesChanged();
            // Raised separately because the CanExecute of SetLineAttributeCommand reads
            // ShouldEnableForLineAttribute, and command state is not re-queried by property
            // notifications.
            this.RaiseCommandCanExecuteChanged();
        }

        /// <summary>
        /// Raises the command can execute changed.
        /// </summary>
        private void RaiseCommandCanExecuteChanged()
        {
            // Reading SetLineAttributeCommand creates the command on first use, so this call never
            // runs on a null command.
            this.SetLineAttributeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Gets or sets the line pattern information.
        /// </summary>
        public ObservableCollection<LinePatternDisplayInfo> LinePatternDisplayInfoCollection { get; set; }

        /// <summary>
        /// Gets or sets the selected line pattern info.
        /// </summary>
        public LinePatternDisplayInfo SelectedLinePattern
        {
            get
            {
                // Null means no pattern is shown; this is returned whenever line properties are
                // disabled for the selection.
                if (!this.ShouldEnableForLineProperty)
                {
                    return null;
                }

                // GetValueIfAvailiable turns images, guide lines and objects without a free-form
                // view into default values before GetProperty receives them.
                var currentLinePattern = this.CanvasViewModel.LayerTreeCollection?.GetProperty(GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.LineProp.Line));

                // Each entry is compared by converting its LinePattern with ToEnum(LineType.Line).
                // The first match wins, and null is returned when none matches.
                return LinePatternDisplayInfoCollection.FirstOrDefault(e => e.LinePattern.ToEnum(LineType.Line) == currentLinePattern);
            }

            set
            {
                // Change value only if the information is valid.
                if ((value != null) && this.LinePatternDisplayInfoCollection.Contains(value))
                {
                    // The analytics event is recorded only for a non-null entry taken from the
                    // collection. The setter raises no property change itself.
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_LineDashPattern, string.Empty, 1);
                    var linePattern = value.LinePattern.ToEnum(LineType.Line);
                    // The line type is applied through SCObjectImpl inside a
                    // HistoryProhibitManager scope, which is disposed as soon as SetLineType
                    // returns.
                    using (new HistoryProhibitManager(this.Manager.HistoryManager))
                    {
                        this.Manager.SCObjectImpl.SetLineType(linePattern);
                    }
                }
            }
        }

        public ObservableCollection<PropertyDisplayObject<CutDrawType>> LineAttributeDisplayInfoCollection
        {
            get
            {
                // Built on first read and cached. After UpdateLineAttributeCollection clears the
                // field, the next read creates a fresh collection.
                if (this.lineAttributeDisplayInfoCollection == null)
                {
                    this.lineAttributeDisplayInfoCollection = new CutDrawTypeDisplayObjectCreator().CreatePropertyObservableCollection();
                }

                return this.lineAttributeDisplayInfoCollection;
            }
        }

        public void UpdateLineAttributeCollection()
        {
            // Clearing the cache and raising both properties makes bindings fetch the rebuilt
            // collection and look up the current selection in it.
            this.lineAttributeDisplayInfoCollection = null;

            this.RaisePropertyChanged(() => this.LineAttributeDisplayInfoCollection);
            this.RaisePropertyChanged(() => this.SelectedLineAttribute);
        }

        public PropertyDisplayObject<CutDrawType> SelectedLineAttribute
        {
            get
            {
                // Unlike the other line getters, this one does not check
                // ShouldEnableForLineProperty, so it still reports the attribute when rhinestone
                // or pierce objects are selected.
                CutDrawType? currentLineAttribute = this.CanvasViewModel.LayerTreeCollection?.GetProperty(GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.LineProp.CutDraw));

                // GetDisplayObject maps the nullable enum value to its entry in the collection.
                return this.LineAttributeDisplayInfoCollection.GetDisplayObject(currentLineAttribute);
            }

            set
            {
                // The comparison goes through the getter, which re-reads the selection, so picking
                // the entry already shown does nothing.
                if (this.SelectedLineAttribute != value)
                {
                    // The analytics event is recorded before the perforating checks below, so
                    // rejected attempts are counted as well.
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Operation, value.ModelValue.GetLinePropertyKind(), 1);

                    // Perforating is refused when rhinestones or path-fitted objects are in the
                    // selection. The error dialog is queued on the manager's UI context,
                    // ForceUpdateSelection is called, and the setter returns without changing any
                    // line property.
                    if (value.ModelValue == CutDrawType.Perforating)
                    {
                        if (this.CanvasViewModel.LayerTreeCollection.IsRhinestoneSelected())
                        {
                            // Show error if Rhinestone is included in selection.
                            Manager.UIContext.BeginInvoke(() =>
                            {
                                CDI.Resolve<IMessageDialogService>().ShowError(ErrorCode.E95002, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                            });

                            this.Manager.SelectionImpl.ForceUpdateSelection();
                            return;
                        }

                        // Checked only after the rhinestone case, so a selection containing both
                        // shows only E95002.
                        if (this.CanvasViewModel.LayerTreeCollection.IsPathFittingSelected())
                        {
                            Manager.UIContext.BeginInvoke(() =>
                            {
                                CDI.Resolve<IMessageDialogService>().ShowError(ErrorCode.E90004, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                            });

                            this.Manager.SelectionImpl.ForceUpdateSelection();
                            return;
                        }
                    }

                    // Any other value, or perforating with neither blocker selected, is applied to
                    // the selection inside a HistoryProhibitManager scope.
                    using (new HistoryProhibitManager(this.Manager.HistoryManager))
                    {
                        this.Manager.SCObjectImpl.SetLineProp(value.ModelValue);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets line thickness, returns null if thickness is different within selection.
        /// </summary>
        public double? LineThicknessValue
        {
            get
            {
                if (!this.ShouldEnableForLineProperty)
                {
                    return null;
                }

                // The thickness read from the selection is in SC units and is converted to display
                // points for the binding.
                var currentThickness = this.CanvasViewModel.LayerTreeCollection?.GetProperty(GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.StrokeThickness));

                return UnitManager.Instance.ConvertPointFromSC(currentThickness);
            }

            set
            {
                // Null input is ignored, and so is a value equal to the current getter result. The
                // comparison uses the value before rounding.
                if (value.HasValue && (this.LineThicknessValue != value))
                {
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_LineWidth, string.Empty, 1);

                    // The value is rounded to a whole number with halves going away from zero, so
                    // 2.5 becomes 3 and 2.4 becomes 2. The result is converted to SC units and
                    // passed together with Unit.pt.
                    var roundedValue = Math.Round((double)value.Value, MidpointRounding.AwayFromZero);
                    var scUnit = UnitManager.Instance.ConvertPointToSC(roundedValue);
                    this.Manager.SCObjectImpl.SetStrokeThickness((double)scUnit, ScanCanvas.Geometry.UnitConverter.Unit.pt);

                    // Raised explicitly so the field re-reads the getter and shows the applied
                    // thickness, for example 2 after 2.4 was typed.
                    this.RaisePropertyChanged(() => this.LineThicknessValue);
                }
            }
        }

        public double? PierceSpacingValue
        {
            get
            {
                // Null unless the selection allows line attributes and its attribute is
                // perforating.
                if (!this.ShouldEnableForPierceSpacing)
                {
                    return null;
                }

                // This getter does not filter through GetValueIfAvailiable. The comparer passed to
                // GetProperty treats two raw spacings as equal when pg gives the same rounded
                // display value. Example: with Decimal 1, values shown as 2.04 and 1.96 both round
                // to 2.0 and compare equal.
                var currentPierceSpacing = this.CanvasViewModel.LayerTreeCollection?.GetProperty(
                    SCObject => SCObject.AsFreeForm()?.PierceSpacing,
                    null,
                    (v1, v2) => pg(v1) == pg(v2));

                return UnitManager.Instance.ConvertUnitFromSC(currentPierceSpacing);
            }

            set
            {
                // The comparison is against the getter, which is already in display units. The
                // value is passed unrounded, with UnitManager.BaseUnit as its unit.
                if (value.HasValue && (this.PierceSpacingValue != value))
                {
                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_PierceSpacing, string.Empty, 1);
                    this.Manager.SCObjectImpl.SetPierceSpacing((double)value.Value, UnitManager.Instance.BaseUnit);

                    this.RaisePropertyChanged(() => this.PierceSpacingValue);
                }
            }
        }

        /// <summary>
        /// The step, bounds, unit label and decimal places are read from UnitManager on every
        /// access and re-raised by RaisePropertyChangedByUnit when the unit changes. The step is
        /// taken from RhinestoneSpacingStep.
        /// </summary>
        public double PierceSpacingStep
        {
            get
            {
                return UnitManager.Instance.RhinestoneSpacingStep;
            }
        }

        public double PierceSpacingMaxValue
        {
            get
            {
                return UnitManager.Instance.PierceSpacingMaxValue;
            }
        }

        public double PierceSpacingMinValue
        {
            get
            {
                return UnitManager.Instance.PierceSpacingMinValue;
            }
        }

        public string Unit
        {
            get
            {
                return UnitManager.Instance.DisplayString;
            }
        }

        public double Decimal
        {
            get
            {
                return UnitManager.Instance.Decimal;
            }
        }

        public bool ShouldEnableForLineAttribute
        {
            get
            {
                // Line attributes need the base property check plus no ready-made pierce object in
                // the selection. A missing canvas or layer tree counts as none selected.
                if (!ShouldEnableForProperty)
                {
                    return false;
                }

                return !(this.CanvasViewModel?.LayerTreeCollection?.IsReadyMadePierceSelected() ?? false);
            }
        }

        public bool ShouldEnableForPierceSpacing
        {
            get
            {
                // Spacing is enabled only for perforating selections that already pass the line
                // attribute check. A null attribute disables it.
                if (!ShouldEnableForLineAttribute)
                {
                    return false;
                }

                if (this.SelectedLineAttribute == null)
                {
                    return false;
                }

                return this.SelectedLineAttribute.ModelValue == CutDrawType.Perforating;
            }
        }

        public bool PierceSpacingIsVisible
        {
            get
            {
                // Visibility comes from a global CanvasAccessUtil flag and does not depend on the
                // selection.
                return CanvasAccessUtil.ActivatedPerforating;
            }
        }

        public bool ShouldEnableForFillColor
        {
            get
            {
                // Fill colour follows the base property check, but it is disabled while a pierce
                // object is in the selection.
                if (!ShouldEnableForProperty)
                {
                    return false;
                }

                if (this.CanvasViewModel?.LayerTreeCollection?.IsPierceSelected() ?? false)
                {
                    return false;
                }

                return true;
            }
        }

        public PropertyBindableCommand<CutDrawType> SetLineAttributeCommand
        {
            get
            {
                // Created once. The execute delegate routes through SelectedLineAttribute, so
                // command input also goes through the perforating checks, the analytics event and
                // the history scope. CanExecute mirrors ShouldEnableForLineAttribute.
                if (this.setLineAttributeCommand == null)
                {
                    this.setLineAttributeCommand = new PropertyBindableCommand<CutDrawType>(
                        type =>
                        {
                            this.SelectedLineAttribute = this.LineAttributeDisplayInfoCollection.GetDisplayObject(type);
                        },
                        type =>
                        {
                            return this.ShouldEnableForLineAttribute;
                        });
                }

                return this.setLineAttributeCommand;
            }
        }

        public PropertyBindableCommand LineColorPickCommand
        {
            get
            {
                if (this.lineColorPickCommand == null)
                {
                    this.lineColorPickCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // The picker is seeded with the current line colour, or with 0 when
                            // the getter returns null. Only a confirmed pick, signalled by a true
                            // return, writes the colour and records the event.
                            if (colorPickerService.ShowColorPicker(out uint newRgba, (uint)(this.CurrentLineColor ?? 0)))
                            {
                                // The setter still skips the write when the picked colour equals
                                // the current one.
                                this.CurrentLineColor = newRgba;
                                gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_LineColor, string.Empty, 1);
                            }
                        });
                }

                return this.lineColorPickCommand;
            }
        }

        public PropertyBindableCommand FillColorPickCommand
        {
            get
            {
                if (this.fillColorPickCommand == null)
                {
                    this.fillColorPickCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Same flow as the line colour command, seeded from CurrentFillColor
                            // or from 0 when it is null.
                            if (colorPickerService.ShowColorPicker(out uint newRgba, this.CurrentFillColor == null ? 0 : (uint)(this.CurrentFillColor)))
                            {
                                this.CurrentFillColor = newRgba;
                                gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ColorFill, string.Empty, 1);
                            }
                        });
                }

                return this.fillColorPickCommand;
            }
        }

        public long? CurrentLineColor
        {
            get
            {
                // Null when properties are disabled for the selection. Otherwise the stroke colour
                // comes from GetProperty, with images and guide lines contributing default values.
                if (!ShouldEnableForProperty)
                {
                    return null;
                }

                return this.CanvasViewModel.LayerTreeCollection?.GetProperty(GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.OriginalStrokeColor));
            }

            set
            {
                // Null writes are ignored and an unchanged colour is not rewritten. A new value
                // goes to SetStrokeColor as a long.
                if (value != null)
                {
                    if (this.CurrentLineColor != value)
                    {
                        this.Manager.SCObjectImpl.SetStrokeColor((long)value);
                    }
                }
            }
        }

        public long? CurrentFillColor
        {
            get
            {
                if (!ShouldEnableForProperty)
                {
                    return null;
                }

                return this.CanvasViewModel.LayerTreeCollection?.GetProperty(GetValueIfAvailiable(obj => obj.AsFreeForm()?.OriginalFillColor));
            }

            set
            {
                // Same guards as CurrentLineColor. A changed value goes to SetBrushColor.
                if (value != null)
                {
                    if (this.CurrentFillColor != value)
                    {
                        this.Manager.SCObjectImpl.SetBrushColor((long)value);
                    }
                }
            }
        }

        /// <summary>
        /// Curried form: captures the getter and returns a function of one object, which is the
        /// shape the GetProperty calls in this class take.
        /// </summary>
        public static Func<ScanCanvas.IScanCanvasObject, T> GetValueIfAvailiable<T>(Func<ScanCanvas.IScanCanvasObject, T> getter)
            => scObj => GetValueIfAvailiable(scObj, getter);

        public static T GetValueIfAvailiable<T>(ScanCanvas.IScanCanvasObject scObj, Func<ScanCanvas.IScanCanvasObject, T> getter)
        {
            // Default predicate: the object must expose a free-form view that is neither an image
            // nor a guide line. When AsFreeForm returns null, both comparisons evaluate null ==
            // false, which is false, so the object is skipped.
            return GetValueIfAvailiable(scObj, getter, obj => (obj.AsFreeForm()?.IsImage == false) && (obj.AsFreeForm()?.IsGuideLine == false));
        }

        public static T GetValueIfAvailiable<T>(ScanCanvas.IScanCanvasObject scObj, Func<ScanCanvas.IScanCanvasObject, T> getter, Func<ScanCanvas.IScanCanvasObject, bool> pred)
        {
            // An object rejected by the predicate yields default(T), which is null for the
            // nullable and reference types read through it here.
            if (!pred(scObj))
            {
                return default(T);
            }

            return getter(scObj);
        }

        #region TextObjectFunction
        /// <summary>
        /// Created in the constructor and refreshed by PropertiesChanged. It holds the font,
        /// typeface and letter-spacing state for text selections.
        /// </summary>
        public TextObjectFunction TextObjectFunc { get; private set; }

        public bool ShouldEnableForProperty
        {
            get
            {
                // Disabled with no selection or in path edit mode. Otherwise it is enabled only
                // when the layer tree exists and reports that no image element is selected, so a
                // missing tree also disables it.
                if (isNoSelect() || IsPathEditMode())
                {
                    return false;
                }

                return this.CanvasViewModel?.LayerTreeCollection?.IsImageElementSelected() == false;
            }
        }

        public bool PropertyIsVisible
        {
            get
            {
                return ShouldEnableForProperty;
            }
        }

        public bool ShouldEnableForLineProperty
        {
            get
            {
                if (!ShouldEnableForProperty)
                {
                    return false;
                }

                // Line properties also need neither rhinestone nor pierce objects in the
                // selection. Both checks require an explicit false, so a missing tree disables
                // them.
                return (this.CanvasViewModel?.LayerTreeCollection?.IsRhinestoneSelected() == false)
                    && (this.CanvasViewModel?.LayerTreeCollection?.IsPierceSelected() == false);
            }
        }

        public bool LinePropertyIsVisible
        {
            get
            {
                return ShouldEnableForLineProperty;
            }
        }

        /// <summary>
        /// Each of these four helpers returns false when the canvas or its layer tree is absent.
        /// </summary>
        private bool IsTextEditMode()
        {
            return this.CanvasViewModel?.IsTextEditMode() ?? false;
        }

        private bool IsPathEditMode()
        {
            return this.CanvasViewModel?.IsPathEditMode() ?? false;
        }

        private bool isNoSelect()
        {
            // IsSelectionEmpty is called with true here, while ShouldAddHistory in
            // TextObjectFunction passes false.
            return this.CanvasViewModel?.LayerTreeCollection?.IsSelectionEmpty(true) ?? false;
        }

        private bool isIncludeNontext()
        {
            return this.CanvasViewModel?.LayerTreeCollection?.IsSelectedIncludeNontext() ?? false;
        }

        public bool ShouldEnableForTextProperty
        {
            get
            {
                // Text edit mode enables text properties before any selection check, so they stay
                // enabled even when nothing is selected.
                if (IsTextEditMode())
                {
                    return true;
                }

                // Outside text edit mode, they are disabled by no selection, by path edit mode, or
                // by a selection that includes any non-text object.
                if (isNoSelect() || IsPathEditMode() || isIncludeNontext())
                {
                    return false;
                }

                return this.CanvasViewModel?.LayerTreeCollection?.IsImageElementSelected() == false;
            }
        }

        /// <summary>
        /// 文字間隔入力欄の有効・無効を判定します
        /// </summary>
        public bool ShouldEnableForCharaSpacing
        {
            // Example: path-fitted text with horizontal align Justify gives false, the same text
            // with any other align gives true, and text that cannot use path fitting gives true.
            get
            {
                //フォント関連プロパティが有効かどうか
                if (!ShouldEnableForTextProperty)
                {
                    return false;
                }
                //文字回転が無効なら有効
                if (!ShouldEnableForPathFittingProperty)
                {
                    return true;
                }
                //水平位置機能が文字間隔の場合は無効
                if (TextObjectFunc.SelectedHorizontalAlign?.ModelValue == AlignPosition.Justify)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 文字回転が有効かどうか
        /// 文字回転パネルの有効・無効を判定します
        /// </summary>
        public bool ShouldEnableForPathFittingProperty
        {
            get
            {
                // Path fitting is disabled in text edit mode, even though text properties are
                // enabled there.
                if (IsTextEditMode())
                {
                    return false;
                }

                if (!ShouldEnableForTextProperty)
                {
                    return false;
                }

                //静的テキストが含まれる場合は無効
                if (this.CanvasViewModel?.LayerTreeCollection?.CheckSelectedFreeForm(f => f.IsTextObject && !f.IsPathFitting) ?? false)
                {
                    return false;
                }
                return true;
            }
        }

        public bool PathFittingPropertyIsVisible
        {
            get
            {
                return ShouldEnableForPathFittingProperty;
            }
        }

        public bool TextPropertyIsVisible
        {
            get
            {
                return ShouldEnableForTextProperty;
            }
        }

        public bool ShouldEnableForPathEditProperty
        {
            get
            {
                // Path edit properties depend only on the mode, not on the selection.
                return IsPathEditMode();
            }
        }

        public bool PathEditPropertyIsVisible
        {
            get
            {
                return ShouldEnableForPathEditProperty;
            }
        }
        #endregion TextObjectFunction

        /// <summary>
        /// Normalises a raw SC spacing for comparison. It converts the value to display units and
        /// rounds it to Decimal places with Math.Round's default midpoint rule, which rounds to
        /// even; null passes through. Example: with Decimal 1, 2.25 rounds to 2.2 and 2.75 to 2.8.
        /// </summary>
        private double? pg(double? v)
        {
            if (v.HasValue)
            {
                return Math.Round(UnitManager.Instance.ConvertUnitFromSC(v).Value, (int)this.Decimal);
            }

            return v;
        }

        #region TextObjectFunction

        /// <summary>
        /// Function class for text object property.
        /// </summary>
        public class TextObjectFunction : MvxNotifyPropertyChanged
        {
            /// <summary>
            /// The canvas view model.
            /// </summary>
            private CanvasViewModel canvasViewModel;

            /// <summary>
            /// Font lookups, conversions and defaults come from the font service. Both services are
            /// resolved through CDI in the constructor.
            /// </summary>
            private IFontService fontService;
            private IGoogleAnalyticsService gaService;

            /// <summary>
            /// The font information collection.
            /// </summary>
            private List<FontDisplayInfo> fontCollection;

            /// <summary>
            /// The selected font.
            /// </summary>
            private FontDisplayInfo selectedFont;

            /// <summary>
            /// The selected typeface.
            /// </summary>
            private FontTypefaceInfo selectedTypeface;

            /// <summary>
            /// The selected letter spacing.
            /// </summary>
            private double? letterSpacing;

            /// <summary>
            /// The selected default size.
            /// </summary>
            private const double DefaultTextSize = 25.4;

            /// <summary>
            /// The three fitting option collections are built once per instance. The Selected*
            /// getters map selection values onto their entries.
            /// </summary>
            public ObservableCollection<PropertyDisplayObject<GeometryPosition>> VerticalAlignDisplayInfoCollection { get; } = new PathFittingVerticalAlignDisplayObjectCreator().CreatePropertyObservableCollection();

            public ObservableCollection<PropertyDisplayObject<AlignPosition>> HorizontalAlignDisplayInfoCollection { get; } = new PathFittingHorizontalAlignDisplayObjectCreator().CreatePropertyObservableCollection();

            public ObservableCollection<PropertyDisplayObject<FittingDirection>> FittingDirectionDisplayInfoCollection { get; } = new PathFittingDirectionDisplayObjectCreator().CreatePropertyObservableCollection();

            /// <summary>
            /// The setFontCommand
            /// </summary>
            private PropertyBindableCommand setFontCommand;

            /// <summary>
            /// Gets the manager instance.
            /// </summary>
            private Manager Manager
            {
                get { return this.canvasViewModel.CanvasManager; }
            }

            /// <summary>
            /// Initializes a new instance of the TextObjectFunction class.
            /// </summary>
            /// <param name="canvasViewModel">The CanvasViewModel instance.</param>
            public TextObjectFunction(CanvasViewModel canvasViewModel)
            {
                // The system font list is loaded once here and reused by FontCollection and by the
                // lookup of the selection's font name. Recent fonts are read live from
                // FontManager.
                this.canvasViewModel = canvasViewModel;

                this.fontService = CDI.Resolve<IFontService>();
                this.gaService = CDI.Resolve<IGoogleAnalyticsService>();

                // Get the all font display information collection.
                this.fontCollection = FontManager.GetSystemFontCollection();
            }

            public void InitFontSetting()
            {
                // Resets the new-object text defaults: size DefaultTextSize converted from mm to
                // SC, the default font, that font's default typeface, and zero spacing. The font
                // must be set before the style because the default typeface is taken from
                // SelectedTextFont. Each value goes through its setter, so analytics and canvas
                // updates run too, and LetterSpacing 0 is skipped if the field is already 0.
                this.Manager.TextObjectImpl.SetNewObjectFontSize(DefaultTextSize.MMToSC());
                this.SelectedTextFont = this.getDefaultFont();
                this.SelectedTextFontStyle = this.getDefaultTypeface(this.SelectedTextFont);
                this.LetterSpacing = 0;
            }

            private bool ShouldAddHistory()
            {
                // History scopes wrap the text setters' updates only when this reports that
                // something is selected.
                return !this.canvasViewModel.LayerTreeCollection.IsSelectionEmpty(false);
            }

            /// <summary>
            /// Three outcomes: with no selection in text edit mode, the defaults are reinitialised;
            /// with a text-only selection, font, typeface and spacing are read back; in every other
            /// case the three fields are cleared to null.
            /// </summary>
            public void SelectedObjectChanged(bool isNoSelect, bool isTextEditMode, bool isIncludeNontext)
            {
                // Reset properties if no select.
                if (isNoSelect && isTextEditMode)
                {
                    // No selection outside text edit mode does not take this path; it falls
                    // through to the null reset at the end.
                    this.InitFontSetting();
                    return;
                }

                // Force update all text properties.
                if (!isNoSelect && !isIncludeNontext)
                {
                    // Fields are written directly rather than through setters, so reading the
                    // selection triggers no analytics events and no canvas writes.
                    this.selectedFont = this.getSelectedFontFromTextObject();
                    if (this.selectedFont == null)
                    {
                        // No system font matches the selection's font name, so all three fields
                        // are cleared. letterSpacing is still read again just below.
                        this.resetTextInfo();
                    }
                    else
                    {
                        this.selectedTypeface = this.getSelectedTypefaceFromTextObject(this.selectedFont);
                        this.RaisePropertyChanged(() => this.SelectedTextFontStyle);
                    }

                    // Letter spacing is read even when the font was not found. A non-null value
                    // keeps the fitting align getters active, since they return null only while
                    // letterSpacing is null.
                    this.letterSpacing = this.getSelectedTextLetterSpacing();
                    return;
                }

                // Reset values because there is no selection.
                this.resetTextInfo();
            }

            /// <summary>
            /// Gets all text font collection.
            /// </summary>
            public List<FontDisplayInfo> FontCollection
            {
                get
                {
                    // Built anew on every read. It holds a separator entry labelled from resources
                    // when recent fonts exist, then the recent fonts in reversed order, then every
                    // system font, so a recent font appears twice.
                    List<FontDisplayInfo> result = new List<FontDisplayInfo>();

                    if (FontManager.Instance.RecentFonts.Count != 0)
                    {
                        result.Add(this.fontService.GetSeparatorFontDisplayInfo(Resources.LABEL_FONT_RECENT));
                    }

                    result.AddRange(FontManager.Instance.RecentFonts.AsEnumerable().Reverse());
                    result.AddRange(this.fontCollection);

                    return result;
                }
            }

            public int SelectedTextFontIndex
            {
                get
                {
                    // IndexOf returns the first equal entry, so a recent font resolves to its
                    // position in the recent section. Example: recent fonts A then B give
                    // [separator, B, A, system fonts...], and selecting A yields 2. A font missing
                    // from the list yields -1.
                    return this.FontCollection.IndexOf(this.SelectedTextFont);
                }
            }

            /// <summary>
            /// Gets or sets the selected text font.
            /// </summary>
            public FontDisplayInfo SelectedTextFont
            {
                get
                {
                    return this.selectedFont;
                }

                set
                {
                    // Null and unchanged fonts are ignored, so a binding cannot clear the font
                    // through this setter. Clearing happens only through resetTextInfo.
                    if (value != null)
                    {
                        if (this.selectedFont != value)
                        {
                            this.selectedFont = value;
                            // The style list depends on the font, so it is raised as soon as the
                            // field changes.
                            this.RaisePropertyChanged(() => this.TextFontStyleCollection);

                            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_TextFont, selectedFont.FontFamilySourceName, 1);

                            // Selected typeface is not match the style, find match style or default.
                            FontTypefaceInfo matchTypeface = this.getMatchTypeface(this.selectedFont.FontTypefaceInfoList, this.selectedTypeface);
                            // The previous typeface carries over when the new font has a match.
                            // Otherwise it is replaced by the fallback chosen by getMatchTypeface.
                            this.selectedTypeface = matchTypeface;
                            this.RaisePropertyChanged(() => this.SelectedTextFontStyle);

                            // With a selection, the font change is applied inside a
                            // HistoryProhibitManager scope. With none, updateTextFont runs without
                            // the scope.
                            if (this.ShouldAddHistory())
                            {
                                // Selection is not empty, Update history.
                                using (new HistoryProhibitManager(this.Manager.HistoryManager))
                                {
                                    this.updateTextFont();
                                }
                            }
                            else
                            {
                                // Selection is empty.
                                this.updateTextFont();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the SetFontCommand with parameter.
            /// </summary>
            public PropertyBindableCommand SetFontCommand
            {
                get
                {
                    if (this.setFontCommand == null)
                    {
                        this.setFontCommand = new PropertyBindableCommand(
                            () =>
                            {
                                // Text font parameter check
                                if (this.selectedFont != null)
                                {
                                    // Adds the current font to FontManager's recent list only when
                                    // one is selected. It then raises the rebuilt collection and
                                    // the index so the list and its selected row are re-read.
                                    FontManager.Instance.RecentFonts.Add(this.SelectedTextFont);
                                    this.RaisePropertyChanged(() => this.FontCollection);
                                    this.RaisePropertyChanged(() => this.SelectedTextFontIndex);
                                }
                            });
                    }

                    return this.setFontCommand;
                }
            }

            /// <summary>
            /// Gets a collection of font style.
            /// The collection depends on selected font.
            /// </summary>
            public List<FontTypefaceInfo> TextFontStyleCollection
            {
                get
                {
                    // Null when no font is selected, for example after resetTextInfo.
                    return this.selectedFont?.FontTypefaceInfoList;
                }
            }

            /// <summary>
            /// Gets or sets the selected font style.
            /// </summary>
            public FontTypefaceInfo SelectedTextFontStyle
            {
                get
                {
                    return this.selectedTypeface;
                }

                set
                {
                    // Same guards and history handling as SelectedTextFont. The font stays
                    // unchanged, and only the typeface sent to the canvas differs.
                    if (value != null)
                    {
                        if (this.selectedTypeface != value)
                        {
                            this.selectedTypeface = value;

                            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_TextStyle, selectedTypeface.DisplayName, 1);

                            if (this.ShouldAddHistory())
                            {
                                // Selection is not empty, Update history.
                                using (new HistoryProhibitManager(this.Manager.HistoryManager))
                                {
                                    this.updateTextFont();
                                }
                            }
                            else
                            {
                                // Selection is empty.
                                this.updateTextFont();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Gets or sets the text letter spacing.
            /// </summary>
            public double? LetterSpacing
            {
                get
                {
                    return this.letterSpacing;
                }

                set
                {
                    if (value.HasValue)
                    {
                        if (this.letterSpacing != value)
                        {
                            // Rounded to a whole number with halves going away from zero, so 1.5
                            // becomes 2 and -1.5 becomes -2. The unchanged check runs on the
                            // unrounded value, so entering 0.4 while 0 is stored still stores 0
                            // and applies it again.
                            var roundedValue = Math.Round((double)value.Value, MidpointRounding.AwayFromZero);
                            this.letterSpacing = roundedValue;

                            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_CharactorSpacing, letterSpacing.ToString(), 1);

                            if (this.ShouldAddHistory())
                            {
                                // Selection is not empty.
                                using (new HistoryProhibitManager(this.Manager.HistoryManager))
                                {
                                    this.updateLetterSpacing();
                                }
                            }
                            else
                            {
                                // Selection is empty.
                                this.updateLetterSpacing();
                            }
                        }
                    }
                }
            }

            public PropertyDisplayObject<GeometryPosition> SelectedVerticalAlign
            {
                get
                {
                    // A null letterSpacing marks the cleared text state set by resetTextInfo, and
                    // the three fitting getters show nothing while it lasts.
                    if (this.letterSpacing == null)
                    {
                        return null;
                    }

                    // Reads the Y fitting position of path-fitted text. Objects without a
                    // free-form view or fitting info contribute null through the null-conditional
                    // chain.
                    var currentAlignState = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable<GeometryPosition?>(SCObject => SCObject.AsFreeForm()?.TextPath?.FittingInfo?.YPosition));

                    return VerticalAlignDisplayInfoCollection.GetDisplayObject(currentAlignState);
                }

                set
                {
                    // The comparison goes through the getter. The change goes to the selection
                    // inside a HistoryProhibitManager scope and is then raised, since no field of
                    // this class holds it.
                    if (this.SelectedVerticalAlign != value)
                    {
                        this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_FitText_HAlign, value.ModelValue.GetGeometryPositionKind(), 1);

                        using (new HistoryProhibitManager(this.Manager.HistoryManager))
                        {
                            this.Manager.TextObjectImpl.SetSelectObjectVerticalAlign(value.ModelValue);
                        }

                        this.RaisePropertyChanged(() => this.SelectedVerticalAlign);
                    }
                }
            }

            public PropertyDisplayObject<AlignPosition> SelectedHorizontalAlign
            {
                get
                {
                    if (this.letterSpacing == null)
                    {
                        return null;
                    }

                    var currentAlignState = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable<AlignPosition?>(SCObject => SCObject.AsFreeForm()?.TextPath?.FittingInfo?.XPosition));

                    return HorizontalAlignDisplayInfoCollection.GetDisplayObject(currentAlignState);
                }

                set
                {
                    // Same pattern as SelectedVerticalAlign, using the X fitting position and
                    // SetSelectObjectHorizontalAlign.
                    if (this.SelectedHorizontalAlign != value)
                    {
                        this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_FitText_VAlign, value.ModelValue.GetAlignPositionKind(), 1);

                        using (new HistoryProhibitManager(this.Manager.HistoryManager))
                        {
                            this.Manager.TextObjectImpl.SetSelectObjectHorizontalAlign(value.ModelValue);
                        }

                        this.RaisePropertyChanged(() => this.SelectedHorizontalAlign);
                    }
                }
            }

            public PropertyDisplayObject<FittingDirection> SelectedFittingDirection
            {
                get
                {
                    if (this.letterSpacing == null)
                    {
                        return null;
                    }

                    var currentAlignState = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable<FittingDirection?>(SCObject => SCObject.AsFreeForm()?.TextPath?.FittingInfo?.Direction));

                    return FittingDirectionDisplayInfoCollection.GetDisplayObject(currentAlignState);
                }

                set
                {
                    // Same pattern again, using the fitting direction and
                    // SetSelectObjectFittingDirection.
                    if (this.SelectedFittingDirection != value)
                    {
                        this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_FitText_PathDirection, value.ModelValue.GetPathDirectionKind(), 1);

                        using (new HistoryProhibitManager(this.Manager.HistoryManager))
                        {
                            this.Manager.TextObjectImpl.SetSelectObjectFittingDirection(value.ModelValue);
                        }

                        this.RaisePropertyChanged(() => this.SelectedFittingDirection);
                    }
                }
            }

            /// <summary>
            /// Updates text font information.
            /// </summary>
            private void updateTextFont()
            {
                // Falls back to the default typeface of the selected font when no typeface is
                // held. The family name passed to the conversion comes from selectedFont.
                var selectedTypeface = this.selectedTypeface ?? this.getDefaultTypeface(this.SelectedTextFont);

                var fontInfo = this.fontService.CovertTypefaceToLibraryValue(selectedTypeface, this.selectedFont.FontFamilySourceName);

                // Update default font and font for selection.
                this.Manager.TextObjectImpl.SetSelectObjectFontInfo(fontInfo);
                // Raising all properties afterwards refreshes every binding of this object,
                // including the style list and the font index.
                this.Manager.TextObjectImpl.SetNewObjectFontInfo(fontInfo);
                this.RaiseAllPropertiesChanged();

                // TextSizeの表示をDecimal値に基づいてフォーマットする必要があるため、TextSize値に変化があった旨を通知する。
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(
                    new TextPropertyChangedMessage(this));
            }

            /// <summary>
            /// Updates letter spacing.
            /// </summary>
            private void updateLetterSpacing()
            {
                // Convert from display unit to sc unit.
                var convertedValue = UnitManager.Instance.ConvertPointToSC(this.letterSpacing);

                // Update default letter spacing and letter spacing for selected objects.
                this.Manager.TextObjectImpl.SetSelectObjectLetterSpacing((double)convertedValue);
                // The selection and the new-object default receive the same SC value. All bindings
                // and TextPropertyChangedMessage subscribers are then notified, as in
                // updateTextFont.
                this.Manager.TextObjectImpl.SetNewObjectLetterSpacing((double)convertedValue);
                this.RaiseAllPropertiesChanged();

                // TextSizeの表示をDecimal値に基づいてフォーマットする必要があるため、TextSize値に変化があった旨を通知する。
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(
                    new TextPropertyChangedMessage(this));
            }

            /// <summary>
            /// Resets the selected font, typeface and letter spacing to null.
            /// </summary>
            private void resetTextInfo()
            {
                // Raises no notification itself. Clearing letterSpacing also switches the three
                // fitting getters to null.
                this.selectedFont = null;
                this.selectedTypeface = null;
                this.letterSpacing = null;
            }

            /// <summary>
            /// Gets the selected font from the text object.
            /// </summary>
            /// <returns>Returns the FontDisplayInfo.</returns>
            private FontDisplayInfo getSelectedFontFromTextObject()
            {
                // Get the font name from selection.
                var selectedFontName = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.TextPath.FontName));

                // Find target font by the selectedFontName.
                return this.fontCollection.FirstOrDefault(p => p.FontFamilySourceName == selectedFontName);
            }

            /// <summary>
            /// Gets the selected typeface from the text object.
            /// </summary>
            /// <returns>Returns the FontTypefaceInfo.</returns>
            private FontTypefaceInfo getSelectedTypefaceFromTextObject(FontDisplayInfo targetFont)
            {
                // Null check.
                if (targetFont == null)
                {
                    // With no font there is no typeface list to match against, so the typeface is
                    // left unset.
                    return null;
                }

                // Get the font information from selection.
                var selectedWeight = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.TextPath.FontWeight));
                var selectedStyle = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.TextPath.FontStyle));
                var selectedFontFace = this.canvasViewModel.LayerTreeCollection?.GetProperty(PropertyViewModelBase.GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.TextPath.FontFaceName));

                // If FontWeight or FontStyle is null, no text object is selected.
                if (selectedWeight == null || selectedStyle == null || selectedFontFace == null)
                {
                    // The face name is required as well, and all three values are passed to the
                    // font service together with the font's typeface list.
                    return null;
                }

                // Get the typeface information which includes matched font information.
                return this.fontService.ConvertTypefaceFromLibraryValue(targetFont.FontTypefaceInfoList, selectedWeight, selectedStyle, selectedFontFace);
            }

            /// <summary>
            /// Gets the text letter spacing from the selected text properties.
            /// </summary>
            /// <returns>Returns null if no value is set or case is different.</returns>
            private double? getSelectedTextLetterSpacing()
            {
                // Get letter spacing from selection.
                var currentValue = this.canvasViewModel.LayerTreeCollection?.GetMinimumDisplayProperty(PropertyViewModelBase.GetValueIfAvailiable(SCObject => SCObject.AsFreeForm()?.TextPath.LetterSpacing));

                // Convert to display unit.
                return UnitManager.Instance.ConvertPointFromSC(currentValue);
            }

            /// <summary>
            /// Gets the match typeface.
            /// If there is no match found, the typeface, the weight, and the style are the most matched.
            /// If there is no match found even in such situation, the typeface is the most matched.
            /// </summary>
            /// <param name="currentTypefaceCollection">The current typeface information collection.</param>
            /// <param name="prevTypeface">The previous typeface information.</param>
            /// <returns>Returns the most match typeface information.</returns>
            private FontTypefaceInfo getMatchTypeface(List<FontTypefaceInfo> currentTypefaceCollection, FontTypefaceInfo prevTypeface)
            {
                // Check null.
                if (prevTypeface == null)
                {
                    // With no previous typeface, the service picks the default for the new font's
                    // list.
                    return this.fontService.GetDefaultFontTypeface(currentTypefaceCollection);
                }

                // Check name.
                if (!string.IsNullOrEmpty(prevTypeface.FaceName))
                {
                    // The first preference is an exact face-name match, tried only when the old
                    // face name is non-empty. Example: moving between two fonts that both list a
                    // face named Bold keeps Bold.
                    var nameMatch = currentTypefaceCollection.FirstOrDefault(p => p.FaceName == prevTypeface.FaceName);
                    if (nameMatch != null)
                    {
                        return nameMatch;
                    }
                }

                // Check weight and style.
                var wsMatch = currentTypefaceCollection.FirstOrDefault(p =>
                        p.FontWeight.Equals(prevTypeface.FontWeight) && p.FontStyle.Equals(prevTypeface.FontStyle));
                // The second preference is the first entry with equal FontWeight and FontStyle,
                // which covers fonts that name the same style differently.
                if (wsMatch != null)
                {
                    return wsMatch;
                }

                // Find the default typeface by target font.
                return this.fontService.GetDefaultFontTypeface(currentTypefaceCollection);
            }

            /// <summary>
            /// Get default font from font collection.
            /// </summary>
            /// <returns>Return default font.</returns>
            private FontDisplayInfo getDefaultFont()
            {
                // Uses the combined list, so recent fonts and the separator entry are among the
                // candidates handed to the service.
                return this.fontService.GetDefaultFont(this.FontCollection);
            }

            /// <summary>
            /// Finds the default fonttypeface by the target font.
            /// </summary>
            /// <param name="targetFont">The targetFont.</param>
            /// <returns>Returns the default typeface.</returns>
            private FontTypefaceInfo getDefaultTypeface(FontDisplayInfo targetFont)
            {
                // targetFont is dereferenced to read its typeface list.
                return this.fontService.GetDefaultFontTypeface(targetFont.FontTypefaceInfoList);
            }
        }
        #endregion TextObjectFunction
    }
}
