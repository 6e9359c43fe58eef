/*
 * Main-window view model that builds the canvas view model and the property, object, control and
 * toolbar view models that share it, and tracks how their docked panels float and dock. Once the
 * canvas manager reports it is initialized, it builds the keyboard shortcut map, starts listening
 * for the draw messages that mark path, free-hand and drag-zoom gestures, and loads a file named
 * on the command line. Key presses pass through ViewPreviewKeyDownHandler, which blocks them
 * during gestures or mouse presses and handles Space as a temporary hand tool before dispatching
 * to the key map. File, export, account, update and help commands are created on first use, log an
 * analytics event, and hand their work to singleton managers and resolved dialog services. The
 * selected drawing mode and the shape-tab flag drive each other: choosing a mode switches the
 * canvas tool, and selecting the shape tab clears the mode and returns to the select tool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using TORMENEX.Core.DisplayObject;
using TORMENEX.Core.Model;
using TORMENEX.Core.Utils;
using TORMENEX.Core.Utils.DebugManager;
using TORMENEX.Core.Services;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Models.Canvas.Tool;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;
using RenveLor.Core.CanvasDrawMessages;

using ScanCanvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using ScanCanvas.Tool;

using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross;
using ScanCanvas.Geometry;
using ScanCanvas.Tiling;
using static TORMENEX.Core.Model.ApplicationManager;
using RenveLor.Core.ViewModels;
using CDI = RenveLor.Core.Models.CDI;

namespace RenveLor.Core.ViewModels
{
    using Strings = RenveLor.Resources.Strings;
    /// <summary>
    /// Holds the shared child view models and the state that links keys, tools and the object-mode
    /// panel. Most commands reach the document through Manager, which can be null before the canvas
    /// manager is initialized, so members that run from the constructor have to tolerate that.
    /// </summary>
    public class MainViewModel : MvxViewModel, IKeyCapturableViewModel
    {
        #region Constructor

        /// <summary>
        /// The order of the steps matters. The file-state subscription comes first, so the initial
        /// SetFileState already updates the title. The object view model must exist before
        /// createObjectList runs, because setting ObjectShapeSelected calls showObjectView, which
        /// writes ObjectViewModelInstance.IsVisible.
        /// </summary>
        public MainViewModel()
        {
            // While history recording is suspended, view updates are held back and then released
            // when it ends. The two handlers must stay paired.
            HistoryProhibitManager.ProhibitionStarted += HistoryProhibitManager_ProhibitionStarted;
            HistoryProhibitManager.ProhibitionEnded += HistoryProhibitManager_ProhibitionEnded;

            // Project files load synchronously, so code after a LoadFile call sees the loaded
            // document.
            FcmxFile.IsLoadAsync = false;
            // Runs before any child view model exists. The FileStateUpdated handler it triggers
            // only updates the window title, raises the recent-files binding and publishes a
            // messenger message, so it does not need the children.
            InitFileState();
            FontManager.Initialize();

            // The object splitter is set through its setter and raises a change. The control
            // splitter flag below is written straight to the field, so no notification is raised
            // for it at this point.
            ObjectSplitterIsVisible = false;
            controlSplitterIsVisible = true;

            // Both services are resolved once and kept in fields. Most commands below use these
            // fields instead of resolving the services again on each call.
            messageDialogService = CDI.Resolve<IMessageDialogService>();
            gaService = CDI.Resolve<IGoogleAnalyticsService>();

            // Passed to both the object and the control view models, which use it for their own
            // float and dock handling.
            var dockFloatWindowService = Mvx.IoCProvider.Resolve<IDockFloatWindowService>();

            // The child view models share this CanvasViewModel and each other. They are created in
            // dependency order: property, then object and control, then toolbar.
            this.CanvasViewModelInstance = new CanvasViewModel();
            // The rest of the setup waits for this event: the tool-change handler, the key map,
            // the draw-message receiver and the initial file load all need a live canvas manager.
            CanvasViewModelInstance.OnManagerInitialized += CanvasViewModel_OnManagerInitialized;
            
            this.PropertyViewModelInstance = new PropertyViewModelBase(this.CanvasViewModelInstance);

            this.ObjectViewModelInstance = new ObjectViewModel(dockFloatWindowService, this.CanvasViewModelInstance);
            // Floating or docking the object view hides or shows the docked panel, changes the
            // shape tab and logs an analytics event with the selected category.
            this.ObjectViewModelInstance.OnFloat += this.OnFloatObjectView;
            this.ObjectViewModelInstance.OnDock += this.OnDockObjectView;

            this.ControlViewModelInstance = new ControlViewModel(dockFloatWindowService, this.CanvasViewModelInstance, this.PropertyViewModelInstance);
            // The control view handlers only toggle the docked panel and its splitter. They log
            // nothing and do not touch the drawing mode.
            this.ControlViewModelInstance.OnFloat += this.OnFloatControlView;
            this.ControlViewModelInstance.OnDock += this.OnDockControlView;

            // The toolbar gets the canvas, property and control view models, so it is created
            // last, after all three exist.
            this.ToolBarViewModelInstance = new ToolBarViewModel(this.CanvasViewModelInstance, this.PropertyViewModelInstance, this.ControlViewModelInstance);

            // Starting widths of the two docked panels. They are set through the setters, so a
            // change notification goes out for each.
            this.ObjectViewWidth = 240;
            this.ControlViewWidth = 250;

            // Runs from the constructor, before the canvas manager exists. Its property setters
            // therefore have to allow a null Manager.
            this.createObjectList();
        }

        /// <summary>
        /// Each start of a history-prohibition scope holds back view updates on the shared
        /// ViewUpdateTimingManager singleton until the matching end event arrives.
        /// </summary>
        private void HistoryProhibitManager_ProhibitionStarted()
        {
            ViewUpdateTimingManager.Instance.ForbidUpdate();
        }

        /// <summary>
        /// Releases the hold placed by ProhibitionStarted. An unmatched start leaves view updates
        /// held back.
        /// </summary>
        private void HistoryProhibitManager_ProhibitionEnded()
        {
            ViewUpdateTimingManager.Instance.AllowUpdate();
        }

        /// <summary>
        /// The finalizer unsubscribes from the events and disposes the draw-message receiver.
        /// HistoryProhibitManager and FileStateManager's events are static or singleton, so their
        /// subscriptions keep this instance reachable until they are removed.
        /// </summary>
        ~MainViewModel()
        {
            FileStateManager.Instance.FileStateUpdated -= this.Instance_FileStateUpdated;
            // ToolModeChanged is only subscribed in CanvasViewModel_OnManagerInitialized. Removing
            // a C# event handler that was never added has no effect.
            CanvasViewModelInstance.ToolModeChanged -= this.CanvasViewModelInstance_ToolModeChanged;
            HistoryProhibitManager.ProhibitionStarted -= HistoryProhibitManager_ProhibitionStarted;
            HistoryProhibitManager.ProhibitionEnded -= HistoryProhibitManager_ProhibitionEnded;
            canvasDrawMessageReceiver.Dispose();
        }
        #endregion Contructor

        #region Fields
        private IMessageDialogService messageDialogService;
        private IGoogleAnalyticsService gaService;
        private bool objectSplitterIsVisible;

        private int controlViewWidth;
        private int objectViewWidth;
        private bool controlSplitterIsVisible;
        /// <summary>
        /// Created in InitKeyDownBehavior and null until the canvas manager has been initialized.
        /// ViewPreviewKeyDownHandler dispatches every allowed key press to it.
        /// </summary>
        private KeyBehaviorManager keyBehaviorManager;
        /// <summary>
        /// Routes canvas draw messages to the gesture receivers below. It is created together with
        /// the key map and disposed in the finalizer.
        /// </summary>
        private CanvasDrawMessageReceiver canvasDrawMessageReceiver;

        /// <summary>
        /// Set by the path-input begin message and cleared by the end message. While it is true,
        /// CanKeyBehaviorAction refuses every shortcut.
        /// </summary>
        private bool isRunningPathInput = false;

        /// <summary>
        /// Same begin and end pattern as the path flag, driven by the free-hand input messages.
        /// </summary>
        private bool isRunningFreeHandInput = false;

        /// <summary>
        /// Set by the zoom-start message and cleared by the zoom-end message, which also logs the
        /// drag-zoom analytics event.
        /// </summary>
        private bool isRunningDragZoom = false;

        /// <summary>
        /// The tool to restore when Space is released. It is saved on the first Space press and
        /// defaults to the select tool once the manager is initialized.
        /// </summary>
        private IToolBase PreviousTool;

        #endregion Fields

        #region Properties
        public ObjectViewModel ObjectViewModelInstance { get; set; }
        public ControlViewModel ControlViewModelInstance { get; set; }
        public CanvasViewModel CanvasViewModelInstance { get; set; }
        public ToolBarViewModel ToolBarViewModelInstance { get; set; }
        public PropertyViewModelBase PropertyViewModelInstance { get; set; }
        public ObservableCollection<ObjectModeDisplayObject> ObjectModeCollection { get; set; }
        /// <summary>
        /// Shorthand for the canvas view model's manager, through which most commands here reach
        /// the document, selection, tools and history.
        /// </summary>
        public Manager Manager
        {
            get
            {
                return CanvasViewModelInstance.CanvasManager;
            }
        }
        public int ControlViewWidth
        {
            get { return controlViewWidth; }
            set
            {
                controlViewWidth = value;
                RaisePropertyChanged(() => ControlViewWidth);
            }
        }
        public int ObjectViewWidth
        {
            get { return objectViewWidth; }
            set
            {
                objectViewWidth = value;
                RaisePropertyChanged(() => ObjectViewWidth);
            }
        }
        public bool ObjectSplitterIsVisible
        {
            get { return objectSplitterIsVisible; }
            set { objectSplitterIsVisible = value; RaisePropertyChanged(() => ObjectSplitterIsVisible); }
        }
        public bool ControlSplitterIsVisible
        {
            get { return controlSplitterIsVisible; }
            set { controlSplitterIsVisible = value; RaisePropertyChanged(() => ControlSplitterIsVisible); }
        }
        #endregion Properties

        #region KeyBehavior

        /// <summary>
        /// Starts as true, is cleared by every KeyDown and is set back to true by every KeyUp. This
        /// lets ViewPreviewKeyDownHandler tell the first press of a key apart from its
        /// auto-repeats.
        /// </summary>
        private bool isFirstKeyDownEvent = true;

        /// <summary>
        /// Registers each shortcut with a new keyBehaviorManager and hooks the gesture messages.
        /// AddBehavior is used in three forms: a command with two flags, an action with three
        /// flags, and a handler that gets the key event itself. The arrow keys use the last form so
        /// moveByDirection can read the modifiers and the repeat flag. Command bindings capture the
        /// command object at registration, while the lambda bindings look their target up when the
        /// key is pressed.
        /// </summary>
        private void InitKeyDownBehavior()
        {
            keyBehaviorManager = new KeyBehaviorManager();

            // File
            keyBehaviorManager.AddBehavior(SCKey.N, true, false, this.NewCommand);

            keyBehaviorManager.AddBehavior(SCKey.O, true, false, this.OpenFileCommand);

            // The same letter is registered twice with different modifier flags. Ctrl+Shift+S is
            // save-as and Ctrl+S is save. Changing either flag makes the two bindings overlap.
            keyBehaviorManager.AddBehavior(SCKey.S, true, true, this.SaveAsCommand);
            keyBehaviorManager.AddBehavior(SCKey.S, true, false, this.SaveCommand);

            // Runs the same ExportCommand as the menu, including the tiling-size refusal.
            keyBehaviorManager.AddBehavior(SCKey.E, true, false, this.ExportCommand);

            // Quitting goes through the main-window service's Close, the same call used after
            // launching an installer.
            keyBehaviorManager.AddBehavior(SCKey.Q, true, false, this.QuitCommand);

            // Move object
            keyBehaviorManager.AddBehavior(SCKey.Right, e =>
            {
                // Each arrow key passes the whole event, so moveByDirection sees Shift for the
                // larger step, Alt for duplication and IsRepeat for history handling.
                this.moveByDirection(MovingDir.right, e);
            });
            keyBehaviorManager.AddBehavior(SCKey.Down, e =>
            {
                this.moveByDirection(MovingDir.down, e);
            });
            keyBehaviorManager.AddBehavior(SCKey.Left, e =>
            {
                this.moveByDirection(MovingDir.left, e);
            });
            keyBehaviorManager.AddBehavior(SCKey.Up, e =>
            {
                this.moveByDirection(MovingDir.up, e);
            });

            // Undo, Redo, Copy, Cut, Paste, SelectAll
            keyBehaviorManager.AddBehavior(SCKey.Z, true, false, this.CanvasViewModelInstance.UndoCommand);
            // Z and Y need the Ctrl flag here. Plain Z is registered again further down for the
            // zoom tool, and the flag keeps the two bindings apart.
            keyBehaviorManager.AddBehavior(SCKey.Y, true, false, this.CanvasViewModelInstance.RedoCommand);

            // Copy, cut, paste and select all are the layer tree view model's commands, captured
            // once when this map is built.
            keyBehaviorManager.AddBehavior(SCKey.C, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.CopyCommand);
            keyBehaviorManager.AddBehavior(SCKey.X, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.CutCommand);
            keyBehaviorManager.AddBehavior(SCKey.V, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.PasteCommand);
            keyBehaviorManager.AddBehavior(SCKey.A, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.SelectAllCommand);
            // Ctrl+A selects all and Ctrl+Shift+A clears the selection. Both use the same key with
            // only the Shift flag differing. The same pattern is used for the layer, group,
            // arrange and grid bindings below.
            keyBehaviorManager.AddBehavior(SCKey.A, true, true, this.CanvasViewModelInstance.LayerTreeViewModel.SelectionClearCommand);

            // Pathfinder
            keyBehaviorManager.AddBehavior(SCKey._1, () =>
            {
                // Keys 1 to 4 all run the same pathfinder command, each with a different
                // PathfinderKind argument; 5 is bound to the crop command instead.
                this.ControlViewModelInstance.EditViewModelInstance.PathfinderCommand.Execute(PathfinderKind.Weld);
            }, true, false, false);
            keyBehaviorManager.AddBehavior(SCKey._2, () =>
            {
                this.ControlViewModelInstance.EditViewModelInstance.PathfinderCommand.Execute(PathfinderKind.Divide);
            }, true, false, false);
            keyBehaviorManager.AddBehavior(SCKey._3, () =>
            {
                this.ControlViewModelInstance.EditViewModelInstance.PathfinderCommand.Execute(PathfinderKind.OverlapRemove);
            }, true, false, false);
            keyBehaviorManager.AddBehavior(SCKey._4, () =>
            {
                this.ControlViewModelInstance.EditViewModelInstance.PathfinderCommand.Execute(PathfinderKind.Subtract);
            }, true, false, false);
            // Crop is registered with the two-flag command form, unlike the four pathfinder keys
            // above, which use the three-flag action form.
            keyBehaviorManager.AddBehavior(SCKey._5, true, false, this.ControlViewModelInstance.EditViewModelInstance.CropCommand);

            // Delete Point, Object
            keyBehaviorManager.AddBehavior(SCKey.Delete, () => {
                // Delete and Backspace read DeleteCommand when the key is pressed, not when the
                // map is built. So removing points or deleting layers follows the edit state at
                // that moment.
                this.DeleteCommand.Execute();
            }, false, false, false);
            keyBehaviorManager.AddBehavior(SCKey.Backspace, () => {
                this.DeleteCommand.Execute();
            }, false, false, false);

            // Layer Change Visible
            keyBehaviorManager.AddBehavior(SCKey.OemComma, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.ShowSelectedLayerCommand);
            keyBehaviorManager.AddBehavior(SCKey.OemComma, true, true, this.CanvasViewModelInstance.LayerTreeViewModel.HideSelectedLayerCommand);

            // Layer Lock
            keyBehaviorManager.AddBehavior(SCKey.L, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.LockSelectedLayerCommand);
            keyBehaviorManager.AddBehavior(SCKey.L, true, true, this.CanvasViewModelInstance.LayerTreeViewModel.UnlockAllLayerCommand);

            // Grouping Layer
            keyBehaviorManager.AddBehavior(SCKey.G, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.GroupCommand);
            keyBehaviorManager.AddBehavior(SCKey.G, true, true, this.CanvasViewModelInstance.LayerTreeViewModel.UngroupCommand);

            // Layer Arrange
            keyBehaviorManager.AddBehavior(SCKey.OemCloseBrackets, true, true, this.CanvasViewModelInstance.LayerTreeViewModel.ArrangeBringToFrontCommand);
            // The bracket keys follow the same Shift pattern: with Shift the layer moves all the
            // way to the front or back, without it one step.
            keyBehaviorManager.AddBehavior(SCKey.OemCloseBrackets, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.ArrangeBringForwardCommand);
            keyBehaviorManager.AddBehavior(SCKey.OemOpenBrackets, true, false, this.CanvasViewModelInstance.LayerTreeViewModel.ArrangeSendBackwardCommand);
            keyBehaviorManager.AddBehavior(SCKey.OemOpenBrackets, true, true, this.CanvasViewModelInstance.LayerTreeViewModel.ArrangeSendToBackCommand);

            // Zoom in, Zoom out
            keyBehaviorManager.AddBehavior(SCKey.OemPlus, true, false, this.ToolBarViewModelInstance.ZoomInCommand);
            keyBehaviorManager.AddBehavior(SCKey.OemMinus, true, false, this.ToolBarViewModelInstance.ZoomOutCommand);

            // Setting Visible
            keyBehaviorManager.AddBehavior(SCKey.R, true, false, this.ControlViewModelInstance.EditAreaViewModelInstance.ChangeRulerVisibleCommand);
            keyBehaviorManager.AddBehavior(SCKey.M, true, false, this.ControlViewModelInstance.EditAreaViewModelInstance.ChangeMatImageVisibleCommand);
            keyBehaviorManager.AddBehavior(SCKey.OemSemicolon, true, false, this.ControlViewModelInstance.EditAreaViewModelInstance.ChangeGridVisibleCommand);
            keyBehaviorManager.AddBehavior(SCKey.OemSemicolon, true, true, this.ControlViewModelInstance.EditAreaViewModelInstance.ChangeGridSnapCommand);

            // Tool Mode
            keyBehaviorManager.AddBehavior(SCKey.V, false, false, this.ToolBarViewModelInstance.PointerCommand);
            keyBehaviorManager.AddBehavior(SCKey.H, false, false, this.ToolBarViewModelInstance.HandCommand);
            // Space is bound to the hand tool like H. ViewPreviewKeyDownHandler lets only its
            // first press through, and KeyUp restores the previous tool.
            keyBehaviorManager.AddBehavior(SCKey.Space, false, false, this.ToolBarViewModelInstance.HandCommand);
            keyBehaviorManager.AddBehavior(SCKey.Z, false, false, this.ToolBarViewModelInstance.ZoomCommand);

            // Draw
            keyBehaviorManager.AddBehavior(SCKey.T, () => {
                // Setting SelectedObjectMode runs doObjectAction, so T clears the selection,
                // switches to the text input tool and logs the Text event. Find picks the entry of
                // that type from ObjectModeCollection.
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Text);
            }, false, false, false);
            keyBehaviorManager.AddBehavior(SCKey.P, () => {
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Path);
            }, false, false, false);
            keyBehaviorManager.AddBehavior(SCKey.F, () => {
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Freehand);
            }, false, false, false);
            keyBehaviorManager.AddBehavior(SCKey.F2, () => {
                this.CanvasViewModelInstance.LayerTreeCollection.SetLayerTextEditMode();
            }, false, false, false);

            // Message Receiver
            canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(this.Manager, this);
            canvasDrawMessageReceiver.AddReceiverWithValidation((InputPathMessage_BeginInput msg) =>
            {
                // The gesture flags stay true from a begin message until the matching end message
                // arrives, and shortcuts are blocked for that whole time.
                BeginPathInputReceiver(msg);
            }, CanvasDrawMessageManager.MessageType.InputPathMessage_BeginInput);
            canvasDrawMessageReceiver.AddReceiverWithValidation((InputPathMessage_EndInput msg) =>
            {
                EndPathInputReceiver(msg);
            }, CanvasDrawMessageManager.MessageType.InputPathMessage_EndInput);
            
            // Free-hand strokes use their own begin and end pair, so a free-hand gesture blocks
            // keys independently of path input.
            canvasDrawMessageReceiver.AddReceiverWithValidation((InputFreeHandMessage_BeginInput msg) =>
            {
                BeginFreeHandInputReceiver(msg);
            }, CanvasDrawMessageManager.MessageType.InputFreeHandMessage_BeginInput);
            canvasDrawMessageReceiver.AddReceiverWithValidation((InputFreeHandMessage_EndInput msg) =>
            {
                EndFreeHandInputReceiver(msg);
            }, CanvasDrawMessageManager.MessageType.InputFreeHandMessage_EndInput);

            // Drag-zoom start and end bracket the zoom gesture. Only the end receiver logs an
            // analytics event.
            canvasDrawMessageReceiver.AddReceiverWithValidation((CanvasMessage_ZoomStart msg) =>
            {
                BeginDragZoomReceiver(msg);
            }, CanvasDrawMessageManager.MessageType.CanvasMessage_ZoomStart);
            canvasDrawMessageReceiver.AddReceiverWithValidation((CanvasMessage_ZoomEnd msg) =>
            {
                EndDragZoomReceiver(msg);
            }, CanvasDrawMessageManager.MessageType.CanvasMessage_ZoomEnd);
        }

        /// <summary>
        /// Chosen on each read. When point editing is active, delete removes points; otherwise it
        /// deletes the selected layers.
        /// </summary>
        public PropertyBindableCommand DeleteCommand
        {
            get
            {
                if (Manager.ElementManager.IsActive())
                {
                    return ToolBarViewModelInstance.RemovePointCommand;
                }
                else
                {
                    return CanvasViewModelInstance.LayerTreeViewModel.DeleteCommand;
                }
            }
        }

        private void moveByDirection(MovingDir dir, SCKeyEventArgs e)
        {
            this.moveByDirection(dir, e.Ctrl, e.Shift, e.Alt, e.IsRepeat);
        }

        /// <summary>
        /// Moves the selection, or the edited path points, one step for an arrow key. Ctrl+arrow is
        /// ignored.
        /// </summary>
        private void moveByDirection(MovingDir dir, bool ctrl, bool shift, bool alt, bool repeat)
        {
            if (ctrl) return;

            // 矢印キー1回の移動量
            int move = shift ? 10 : 1;

            // 移動量をmm→SCに変換して、移動方向に応じてプラスマイナスを決定
            double x = 0;
            double y = 0;
            // Example: Shift+Left gives move 10, so x becomes -10 and y stays 0 before the unit
            // conversion. Up and Left give negative values, so y increases downward in this
            // coordinate system.
            switch (dir)
            {
                case MovingDir.left:
                    x = -move;
                    break;
                case MovingDir.up:
                    y = -move;
                    break;
                case MovingDir.right:
                    x = move;
                    break;
                case MovingDir.down:
                    y = move;
                    break;
            }

            // Converted from the base unit to SC. The non-snapping point-edit branch takes SC
            // values directly. The object branch passes these values with Unit.mm, as the code
            // stands.
            x = UnitConverter.ToSC(x, CanvasViewModel.BaseUnit);
            y = UnitConverter.ToSC(y, CanvasViewModel.BaseUnit);

            var isPathEditMode = this.CanvasViewModelInstance.IsPathEditMode();
            // When grid snap is on, both branches below ignore x and y and move by direction to
            // the nearest grid position instead.
            var isEnabledGridSnap = CanvasSettingManager.Instance.GetGridSnapEnable(this.Manager);

            // 複数オブジェクト移動履歴あり
            using (var histroyProhibitScope = new HistoryProhibitManager(this.Manager.HistoryManager))
            {
                if (isPathEditMode)
                {
                    // パス編集中の場合はパスオブジェクトの移動
                    if (isEnabledGridSnap)
                    {
                        // Only the direction is used here; the converted offset is ignored while
                        // snapping.
                        Manager.ElementManager.MovePointToNearestGrid(dir);
                    }
                    else
                    {
                        // 単位分移動
                        Manager.ElementManager.MoveElementPointBy(x, y);
                    }
                }
                else
                {
                    // alt+方向キーで複製する
                    if (alt)
                    {
                        // Duplication runs with zero offset, and the move below then runs on
                        // whatever is selected after duplication. Both calls happen inside the
                        // same history scope.
                        this.Manager.Clipboard.Duplicate(0, 0);
                    }
                    // 選択中オブジェクトを移動
                    if (isEnabledGridSnap)
                    {
                        // mm
                        this.Manager.SCObjectImpl.MoveToNearestGrid(dir);
                    }
                    else
                    {
                        // mm
                        this.Manager.SCObjectImpl.MoveBy(x, y, UnitConverter.Unit.mm);
                    }
                }

                // 矢印キー押しっぱなし（リピート）の場合は履歴部分の移動を無視する
                if (repeat)
                {
                    // Only calls with the repeat flag reach Cancel, so the first press of an arrow
                    // key never does. The flag comes from the key event, not from
                    // isFirstKeyDownEvent.
                    histroyProhibitScope.Cancel();
                }
            }
        }

        /// <summary>
        /// The begin and end receivers only flip their flags; the message contents are not read.
        /// </summary>
        private void BeginPathInputReceiver(InputPathMessage_BeginInput msg)
        {
            isRunningPathInput = true;
        }

        private void EndPathInputReceiver(InputPathMessage_EndInput msg)
        {
            isRunningPathInput = false;
        }

        private void BeginFreeHandInputReceiver(InputFreeHandMessage_BeginInput msg)
        {
            isRunningFreeHandInput = true;
        }

        private void EndFreeHandInputReceiver(InputFreeHandMessage_EndInput msg)
        {
            isRunningFreeHandInput = false;
        }

        private void BeginDragZoomReceiver(CanvasMessage_ZoomStart msg)
        {
            isRunningDragZoom = true;
        }

        private void EndDragZoomReceiver(CanvasMessage_ZoomEnd msg)
        {
            // Drag-zoom is logged once, when it ends.
            gaService.TrackEvent(
                GoogleAnalyticsConsts.GACategory_PC_Main,
                GoogleAnalyticsConsts.GAAction_ZoomDrag,
                string.Empty);

            isRunningDragZoom = false;
        }

        /// <summary>
        /// Entry point for key presses from the view. Example: holding Space sends KeyDowns A, B
        /// and C. A sees isPressRepeat as true, saves the current tool and runs the hand command,
        /// while B and C see false and return before the key map.
        /// </summary>
        public void ViewPreviewKeyDownHandler(object sender, SCKeyEventArgs e)
        {
            // True only for the first KeyDown since the last KeyUp. Later auto-repeat KeyDowns see
            // false, because this flag is cleared here and only reset in ViewPreviewKeyUpHandler.
            var isPressRepeat = isFirstKeyDownEvent;
            isFirstKeyDownEvent = false;

            // The key-repeat flag above is updated before this check. A key press that is ignored
            // while drawing or dragging still counts as the first press.
            if (!this.CanKeyBehaviorAction())
                return;

            // Space switches to the hand tool for as long as it is held. The tool in use is saved
            // only on the first press, so that auto-repeat does not overwrite it with ToolMove.
            // Repeat events are dropped before they reach the key actions.
            if (e.Key == SCKey.Space)
            {
                if (isPressRepeat)
                {
                    // Saved before the hand command replaces it, so the Space release can restore
                    // it through setToolMode.
                    this.PreviousTool = this.Manager.ToolManager.Current;
                }
                else
                {
                    return;
                }
            }

            // Hands the event to whichever binding InitKeyDownBehavior registered for this key.
            this.keyBehaviorManager.InvokeKeyAction(e);
        }

        /// <summary>
        /// Shortcuts are blocked while a path, free-hand stroke or drag-zoom is in progress, and
        /// while a mouse button is held. This keeps key actions from changing state in the middle
        /// of a gesture.
        /// </summary>
        public bool CanKeyBehaviorAction()
        {
            // パスやフリーハンドドローやドラッグズームの場合はキー操作の影響を受けないようにする。

            if (isRunningPathInput || isRunningFreeHandInput || isRunningDragZoom)
            {
                return false;
            }

            if (isPressingMouse)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the mouse-press bit from the current tool's input-device flags. Any other flags
        /// set at the same time do not affect the result.
        /// </summary>
        private bool isPressingMouse
        {
            get
            {
                // Masks both button bits at once. Example: with only LButton set, or only RButton,
                // the AND is non-zero and the mouse counts as pressed.
                return (Manager.ToolManager.Current.InputDeviceStatus & (ScanCanvas.InputDevices.InputDeviceState.LButton | ScanCanvas.InputDevices.InputDeviceState.RButton)) != 0;
            }
        }

        /// <summary>
        /// Releasing Space restores PreviousTool only while the hand tool is still current. If
        /// another tool was picked while Space was held, that choice stays.
        /// </summary>
        public void ViewPreviewKeyUpHandler(object sender, SCKeyEventArgs e)
        {
            // Resets the first-press flag, so the next KeyDown of any key counts as a new press.
            isFirstKeyDownEvent = true;

            // マウスボタンが押下されている状態で、スペースキーを離してもツールをもとに戻さない。
            // WPF版の挙動に合わせている。
            if (isPressingMouse)
            {
                // The tool stays as the hand tool after this release. Only a later Space release
                // with no button held restores PreviousTool.
                return;
            }

            // 空白キーを離したときに、前のツールに戻る
            if (e.Key == SCKey.Space && Manager.ToolManager.Current is ToolMove)
            {
                // Restores through the toolbar commands rather than ToolManager directly, so the
                // toolbar state changes together with the tool.
                this.setToolMode(PreviousTool);
            }
        }

        /// <summary>
        /// Maps a saved tool back to its toolbar command, so the toolbar state follows the change.
        /// Any tool that is not select, move or zoom falls back to the pointer.
        /// </summary>
        private void setToolMode(IToolBase tool)
        {
            DebugManager.Instance.WriteLine("setToolMode");
            if (tool is ToolSelect)
            {
                // Select maps back to the pointer command, the same command the else branch uses
                // for any unlisted tool.
                this.ToolBarViewModelInstance.PointerCommand.Execute();
            }
            else if (tool is ToolMove)
            {
                this.ToolBarViewModelInstance.HandCommand.Execute();
            }
            else if (tool is ToolZoomEx)
            {
                this.ToolBarViewModelInstance.ZoomCommand.Execute();
            }
            else
            {
                this.ToolBarViewModelInstance.PointerCommand.Execute();
            }
        }
        #endregion KeyBehavior

        #region FileCommand
        /// <summary>
        /// Created on first read and reused afterwards. Every command field in this class follows
        /// the same lazy pattern.
        /// </summary>
        private PropertyBindableCommand openFileCommand;
        public PropertyBindableCommand OpenFileCommand
        {
            get
            {
                if (this.openFileCommand == null)
                {
                    this.openFileCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // The open event is logged before the picker appears, so it is counted
                            // whatever the picker returns.
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_Open,
                                string.Empty);
                            SelectAndLoadFcmxFile();
                        });
                }
                return this.openFileCommand;
            }
        }

        /// <summary>
        /// Maps the load result to an error dialog. History is cleared and the view is fitted only
        /// after a load with no error. Any result value not listed here does nothing.
        /// </summary>
        private void AfterLoadFcmxFile(FcmxManager.FileLoadError result)
        {
            // Each failure kind shows its own error code, with the main analytics category. A
            // failed load skips InitApplicationState, so history and scale stay as they were.
            if (result == FcmxManager.FileLoadError.FailedToLoadFile)
            {
                this.messageDialogService.ShowError(ErrorCode.E11008, GoogleAnalyticsConsts.GACategory_PC_Main);
            }
            else if (result == FcmxManager.FileLoadError.FileVersionNotSupported)
            {
                this.messageDialogService.ShowError(ErrorCode.E11012, GoogleAnalyticsConsts.GACategory_PC_Main);
            }
            else if (result == FcmxManager.FileLoadError.PerforatingNotActivated)
            {
                this.messageDialogService.ShowError(ErrorCode.E95001, GoogleAnalyticsConsts.GACategory_PC_Main);
            }
            else if (result == FcmxManager.FileLoadError.None)
            {
                this.InitApplicationState();
            }
        }

        private void SelectAndLoadFcmxFile()
        {
            // Choosing the file and loading it are left to FcmxManager. Its result goes through
            // the same mapping as the other load paths.
            var result = FcmxManager.Instance.SelectAndLoadFile(this.Manager);
            this.AfterLoadFcmxFile(result);
        }

        /// <summary>
        /// Loads only if CanClose allows the current document to be replaced.
        /// </summary>
        public void LoadFcmxFile(string path)
        {
            if (ApplicationManager.Instance.CanClose())
            {
                // Also reached from each recent-files entry after its existence check. If CanClose
                // refuses, nothing is loaded and no dialog is shown.
                var result = FcmxManager.Instance.LoadFile(this.Manager, path);
                this.AfterLoadFcmxFile(result);
            }
        }

        private PropertyBindableCommand newCommand;
        public PropertyBindableCommand NewCommand
        {
            get
            {
                if (this.newCommand == null)
                {
                    this.newCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_New,
                                string.Empty);
                            // The analytics event is sent even if CanClose refuses and no new
                            // project is created.
                            if (ApplicationManager.Instance.CanClose())
                            {
                                // After creating the project, the file state is reset to the new,
                                // unnamed state and history is cleared, so undo cannot reach into
                                // the previous document.
                                Manager.CreateNew(string.Empty);
                                FileStateManager.Instance.SetFileState(true, null);
                                InitApplicationState();
                            }
                        });
                }
                return this.newCommand;
            }
        }

        /// <summary>
        /// History is cleared after every load or new project. Without this, undo could restore
        /// objects from the previous document.
        /// </summary>
        private void InitApplicationState()
        {
            // 履歴情報のクリア
            this.Manager.HistoryManager.Clear();
            // キャンバスのスケール調整
            CanvasSettingManager.Instance.FitMatScaleToScreen(this.Manager);
        }

        // 現在開いているファイルの情報を初期化する
        private void InitFileState()
        {
            // Subscribed before SetFileState, so that this first call already updates the window
            // title and the recent-files list.
            FileStateManager.Instance.FileStateUpdated += this.Instance_FileStateUpdated;
            FileStateManager.Instance.SetFileState(true, null);
        }

        /// <summary>
        /// Any file state change refreshes the title and the recent-files menu, and is published to
        /// other view models through the messenger.
        /// </summary>
        private void Instance_FileStateUpdated()
        {
            // Raising RecentFilesCollection rebuilds the menu, because its getter creates a new
            // list on each read.
            this.UpdateWindowTitle();
            this.RaisePropertyChanged(() => this.RecentFilesCollection);
            // The message carries this view model as its sender. The messenger is resolved on each
            // call rather than stored.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new FileStateUpdatedMessage(this));
        }

        //　ウィンドウタイトルを更新する
        private void UpdateWindowTitle()
        {
            // Example: for an open file named plan.fcmx in a beta build, the title is plan, a
            // dash, the application name, then the beta suffix.
            var betaText = CDI.Resolve<IApplicationEnvironmentService>().IsBetaVersion() ? " (beta)" : "";

            // base
            var title =
                FileStateManager.Instance.CurrentFileNameWithoutExtension
                + " - " + Strings.Resources.APP_APPLICATION_NAME
                + betaText;
            Mvx.IoCProvider.Resolve<IMainWindowService>().SetMainWindowTitle(title);
        }

        /// <summary>
        /// Nothing is cached; each read builds new items and new commands. Example: a stored order
        /// of a, b, c is shown as c, b, a, each labelled with its file name only.
        /// </summary>
        public List<RecentFilesMenuItem> RecentFilesCollection
        {
            get
            {
                // Listed in reverse of the stored order. Each entry checks that its file still
                // exists when clicked, not when the menu is built.
                return ((IEnumerable<string>)ApplicationSettingManager.Instance.Setting.RecentFiles)
                    .Reverse()
                    .Select(path => new RecentFilesMenuItem(
                        Path.GetFileName(path), path,
                        new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_Open_Recent,
                                string.Empty);
                            if (!Mvx.IoCProvider.Resolve<IFileService>().ExistFile(path))
                            {
                                messageDialogService.ShowError(ErrorCode.E11009, GoogleAnalyticsConsts.GACategory_PC_Main);
                                return;
                            }
                            // LoadFcmxFile still asks CanClose, so the current document can stay
                            // open even after the path check has passed.
                            LoadFcmxFile(path);
                        }),
                        true)).ToList();
            }
        }

        private PropertyBindableCommand saveCommand;
        public PropertyBindableCommand SaveCommand
        {
            get
            {
                if (this.saveCommand == null)
                {
                    this.saveCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_Save,
                                string.Empty);

                            // 新規作成の場合には別名保存を呼び出す
                            if (FileStateManager.Instance.IsNewCreate)
                            {
                                FcmxManager.Instance.SelectAndSaveFile(this.Manager);
                            }
                            else
                            {
                                // A document that was opened or saved before is written back in
                                // place to the path recorded by FileStateManager.
                                FcmxManager.Instance.SaveFile(
                                    this.Manager, FileStateManager.Instance.CurrentFilePath);
                            }
                        });
                }
                return this.saveCommand;
            }
        }

        private PropertyBindableCommand saveAsCommand;
        public PropertyBindableCommand SaveAsCommand
        {
            get
            {
                if (this.saveAsCommand == null)
                {
                    this.saveAsCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_SaveAs,
                                string.Empty);
                            FcmxManager.Instance.SelectAndSaveFile(this.Manager);
                        });
                }
                return this.saveAsCommand;
            }
        }

        private PropertyBindableCommand importCommand;
        public PropertyBindableCommand ImportCommand
        {
            get
            {
                if (this.importCommand == null)
                {
                    this.importCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Importing switches to the select tool first, so that no drawing tool
                            // is active when the imported objects arrive.
                            Manager.ToolManager.ChangeTool<ToolSelect>();
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_ImportImage,
                                string.Empty);
                            // Logged after the tool switch and before the picker opens, so the
                            // event is counted even if no file is picked.
                            ImportManager.Instance.SelectAndLoadFile(Manager);
                        });
                }
                return this.importCommand;
            }
        }

        private PropertyBindableCommand importFcmFromMachineCommand;
        public PropertyBindableCommand ImportFcmFromMachineCommand
        {
            get
            {
                if (this.importFcmFromMachineCommand == null)
                {
                    this.importFcmFromMachineCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Same order as ImportCommand: select tool, analytics event, then the
                            // manager call that fetches the data from the machine.
                            Manager.ToolManager.ChangeTool<ToolSelect>();
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_ImportFCMFromMachine,
                                string.Empty);
                            FcmManager.Instance.DownloadAndLoadFCM(Manager);
                        });
                }
                return this.importFcmFromMachineCommand;
            }
        }

        private PropertyBindableCommand importScanDataFromMachineCommand;
        public PropertyBindableCommand ImportScanDataFromMachineCommand
        {
            get
            {
                if (this.importScanDataFromMachineCommand == null)
                {
                    this.importScanDataFromMachineCommand = new PropertyBindableCommand(
                        () =>
                        {
                            Manager.ToolManager.ChangeTool<ToolSelect>();
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_ImportScanDataFromMachine,
                                string.Empty);
                            FcmManager.Instance.DownloadAndLoadScanData(Manager);
                        });
                }
                return this.importScanDataFromMachineCommand;
            }
        }

        private PropertyBindableCommand exportCommand;
        public PropertyBindableCommand ExportCommand
        {
            get
            {
                if (this.exportCommand == null)
                {
                    this.exportCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Export is refused for a tiling-size canvas before any temporary file
                            // is created. A null result from CreateTempFCM skips the dialog
                            // without a message.
                            if (CanvasSettingManager.Instance.IsTilingSize(this.Manager))
                            {
                                this.messageDialogService.ShowError(ErrorCode.E10011, GoogleAnalyticsConsts.GACategory_PC_Main);
                                return;
                            }
                                                        
                            // A tiling-size canvas never reaches this call, because the check
                            // above returns first.
                            var fileData = FcmManager.Instance.CreateTempFCM(this.Manager);
                            if(fileData != null)
                            {
                                Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowExportDialog(fileData);
                            }
                        });
                }
                return this.exportCommand;
            }
        }

        private PropertyBindableCommand<PDFExportMode> exportPDFCommand;
        public PropertyBindableCommand<PDFExportMode> ExportPDFCommand
        {
            get
            {
                if (this.exportPDFCommand == null)
                {
                    // The mode picks both the analytics action and the PDF variant passed to
                    // PDFManager.
                    this.exportPDFCommand = new PropertyBindableCommand<PDFExportMode>(
                        (PDFExportMode mode) =>
                        {
                            // Roll-feeder and tiling-size canvases are each refused with their own
                            // error code. These checks run before analytics, so refused attempts
                            // are not logged.
                            if (CanvasSettingManager.Instance.IsRollFeeder(this.Manager))
                            {
                                this.messageDialogService.ShowError(ErrorCode.E10008, GoogleAnalyticsConsts.GACategory_PC_Main);
                                return;
                            }

                            if (CanvasSettingManager.Instance.IsTilingSize(this.Manager))
                            {
                                this.messageDialogService.ShowError(ErrorCode.E10012, GoogleAnalyticsConsts.GACategory_PC_Main);
                                return;
                            }

                            // Logged only after both canvas checks pass, so refused exports leave
                            // no event.
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main, mode.GetExportPDFAction(), string.Empty);
                            // The selection is cleared before writing the PDF.
                            this.Manager.SelectionImpl.ClearSelection();
                            PDFManager.Instance.SelectAndSaveFile(this.Manager, mode);
                        });
                }
                return this.exportPDFCommand;
            }
        }

        private PropertyBindableCommand quitCommand;
        public PropertyBindableCommand QuitCommand
        {
            get
            {
                if (this.quitCommand == null)
                {
                    this.quitCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Unlike New and the load paths, this command calls no CanClose
                            // itself; it only asks the window service to close.
                            Mvx.IoCProvider.Resolve<IMainWindowService>().Close();
                        });
                }
                return this.quitCommand;
            }
        }
        #endregion File

        #region OtherCommand
        PropertyBindableCommand aboutCommand;
        public PropertyBindableCommand AboutCommand
        {
            get
            {
                if (this.aboutCommand == null)
                {
                    this.aboutCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_About,
                                string.Empty);
                            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowAboutDialog();
                        });
                }

                return this.aboutCommand;
            }
        }

        PropertyBindableCommand guidanceCommand;
        public PropertyBindableCommand GuidanceCommand
        {
            get
            {
                if (this.guidanceCommand == null)
                {
                    this.guidanceCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Guidance, terms, privacy and news open their windows without logging
                            // an analytics event.
                            Mvx.IoCProvider.Resolve<IGuidanceDialogService>().ShowWindow();
                        });
                }

                return this.guidanceCommand;
            }
        }

        private PropertyBindableCommand licenseCommand;
        public PropertyBindableCommand LicenseCommand
        {
            get
            {
                if (this.licenseCommand == null)
                {
                    this.licenseCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_License,
                                string.Empty);
                            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowLicenseDialog();
                        });
                }
                return this.licenseCommand;
            }
        }

        private PropertyBindableCommand termsConditionsCommand;
        public PropertyBindableCommand TermsConditionsCommand
        {
            get
            {
                if (this.termsConditionsCommand == null)
                {
                    this.termsConditionsCommand = new PropertyBindableCommand(
                        () =>
                        {
                            AgreementManager.Instance.ShowTermsOfService();
                        });
                }
                return this.termsConditionsCommand;
            }
        }

        private PropertyBindableCommand privacyPolicyCommand;
        public PropertyBindableCommand PrivacyPolicyCommand
        {
            get
            {
                if (this.privacyPolicyCommand == null)
                {
                    this.privacyPolicyCommand = new PropertyBindableCommand(
                        () =>
                        {
                            AgreementManager.Instance.ShowPrivacyPolicy();
                        });
                }
                return this.privacyPolicyCommand;
            }
        }

        private PropertyBindableCommand newsCommand;
        public PropertyBindableCommand NewsCommand
        {
            get
            {
                if (this.newsCommand == null)
                {
                    this.newsCommand = new PropertyBindableCommand(
                        () =>
                        {
                            NewsDataManager.Instance.ShowNewsDialog();
                        });
                }
                return this.newsCommand;
            }
        }

        private PropertyBindableCommand proxyCommand;
        public PropertyBindableCommand ProxyCommand
        {
            get
            {
                if (this.proxyCommand == null)
                {
                    this.proxyCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_ProxySetting,
                                string.Empty);
                            // Resolved through CDI on each run rather than kept in a field.
                            CDI.Resolve<IProxyDialogService>().ShowProxyDialog();
                        });
                }
                return this.proxyCommand;
            }
        }

        private PropertyBindableCommand<HelpURLType> helpURLCommand;
        public PropertyBindableCommand<HelpURLType> HelpURLCommand
        {
            get
            {
                if (this.helpURLCommand == null)
                {
                    this.helpURLCommand = new PropertyBindableCommand<HelpURLType>(
                        (type) =>
                        {
                            // The help type picks both the analytics action and the URL opened
                            // through the environment service.
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                type.GetHelpURLAction(),
                                string.Empty);
                            CDI.Resolve<IApplicationEnvironmentService>().ShowURL(URLUtil.GetHelpURL(type));
                        });
                }
                return this.helpURLCommand;
            }
        }

        private PropertyBindableCommand languageSettingCommand;
        public PropertyBindableCommand LanguageSettingCommand
        {
            get
            {
                if (this.languageSettingCommand == null)
                {
                    this.languageSettingCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_LanguageSetting,
                                string.Empty);
                            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowLanguageSettingDialog();
                        });
                }
                return this.languageSettingCommand;
            }
        }

        private PropertyBindableCommand signOutCommand;
        public PropertyBindableCommand SignOutCommand
        {
            get
            {
                if (this.signOutCommand == null)
                {
                    this.signOutCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_Signout,
                                string.Empty);
                            // This opens the authentication information dialog; the command itself
                            // does not sign out.
                            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowAuthentificationInformationDialog();
                        });
                }
                return this.signOutCommand;
            }
        }

        private PropertyBindableCommand accountCommand;
        public PropertyBindableCommand AccountCommand
        {
            get
            {
                if (this.accountCommand == null)
                {
                    this.accountCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_AccountSetting,
                                string.Empty);

                            var dialogService = Mvx.IoCProvider.Resolve<IWebViewDialogService>();
                            var viewmodel = new AccountManagementDialogViewModel(dialogService);
                            // Activation info is refreshed only when the dialog returns true. A
                            // false result leaves every binding as it was.
                            if (dialogService.ShowAccountManageDialog(viewmodel))
                            {
                                // アクティベーション情報を更新しメニューに反映する
                                this.updateActivationInfo();
                            }
                        });
                }
                return this.accountCommand;
            }
        }

        private PropertyBindableCommand updateAccountInfoCommand;
        public PropertyBindableCommand UpdateAccountInfoCommand
        {
            get
            {
                if (this.updateAccountInfoCommand == null)
                {
                    this.updateAccountInfoCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Logs the same analytics action as AccountCommand, so the two are not
                            // told apart in the events.
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_AccountSetting,
                                string.Empty);
                            // ネット上でのアクティベーション解除を検知して、ログアウトする
                            this.updateActivationInfo();
                        });
                }
                return this.updateAccountInfoCommand;
            }
        }

        /// <summary>
        /// Re-reads the paid activation state from the server. On success every binding that
        /// depends on activation is refreshed, so menus and modes lock or unlock without a restart.
        /// </summary>
        private void updateActivationInfo()
        {
            // Item1 is the HTTP outcome and Item2 the service result. Both must be success for any
            // binding to be refreshed.
            var result = CanvasAccessUtil.CheckAccessaryInfo(CanvasAccessUtil.AccessCode);
            if (result.Item1 == HttpErrorKind.HEK_SUCCESS
                && result.Item2 == CanvasResult.SUCCESS)
            {
                // ObjectModeを有料会員であるかどうかで制限をかけたので、
                // 有料状態が変わったときに、モードの有料状態も変更する
                foreach (var item in this.ObjectViewModelInstance.ObjectCategoryCollection)
                {
                    // Raising IsActivated on each entry makes bound views re-read whether that
                    // category is unlocked.
                    item.RaisePropertyChanged(() => item.IsActivated);
                }

                foreach (var item in this.ControlViewModelInstance.ControlModeCollection)
                {
                    item.RaisePropertyChanged(() => item.IsActivated);
                }

                foreach (var item in this.ObjectModeCollection)
                {
                    item.RaisePropertyChanged(() => item.IsActivated);
                }

                // Stone size visibility and the attribute and line menus also depend on
                // activation, so they are refreshed the same way.
                this.ToolBarViewModelInstance.RaisePropertyChanged(() => this.ToolBarViewModelInstance.StoneSizeVisible);
                this.CanvasViewModelInstance.LayerTreeViewModel.UpdateAttributeContextMenuItemCollection();
                this.PropertyViewModelInstance.UpdateLineAttributeCollection();
                this.PropertyViewModelInstance.RaisePropertyChanged(() => this.PropertyViewModelInstance.PierceSpacingIsVisible);

                this.ControlViewModelInstance.EditViewModelInstance.RaisePropertyChanged(() => this.ControlViewModelInstance.EditViewModelInstance.ShouldEnableForWeedingBox);

                // 編集エリアのキャンバスタイプのパラメータ更新
                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.CanvasTypeDisplayCollection);
                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.SelectedCanvasAreaType);

                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.AreaSizeWidthMaxValue);
                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.AreaSizeHeightMaxValue);

                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.ShouldShowAreaSizeOption);
                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.ShouldShowDirection);
                this.ControlViewModelInstance.EditAreaViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.EditAreaViewModelInstance.ShouldShowPrintMark);

                this.ControlViewModelInstance.RhinestoneViewModelInstance
                    .RaisePropertyChanged(() => this.ControlViewModelInstance.RhinestoneViewModelInstance.StoneSizeEnable);

                // ActivatedExportPDF and ActivatedPremiumMenu are computed from the other flags,
                // so they have to be raised too or their bindings keep old values.
                RaisePropertyChanged(() => this.ActivatedWeedingBox);
                RaisePropertyChanged(() => this.ActivatedSticker);
                RaisePropertyChanged(() => this.ActivatedExportPDF);
                RaisePropertyChanged(() => this.ActivatedPrintToCut);
                RaisePropertyChanged(() => this.ActivatedPerforating);
                RaisePropertyChanged(() => this.ActivatedTiling);
                RaisePropertyChanged(() => this.ActivatedPremiumMenu);
            }
            // 情報が取得できない場合のメッセージ表示
            this.ShowActivationInfoMessageDialog(result.Item1, result.Item2);
        }

        /// <summary>
        /// Called after every activation check. It shows the warning only when either part failed,
        /// so a successful check shows nothing.
        /// </summary>
        private void ShowActivationInfoMessageDialog(HttpErrorKind kind, CanvasResult canvasErrorCode)
        {
            var googleAnalyticsService = CDI.Resolve<IGoogleAnalyticsService>();

            // https通信エラー（すべてのエラーを同じメッセージで通知する）
            // そのほかのエラーを知らないので、エラーはすべてN00001で通知する
            if (kind != HttpErrorKind.HEK_SUCCESS || canvasErrorCode != CanvasResult.SUCCESS)
            {
                this.messageDialogService.ShowWarning(ErrorCode.N00001);
                return;
            }
        }

        private PropertyBindableCommand stickerCommand;
        public PropertyBindableCommand StickerCommand
        {
            get
            {
                if (this.stickerCommand == null)
                {
                    this.stickerCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_PrintableSticker,
                                string.Empty);
                            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowStickerDialog();
                        });
                }
                return this.stickerCommand;
            }
        }

        private PropertyBindableCommand tilingCommand;
        public PropertyBindableCommand TilingCommand
        {
            get
            {
                if (this.tilingCommand == null)
                {
                    this.tilingCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // 制約が満たされていないなら処理を終了する
                            if(!this.CheckTilingAvailable()) return;
                            // Logged only after CheckTilingAvailable passes, so refused attempts
                            // are not counted.
                            gaService.TrackEvent(
                                GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_Tiling,
                                string.Empty);
                            Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowTilingSettingDialog(this.CanvasViewModelInstance);
                        });
                }
                return this.tilingCommand;
            }
        }

        /// <summary>
        /// Collects every blocking condition before showing anything, so the user sees all the
        /// reasons together. The SortedSet drops duplicates, such as many pierce objects giving
        /// E10102 once, and orders the codes.
        /// </summary>
        private bool CheckTilingAvailable()
        {
            // Example: a visible align mark plus an oversized design gives the set E10010 and
            // E10100, shown once in sorted order.
            var messageCodeSet = new SortedSet<ErrorCode>();

            // 基準線が表示されている場合は処理を中断する
            if (this.Manager.CanvasManager.AlignMarkActuallyVisible)
            {
                messageCodeSet.Add(ErrorCode.E10100);
            }

            // スコーチが存在する場合は処理を中断する。パンチ穴も同様に中断する。
            foreach (var freeform in this.Manager.GetAllObjects<IFreeForm>().Where(f => f.Visible))
            {
                // A visible object that is both rhinestone and pierce adds only E10102, not
                // E10101. Hidden objects are skipped by the Where filter.
                if (freeform.IsRhinestone && !freeform.IsPierce)
                {
                    messageCodeSet.Add(ErrorCode.E10101);
                }
                if (freeform.IsPierce)
                {
                    messageCodeSet.Add(ErrorCode.E10102);
                }
            }

            // 全体の大きさがベースカッティングエリアの大きさに収まってるかどうか
            // 切り抜き線表示オフに関係なくタイリングサイズを切り抜き線に合致させるため、
            // 切り抜き線を非表示にしている場合も対象にする。
            var boundsSC = TileSetting.GetBoundsForFcm(this.Manager);
            // Allows a tolerance of 1 SC unit over the maximum tiling area, so bounds at the limit
            // plus rounding still pass.
            if (boundsSC.Width > UnitManager.Instance.ConvertUnitToSC(UnitManager.Instance.TilingAreaWidthMaxValue) + 1
                || boundsSC.Height > UnitManager.Instance.ConvertUnitToSC(UnitManager.Instance.TilingAreaHeightMaxValue) + 1)
            {
                // Example: if the maximum width converts to 1000 SC, a bounds width of 1001 passes
                // and 1001.5 adds this code. Width and height are checked separately, and either
                // one alone is enough.
                messageCodeSet.Add(ErrorCode.E10010);
            }

            // メッセージセットを表示して処理を中断する
            if (messageCodeSet.Count > 0)
            {
                // The first stage ends here. The FCM check below runs only when none of the
                // conditions above applied, so its messages are never mixed with these.
                this.messageDialogService.ShowError(messageCodeSet, GoogleAnalyticsConsts.GACategory_PC_Main);
                return false;
            }

            // 変換できない場合にもブロックする。チェックしているメソッドは切り抜き線の形状のチェックだが、
            // 実際に変換するときはすべてのレイヤーのアウトラインに対して実行されるため、間にレイヤーのチェックを挟む。
            // アウトラインのチェッカーが動いていないのでとりあえず実施。
            var result = new FcmxFile(this.Manager).CheckFcm();
            // When there are no errors, the rectangle-or-ellipse conversion warning is dropped, so
            // it is not shown for a tiling that goes ahead. It is kept alongside real errors.
            if(result.Errors.Count == 0)
            {
                result.Warnings.Remove(FcmExportReturnValue.WarningCode.RectOrEllipseIsConverted);
            }
            // Called in both outcomes. The return value depends on errors alone, so warnings by
            // themselves do not block tiling.
            FcmManager.Instance.ShowToFCMErrors(result);
            return result.Errors.Count == 0;
        }

        public bool ActivatedSticker
        {
            get { return CanvasAccessUtil.ActivatedSticker; }
        }

        /// <summary>
        /// Taken from the edit view model's weeding-box flag, not from an activation flag read
        /// here.
        /// </summary>
        public bool ActivatedWeedingBox
        {
            get { return this.ControlViewModelInstance.EditViewModelInstance.ShouldEnableForWeedingBox; }
        }

        /// <summary>
        /// PDF export is available exactly when print-to-cut is, which needs both the activation
        /// and platform support.
        /// </summary>
        public bool ActivatedExportPDF
        {
            get { return this.ActivatedPrintToCut; }
        }

        public bool ActivatedPrintToCut
        {
            get { return CanvasAccessUtil.ActivatedPrintToCut && CDI.Resolve<ISupportFunctionService>().IsPrintToCutSupported(); }            
        }

        public bool ActivatedPerforating
        {
            get { return CanvasAccessUtil.ActivatedPerforating; }
        }

        /// <summary>
        /// Tiling is unlocked by the vinyl blade activation.
        /// </summary>
        public bool ActivatedTiling
        {
            get { return CanvasAccessUtil.ActivatedVinylBlade; }
        }

        /// <summary>
        /// The premium menu shows when sticker, print-to-cut or tiling is available. Perforating
        /// and the weeding box do not count.
        /// </summary>
        public bool ActivatedPremiumMenu
        {
            get
            {
                // Example: with only perforating active, all three flags are false and the premium
                // menu stays hidden.
                return this.ActivatedSticker
                    || this.ActivatedPrintToCut || this.ActivatedTiling;
            }
        }

        private PropertyBindableCommand appUpdateCommand;
        public PropertyBindableCommand AppUpdateCommand
        {
            get
            {
                if (this.appUpdateCommand == null)
                {
                    this.appUpdateCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_CheckVersion, string.Empty);
                            // A null Item2 takes the error branch, where Item1 is mapped to an
                            // application error code.
                            var result = CanvasAccessUtil.CheckServerAppVersion();
                            var appInfoFromServer = result.Item2;
                            if (appInfoFromServer != null)
                            {
                                // The "always check" checkbox can be changed only if no newer
                                // updater than the server version is available.
                                var isCheckBoxEnabled = 
                                    VersionUtil.IsNewerUpdaterAvailable(appInfoFromServer.version) == false;

                                // Item1 of the result is whether to update and Item2 the new state
                                // of the always-check box. The box state is stored whichever
                                // choice is made.
                                var updateDialogResult = 
                                    CDI.Resolve<ILoginService>().ShowUpdateDialog(false, isCheckBoxEnabled);
                                var isUpdate = updateDialogResult.Item1;
                                // チェックボックスの操作とダイアログ表示を含めて保存する
                                ApplicationSettingManager.Instance.Setting.AlwaysCheckUpdate = updateDialogResult.Item2;
                                // The save runs in the background and is not awaited, so the
                                // update flow below does not wait for it. A save failure is not
                                // reported here.
                                Task.Run(async () =>
                                {
                                    return await ApplicationSettingManager.Instance.SaveSettingAsync();
                                });

                                if (isUpdate == true)
                                {
                                    this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_SoftwareUpdate,
                                        GoogleAnalyticsConsts.GAAction_Update, string.Empty);

                                    string installerSavePath = string.Empty;
                                    // Nothing is launched unless the download succeeds.
                                    // downloadInstaller has already shown the error.
                                    if (!this.downloadInstaller(appInfoFromServer, ref installerSavePath)) return;
                                    this.launchInstaller(installerSavePath);
                                }
                            }
                            else
                            {
                                var errorCode = result.Item1.GetAppErrorCode();
                                // Falls back to a generic code when the HTTP error has no specific
                                // application error.
                                if(errorCode == ErrorCode.Unknown)
                                {
                                    errorCode = ErrorCode.E00009;
                                }

                                this.messageDialogService.ShowError(errorCode, GoogleAnalyticsConsts.GACategory_PC_Main);
                            }
                        });
                }
                return this.appUpdateCommand;
            }
        }

        /// <summary>
        /// Saves the installer under the application settings folder. installerPath is set only on
        /// success and otherwise keeps the caller's value.
        /// </summary>
        private bool downloadInstaller(AppFile appFile, ref string installerPath)
        {
            // The destination is the application settings folder joined with the installer file
            // name taken from the app info.
            var destinationPath = Path.Combine(CDI.Resolve<IApplicationEnvironmentService>().GetApplicationSettingPath(), appFile.GetInstallerFileName());

            var errorKind = CanvasAccessUtil.DownloadInstaller(appFile.href, destinationPath);
            if(errorKind != HttpErrorKind.HEK_SUCCESS)
            {
                this.messageDialogService.ShowError(errorKind.GetAppErrorCode());
                return false;
            }

            // Written only after a successful download, so on failure the caller's empty string
            // stays and nothing is launched.
            installerPath = destinationPath;
            return true;
        }

        /// <summary>
        /// The installer is started only if the app may close. Otherwise the downloaded file is
        /// deleted so that no stale installer is left behind.
        /// </summary>
        private void launchInstaller(string path)
        {
            // アプリケーションの終了が許可されない場合は、実行しない。
            if (!ApplicationManager.Instance.CanClose())
            {
                // Removes the downloaded installer, so a refused close leaves no file in the
                // settings folder.
                CDI.Resolve<IApplicationEnvironmentService>().RemoveFileIfExists(path);
                return;
            }

            // 更新できるならインストーラを起動して、アプリケーションを終了させる。
            FileStateManager.Instance.SetFileState(false, null);
            CDI.Resolve<IApplicationEnvironmentService>().LaunchInstaller(path);
            // The main window is closed right after the installer is launched; CanClose has
            // already allowed it above.
            Mvx.IoCProvider.Resolve<IMainWindowService>().Close();
        }

        private PropertyBindableCommand firmwareUpdateCommand;
        public PropertyBindableCommand FirmwareUpdateCommand
        {
            get
            {
                if (this.firmwareUpdateCommand == null)
                {
                    this.firmwareUpdateCommand = new PropertyBindableCommand(
                        () =>
                        {
                            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main,
                                GoogleAnalyticsConsts.GAAction_CheckMachineUpdate, string.Empty);

                            // Checks in order: machine over USB, then server, then whether an
                            // update exists. The first failure shows its message and stops. The
                            // update runs only after the user confirms.
                            var updater = new FirmwareUpdater();
                            // A result other than Success stops the flow before the server is
                            // contacted.
                            var machineResult = updater.UpdateFirmwareStatus();
                            if (machineResult != TransferStatus.Success)
                            {
                                this.messageDialogService.ShowUsbTransferError(machineResult, TransferKind.Firmware);
                                return;
                            }

                            var serverResult = updater.UpdateServerStatus();
                            if (serverResult != HttpErrorKind.HEK_SUCCESS)
                            {
                                this.messageDialogService.ShowError(serverResult.GetAppErrorCode());
                                return;
                            }

                            if (updater.CanUpdate() == false)
                            {
                                this.messageDialogService.Show(new MessageData(
                                    MessageDialogType.Information,
                                    Strings.Resources.MESSAGE_TITLE_FIRM_UPDATE,
                                    Strings.Resources.MESSAGE_BODY_FIRM_UP_TO_DATE));
                                return;
                            }

                            if (this.messageDialogService.ShowQuestion(
                                Strings.Resources.MESSAGE_TITLE_FIRM_UPDATE,
                                Strings.Resources.MESSAGE_BODY_FIRM_UPDATE_EXIST,
                                MessageDialogType.Question))
                            {
                                // updateFirmware runs on the same updater instance that performed
                                // the status checks.
                                this.updateFirmware(updater);
                            }
                        });
                }
                return this.firmwareUpdateCommand;
            }
        }

        public PropertyBindableCommand endTextEditCommand;

        public PropertyBindableCommand EndTextEditCommand
        {
            get
            {
                if (this.endTextEditCommand == null)
                {
                    this.endTextEditCommand = new PropertyBindableCommand(
                        () =>
                        {
                            // Ends text editing on the canvas. ObjectShapeSelected makes the same
                            // call when the shape tab is selected.
                            Manager.TextObjectCanvasManager.EndTextEdit();
                        });
                }
                return this.endTextEditCommand;
            }
        }

        /// <summary>
        /// Server errors are reported before USB transfer errors. Success is shown only when
        /// neither occurred.
        /// </summary>
        private void updateFirmware(FirmwareUpdater updater)
        {
            // Item1 is the server outcome and Item2 the USB transfer status.
            var result = updater.Update();

            if (result.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                messageDialogService.ShowError(result.Item1.GetAppErrorCode());
                return;
            }
            if (result.Item2 != TransferStatus.Success)
            {
                messageDialogService.ShowUsbTransferError(result.Item2, TransferKind.Firmware);
                return;
            }

            messageDialogService.Show(new MessageData(
                MessageDialogType.Checkmark,
                Strings.Resources.LABEL_USB_TRANSFER_FIRM_SUCCESS_TITLE,
                Strings.Resources.LABEL_USB_TRANSFER_FIRM_SUCCESS_BODY));
        }
        #endregion OtherCommand

        #region CanvasViewModelInitialze
        /// <summary>
        /// Second stage of construction, run once the canvas manager exists. The order is:
        /// tool-change handler, full property refresh, queued initial file load, key map, default
        /// Space tool, and queued news check.
        /// </summary>
        private void CanvasViewModel_OnManagerInitialized()
        {
            // Subscribed only after the manager is initialized, because the handler reads
            // Manager.ToolManager.Current.
            CanvasViewModelInstance.ToolModeChanged += this.CanvasViewModelInstance_ToolModeChanged;

            // Raises change notification for every property, so bindings re-read values that
            // depend on Manager now that it exists.
            RaiseAllPropertiesChanged();

            // 初期表示ファイルの読み込みは表示の後に行いたいので
            Manager.UIContext.BeginInvoke(() =>
            {
                LoadInitializeFileIfNeeded();
            });
            
            // The key map reads CanvasViewModelInstance and Manager members. It can only be built
            // once the canvas manager exists, so it is built here rather than in the constructor.
            // ViewPreviewKeyDownHandler depends on keyBehaviorManager having been set here.
            InitKeyDownBehavior();

            // Sets a default for the Space-release restore. It is used if Space is released before
            // any first press has saved a tool.
            PreviousTool = Manager.ToolManager.GetTool<ToolSelect>();

            // Also queued, so that fetching news does not hold up the first display.
            Manager.UIContext.BeginInvoke(() =>
            {
                // ニュース情報の取得は画面の表示をブロックしないように非同期で行う
                NewsDataManager.Instance.TryShowNewsDialog();
            });
        }
        #endregion CanvasViewModelInitialize

        #region ObjectView
        /// <summary>
        /// Re-syncs the selected mode whenever the tool changes, so the tab name follows tools
        /// chosen elsewhere. For example, selecting a text object switches to ToolInputText and
        /// selects the Text mode.
        /// </summary>
        private void CanvasViewModelInstance_ToolModeChanged()
        {
            // データオブジェクトを選択したときにタブ名も変わるように、ツールが決定した時点でSelectedObjectModeを再変更する
            if (Manager.ToolManager.Current is ToolInputText)
            {
                // Each input tool maps to its mode entry, and the setter's equality guard keeps
                // this from re-running doObjectAction when that mode is already selected.
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Text);
                return;
            }
            if (Manager.ToolManager.Current is ToolInputPath)
            {
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Path);
                return;
            }
            if (Manager.ToolManager.Current is ToolInputFreeHand)
            {
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Freehand);
                return;
            }
            if (Manager.ToolManager.Current is ScanCanvas.Rhinestone.ToolInputRhinestone)
            {
                this.SelectedObjectMode = ObjectModeDisplayObjectExtension.Find(this.ObjectModeCollection, ObjectTypes.Rhinestone);
                return;
            }

            // キャンバス操作ツールで、ツールの実行を終了したときにnullにする
            if (this.SelectedObjectMode?.Type != ObjectTypes.ImageTrace &&
                this.SelectedObjectMode?.Type != ObjectTypes.FileImport)
            {
                // With no mode selected, both null-conditional comparisons are true and this
                // assignment hits the setter's guard and does nothing. A Path mode left after
                // picking the pointer tool is cleared here, while ImageTrace and FileImport are
                // kept.
                this.SelectedObjectMode = null;
            }
        }

        #region Open from Project
        private void LoadInitializeFileIfNeeded()
        {
            var args = CDI.Resolve<IApplicationEnvironmentService>().GetCommandLineArgs();

            string initFile = this.GetInitialFilePath(args);
            // An empty path means no file was given. A path to a file that no longer exists is
            // skipped without a message.
            if (initFile != string.Empty && File.Exists(initFile))
            {
                // Project files go through FcmxManager and the shared result handling. Any other
                // file is passed to ImportManager, and only a successful import of a non-image
                // file records the path as the current file.
                if (CDI.Resolve<IFileService>().IsFcmxFile(initFile))
                {
                    var result = FcmxManager.Instance.LoadFile(this.Manager, initFile);
                    this.AfterLoadFcmxFile(result);
                }
                else if (ImportManager.Instance.ImportFile(this.Manager, initFile) &&
                    !CDI.Resolve<IFileService>().IsImageFile(initFile))
                {
                    // 画像ファイルの場合は新規作成時の状態を維持するように修正
                    // それ以外の場合はタイトルバーを変更する
                    FileStateManager.Instance.SetFileState(true, initFile);
                }
            }
        }

        /// <summary>
        /// Index 0 is skipped and the file path is taken from index 1. Any argument after that is
        /// ignored.
        /// </summary>
        private string GetInitialFilePath(string[] args)
        {
            // 第1引数の場合は起動時B2引数となる
            if (args.Length >= 2)
            {
                // Example: a two-element array returns its second element, and a one-element or
                // empty array returns an empty string.
                return args[1].ToString();
            }

            return string.Empty;
        }
        #endregion Open from Project

        /// <summary>
        /// Sets the initial state: no drawing mode, shape tab selected and enabled. This also shows
        /// the object view.
        /// </summary>
        private void createObjectList()
        {
            ObjectModeCollection = ObjectModeDisplayObject.GetObjectModeCollection();
            // selectedObjectMode is still null at this point, so this assignment hits the setter's
            // guard and does nothing.
            SelectedObjectMode = null;
            // Setting this to true also runs showObjectView and the null-conditional tool reset,
            // which skip the manager calls while it is still null.
            ObjectShapeSelected = true;
            ObjectShapeEnabled = true;
        }

        /// <summary>
        /// Text, Path, Freehand and Rhinestone clear the selection and switch to their input tool.
        /// FileImport and ImageTrace open a dialog instead and then deselect every mode. Any other
        /// type does nothing.
        /// </summary>
        private void doObjectAction(ObjectModeDisplayObject obj)
        {
            var type = obj.Type;
            switch (type)
            {
                case ObjectTypes.Text:
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_Text,
                        string.Empty);
                    Manager.SelectionImpl.ClearSelection();
                    Manager.ToolManager.ChangeTool<ToolInputText>();
                    break;
                case ObjectTypes.FileImport:
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_ImportImageFile,
                        string.Empty);
                    Manager.ToolManager.ChangeTool<ToolSelect>();
                    this.openWindowFunction(ObjectTypes.FileImport);
                    // Import and trace are one-shot actions, so no mode entry stays highlighted
                    // after the dialog.
                    foreach (var od in this.ObjectModeCollection)
                    {
                        od.IsSelected = false;
                    }
                    // This runs inside the SelectedObjectMode setter. The nested assignment stores
                    // null and raises a change, and because the value is null, no action runs
                    // again.
                    this.SelectedObjectMode = null;
                    break;
                case ObjectTypes.ImageTrace:
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_ImageTrace,
                        string.Empty);
                    Manager.ToolManager.ChangeTool<ToolSelect>();
                    this.openWindowFunction(ObjectTypes.ImageTrace);
                    foreach (var od in this.ObjectModeCollection)
                    {
                        od.IsSelected = false;
                    }
                    this.SelectedObjectMode = null;
                    break;

                case ObjectTypes.Path:
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_Path,
                        string.Empty);
                    Manager.SelectionImpl.ClearSelection();
                    Manager.ToolManager.ChangeTool<ToolInputPath>();
                    break;
                case ObjectTypes.Freehand:
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_FreehandPath,
                        string.Empty);
                    Manager.SelectionImpl.ClearSelection();
                    Manager.ToolManager.ChangeTool<ToolInputFreeHand>();
                    break;
                case ObjectTypes.Rhinestone:
                    gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main,
                        GoogleAnalyticsConsts.GAAction_PlaceRhinestone,
                        string.Empty);
                    Manager.SelectionImpl.ClearSelection();
                    Manager.ToolManager.ChangeTool<ScanCanvas.Rhinestone.ToolInputRhinestone>();
                    break;
            }
        }

        /// <summary>
        /// Enters text edit mode only for the Text type.
        /// </summary>
        private void enterTextInsertMode(ObjectTypes type)
        {
            if (type == ObjectTypes.Text)
            {
                this.CanvasViewModelInstance.EnterTextEditMode();
            }
        }

        /// <summary>
        /// Opens the file picker or the trace dialog. Other types are ignored.
        /// </summary>
        private void openWindowFunction(ObjectTypes type)
        {
            switch (type)
            {
                case ObjectTypes.FileImport:
                    ImportManager.Instance.SelectAndLoadFile(this.Manager);
                    break;
                case ObjectTypes.ImageTrace:
                    Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowImageTraceFileSelectDialog(this.CanvasViewModelInstance);
                    break;
            }           
        }

        /// <summary>
        /// Panel and splitter visibility always change together; floatObjectView and
        /// ObjectShapeSelected both go through here.
        /// </summary>
        private void showObjectView(bool isVisible)
        {
            this.ObjectViewModelInstance.IsVisible = isVisible;
            this.ObjectSplitterIsVisible = isVisible;
        }

        /// <summary>
        /// A floating object view hides the docked panel and its splitter, and disables the shape
        /// tab. Floating also clears the drawing mode; docking leaves it unchanged.
        /// </summary>
        private void floatObjectView(bool isFloat)
        {
            // Example: floating hides the panel and splitter, then disables and deselects the
            // shape tab. Docking sets ObjectShapeSelected to true, which also ends text editing
            // and switches to the select tool.
            showObjectView(!isFloat);
            ObjectShapeEnabled = !isFloat;
            ObjectShapeSelected = !isFloat;
            if(isFloat)
            {
                SelectedObjectMode = null;
            }
        }

        /// <summary>
        /// The analytics category comes from the object view's selected category, so
        /// SelectedCategory is read whenever the view floats or docks.
        /// </summary>
        private void OnFloatObjectView()
        {
            gaService.TrackEvent(
                this.ObjectViewModelInstance.SelectedCategory.Type.GetSelectedObjectCategory(),
                GoogleAnalyticsConsts.GAAction_FloatDock,
                GoogleAnalyticsConsts.GALabel_Float);
            floatObjectView(true);
        }

        private void OnDockObjectView()
        {
            gaService.TrackEvent(
                this.ObjectViewModelInstance.SelectedCategory.Type.GetSelectedObjectCategory(),
                GoogleAnalyticsConsts.GAAction_FloatDock,
                GoogleAnalyticsConsts.GALabel_Dock);
            floatObjectView(false);
        }

        /// <summary>
        /// Only the control panel and its splitter change; no analytics event and no mode change.
        /// </summary>
        private void OnFloatControlView()
        {
            this.ControlViewModelInstance.IsVisible = false;
            this.ControlSplitterIsVisible = false;
        }

        private void OnDockControlView()
        {
            this.ControlViewModelInstance.IsVisible = true;
            this.ControlSplitterIsVisible = true;
        }

        private ObjectModeDisplayObject selectedObjectMode;
        /// <summary>
        /// The selected drawing mode. Assigning a new non-null value starts that mode's action.
        /// </summary>
        public ObjectModeDisplayObject SelectedObjectMode
        {
            get { return selectedObjectMode; }
            // The inequality guard stops recursion. doObjectAction and ObjectShapeSelected both
            // write this property back to null, and assigning the value it already holds returns
            // at once.
            set
            {
                if (selectedObjectMode != value)
                {
                    try
                    {
                        selectedObjectMode = value;
                        RaisePropertyChanged(() => SelectedObjectMode);
                        // Null means no drawing mode is active. Only a non-null choice clears the
                        // shape tab and starts the mode's action.
                        if (selectedObjectMode != null)
                        {
                            // With false, ObjectShapeSelected only hides the object view; it does
                            // not touch the mode, so this step does not undo the choice just
                            // stored.
                            ObjectShapeSelected = false;
                            doObjectAction(selectedObjectMode);
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        // A failure while switching tools or opening dialogs is shown as an error.
                        // The new mode stays stored, because it was assigned before the action
                        // ran.
                        this.messageDialogService.ShowError(ErrorCode.E99902, GoogleAnalyticsConsts.GACategory_PC_Main);
                    }
                    catch (Exception)
                    {
                        this.messageDialogService.ShowError(ErrorCode.E99901, GoogleAnalyticsConsts.GACategory_PC_Main);
                    }
                }
            }
        }

        bool objectShapeSelected;
        public bool ObjectShapeSelected
        {
            get { return objectShapeSelected; }
            // There is no equality guard, so every assignment raises a change and re-runs
            // showObjectView, and assigning true again repeats the tool reset.
            set
            {
                objectShapeSelected = value;
                RaisePropertyChanged(() => ObjectShapeSelected);
                // Showing the object view follows this flag. Setting it to true also ends text
                // editing, returns to the select tool and clears the drawing mode.
                showObjectView(objectShapeSelected);

                if (objectShapeSelected)
                {
                    SelectedObjectMode = null;
                    // Null-conditional calls because createObjectList sets this property from the
                    // constructor. The canvas manager may not be initialized yet at that point.
                    Manager?.TextObjectCanvasManager?.EndTextEdit();
                    Manager?.ToolManager?.ChangeTool<ToolSelect>();
                }
            }
        }

        bool objectShapeEnabled;
        public bool ObjectShapeEnabled
        {
            get { return objectShapeEnabled; }
            set { objectShapeEnabled = value; RaisePropertyChanged(() => ObjectShapeEnabled); }
        }
        #endregion ObjectView
    }
}
