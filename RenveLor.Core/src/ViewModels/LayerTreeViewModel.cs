/*
 * Keeps a tree of LayerDisplayObject rows in step with the objects on a ScanCanvas Manager, and
 * exposes the commands used by the layer panel and the canvas context menu. The constructor does
 * three things in turn. It builds the tree collection over the manager, resolves the dialog and
 * analytics services, and registers handlers on a CanvasDrawMessageReceiver. Those handlers
 * insert, remove and refresh rows as add, remove, property-change, selection and transform
 * messages arrive, and they mirror row inserts and removals into IMacTreeService. Commands are
 * created on first access, and most wrap one manager call in HistoryProhibitManager. Each tree
 * change re-raises CanExecute and rebuilds the shared context menu handed to the canvas view
 * model.
 */
using RenveLor.Core.CanvasDrawMessages;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using GoogleAnalyticsTracker.Core;
using TORMENEX.Core.Interface;
using TORMENEX.Core.Model;
using TORMENEX.Core.Utils;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using ScanCanvas;
using static ScanCanvas.Figure.LineProperty;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Tool;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TORMENEX.Core.DisplayObject;

namespace RenveLor.Core.ViewModels
{
    using Resources = RenveLor.Resources.Strings.Resources;

    /// <summary>
    /// Holds no canvas state of its own. Everything it reads comes from the CanvasViewModel's
    /// manager, and the only structure it maintains is TreeViewRouteList.
    /// </summary>
    public class LayerTreeViewModel
    {
        #region constructor

        public LayerTreeViewModel(CanvasViewModel canvasViewModel)
        {
            // Assigned first because the Manager property, read on the next line, goes through
            // canvasViewModel.
            this.canvasViewModel = canvasViewModel;
            // The tree collection is built over the canvas manager. Its TreeChanged event drives
            // the command refresh in TreeChangedHandler.
            this.TreeViewRouteList = new LayerTreeCollection<LayerDisplayObject>(Manager);
            this.TreeViewRouteList.TreeChanged += TreeChangedHandler;
            // Resolved once here. The dialog service shows errors from commands and lock checks,
            // and the analytics service records user actions.
            messageService = CDI.Resolve<IMessageDialogService>();
            gaService = CDI.Resolve<IGoogleAnalyticsService>();
            // Menus and message handlers are set up last, after the fields they use have been
            // assigned.
            InitializeTreeView();
        }

        /// <summary>
        /// Builds the shared context menu and the group-type menu before any row exists, because
        /// CreateLayerDisplayObject hands these same collections to each new row. It then starts
        /// listening to canvas messages.
        /// </summary>
        void InitializeTreeView()
        {
            this.contextMenuItemCollection = GetContextMenuItemCollection();
            this.groupContextMenuItemCollection = GetGroupContextMenuItemCollection();
            this.SetMessageReceiver();
        }

        /// <summary>
        /// Disposes the receiver created in SetMessageReceiver and detaches the TreeChanged handler
        /// added in the constructor.
        /// </summary>
        ~LayerTreeViewModel()
        {
            canvasDrawMessageReceiver.Dispose();
            TreeViewRouteList.TreeChanged -= TreeChangedHandler;
        }

        /// <summary>
        /// Whenever the tree collection raises TreeChanged, command availability is re-evaluated
        /// and the context menu is rebuilt.
        /// </summary>
        private void TreeChangedHandler()
        {
            RaiseCommandCanExecuteChanged();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Holds the row hierarchy and the selection that every CanExecute check in this class
        /// reads.
        /// </summary>
        internal LayerTreeCollection<LayerDisplayObject> TreeViewRouteList { get; set; }
        /// <summary>
        /// Shorthand for the tree's selected rows, read by the commands and by the CanActivate
        /// checks.
        /// </summary>
        ObservableCollection<LayerDisplayObject> TreeSelectedItems
        {
            get
            {
                return TreeViewRouteList.SelectedItems;
            }
        }
        #endregion

        /// <summary>
        /// Created in SetMessageReceiver and disposed in the finalizer. All canvas subscriptions of
        /// this view model go through it.
        /// </summary>
        CanvasDrawMessageReceiver canvasDrawMessageReceiver;

        #region Message receiver
        /// <summary>
        /// The parameter of ArrangeCommand. Each value maps to one of the four Arrange*Command
        /// properties, and any value outside the enum falls into the SendToBack branch.
        /// </summary>
        public enum ArrangeKind
        {
            BringToFront, BringForward, SendBackward, SendToBack,
        }

        /// <summary>
        /// Read through canvasViewModel on every access rather than cached, so it always returns
        /// the view model's current CanvasManager.
        /// </summary>
        ScanCanvas.Manager Manager
        {
            get
            {
                return this.canvasViewModel.CanvasManager;
            }
        }

        IMessageDialogService messageService;
        IGoogleAnalyticsService gaService;

        /// <summary>
        /// Registers one handler per canvas message type. Typed handlers use
        /// AddReceiverWithValidation, which is given the message class as well as the message type
        /// number.
        /// </summary>
        void SetMessageReceiver()
        {
            canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(Manager, this);

            // Add and remove messages arrive either singly or as same-group batches, and each form
            // has its own handler so that a batch reaches the tree in one call.
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_Add>(SCObjectAddMessageReceiver, (int)SCMessageType.SCObject_Add);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_Remove>(SCObjectRemoveMessageReceiver, (int)SCMessageType.SCObject_Remove);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectsInSameGroupMessage_Add>(SCObjectsAddMessageReceiver, (int)SCMessageType.SCObjectsInSameGroup_Add);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectsInSameGroupMessage_Remove>(SCObjectsRemoveMessageReceiver, (int)SCMessageType.SCObjectsInSameGroup_Remove);
            // The preview handler fills in msg.Result from the lock state of the selection. The
            // change handler only refreshes rows.
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_PreviewChangeProperty>(SCObjectPreviewChangePropertyMessageReceiver, (int)SCMessageType.SCObject_PreviewChangeProperty);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_ChangeProperty>(SCObjectChangePropertyMessageReceiver, (int)SCMessageType.SCObject_ChangeProperty);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectsInSameGroupMessage_ChangeProperty>(SCObjectsChangePropertyMessageReceiver, (int)SCMessageType.SCObjectsInSameGroup_ChangeProperty);
            // Two selection messages are handled differently. The library one asks the view to
            // refresh through ViewAction, and the ordinary one re-notifies the rows whose
            // selection changed.
            canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_ChangedByLibray>(SelectionChangeByLibraryMessageReceiver, (int)SCMessageType.Selection_ChangedByLibray);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_Changed>(SelectionChangeMessageReceiver, (int)SCMessageType.Selection_Changed);

            canvasDrawMessageReceiver.AddReceiverWithValidation<ClipboardMessage_Changed>(ClipboardMessageReceiver, (int)SCMessageType.Clipboard_Changed);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_CanLock>(SCObjectCanLockMessageReceiver, (int)SCMessageType.SCObject_CanLock);
            // Start and end messages bracket a rotate, stretch or move. A start message turns
            // thumbnail updates off on every row, and each end message turns them back on.
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_RotateStart>(ShapeRotateStartedMessageReceiver, (int)SCMessageType.SCObject_RotateStart);
            // Stretch-start and move-start share one untyped handler, registered without
            // validation, that takes SCMessageBase and ignores the message contents.
            canvasDrawMessageReceiver.AddReceiverWithoutValidation(ShapeTransformStartedMessageReceiver, new int[] { (int)SCMessageType.SCObject_StretchStart, (int)SCMessageType.ElementMode_MoveStart });
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_RotateEnd>(ShapeRotateEndedMessageReceiver, (int)SCMessageType.SCObject_RotateEnd);
            canvasDrawMessageReceiver.AddReceiverWithValidation<SCObjectMessage_StretchEnd>(ShapeResizeEndedMessageReceiver, (int)SCMessageType.SCObject_StretchEnd);
            canvasDrawMessageReceiver.AddReceiverWithValidation<ElementModeMessage_MoveEnd>(ShapeMoveEndedMessageReceiver, (int)SCMessageType.ElementMode_MoveEnd);
            // Ending element mode also restores thumbnail updates, so rows do not stay frozen when
            // the mode ends without a matching end message.
            canvasDrawMessageReceiver.AddReceiverWithValidation<ElementModeMessage_EndMode>(ElementEditingEndMessageReceiver, (int)SCMessageType.ElementMode_EndMode);
        }

        void ElementEditingEndMessageReceiver(ElementModeMessage_EndMode msg)
        {
            ShapeTransformEndedMessageReceiver(msg);
        }
        /// <summary>
        /// Records the angle-handle event, then behaves like any other transform start.
        /// </summary>
        void ShapeRotateStartedMessageReceiver(SCObjectMessage_RotateStart msg)
        {
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit, GoogleAnalyticsConsts.GAAction_AngleHandle, "");
            ShapeTransformStartedMessageReceiver(msg);
        }
        
        /// <summary>
        /// Walks every row, not just the selected ones, and clears ShouldUpdateThumbnail.
        /// UpdateLayerDisplayObject then skips those rows until an end handler sets the flag again.
        /// </summary>
        void ShapeTransformStartedMessageReceiver(ScanCanvas.Messages.SCMessageBase msg)
        {
            foreach(var layerViewModel in TreeViewRouteList.GetAllItemList())
            {
                // The cast throws InvalidCastException if an item in the list is not a
                // LayerDisplayObject.
                var objectViewModel = (LayerDisplayObject)layerViewModel;
                objectViewModel.ShouldUpdateThumbnail = false;
            }
        }
        void ShapeRotateEndedMessageReceiver(SCObjectMessage_RotateEnd msg)
        {
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Angle, "");
            ShapeTransformEndedMessageReceiver(msg);
        }

        /// <summary>
        /// Each end handler records its own analytics action before restoring thumbnails. Rotate,
        /// move and resize report the angle, X position and width actions respectively.
        /// </summary>
        void ShapeMoveEndedMessageReceiver(ElementModeMessage_MoveEnd msg)
        {
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_PositionX, "");

            ShapeTransformEndedMessageReceiver(msg);
        }

        void ShapeResizeEndedMessageReceiver(SCObjectMessage_StretchEnd msg)
        {
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_SizeWidth, "");

            ShapeTransformEndedMessageReceiver(msg);
        }

        /// <summary>
        /// Sets ShouldUpdateThumbnail back to true on all rows and raises ThumbnailPath, so each
        /// row refreshes its thumbnail once after the transform. The loop runs as a thread-pool
        /// task, so this handler returns before the rows have been refreshed.
        /// </summary>
        void ShapeTransformEndedMessageReceiver(SCMessageBase msg)
        {
            Task.Run(() =>
            {
                foreach(var layerViewModel in TreeViewRouteList.GetAllItemList())
                {
                    var objectViewModel = (LayerDisplayObject)layerViewModel;
                    objectViewModel.ShouldUpdateThumbnail = true;
                    objectViewModel.RaisePropertyChanged(() => objectViewModel.ThumbnailPath);
                }
            });
        }

        /// <summary>
        /// Always allows locking; this view model adds no condition of its own.
        /// </summary>
        void SCObjectCanLockMessageReceiver(SCObjectMessage_CanLock msg)
        {
            msg.Result = true;
        }

        /// <summary>
        /// Paste availability depends only on the clipboard (see CanActivateMenuPaste), so only
        /// that command is refreshed here.
        /// </summary>
        void ClipboardMessageReceiver(ScanCanvas.Messages.ClipboardMessage_Changed msg)
        {
            PasteCommand.RaiseCanExecuteChanged();
        }

        void SelectionChangeByLibraryMessageReceiver(SelectionMessage_ChangedByLibray msg)
        {
            // The null-conditional call makes this a no-op when ViewAction has not been set.
            this.TreeViewRouteList.ViewAction?.Invoke();
        }

        /// <summary>
        /// A selection made on the canvas is told to the rows whose selection changed, so the tree
        /// rebuilds its selected list and the commands follow it.
        /// </summary>
        void SelectionChangeMessageReceiver(SelectionMessage_Changed msg)
        {
            // selected is the selection computed now. TreeSelectedItems is the collection the tree
            // keeps, and the two are compared before any row is notified.
            var selected = TreeViewRouteList.GetSelectedItems();
            // The symmetric difference picks the rows that changed in either direction. Example:
            // old {A, B} and new {B, C} notify A and C; B is unchanged and is skipped. ToList
            // fixes the set before the first notification runs, so handlers that alter the
            // selection cannot change which rows are visited.
            foreach (var item in TreeSelectedItems.Except(selected).Union(selected.Except(TreeSelectedItems)).ToList())
            {
                item.RaisePropertyChanged(() => item.IsSelected);
            }
        }

        void SCObjectAddMessageReceiver(ScanCanvas.Messages.SCObjectMessage_Add msg)
        {
            // ShouldInsertItem drops duplicates and drops objects that are not going into a layer
            // or into a group that already has a row.
            if (ShouldInsertItem(msg))
            {
                this.InsertItem(msg);
            }
        }

        void SCObjectsAddMessageReceiver(ScanCanvas.Messages.SCObjectsInSameGroupMessage_Add msg)
        {
            // Batch adds go straight to InsertItems, which filters each message with
            // ShouldInsertItem itself.
            this.InsertItems(msg);
        }

		void SCObjectPreviewChangePropertyMessageReceiver(SCObjectMessage_PreviewChangeProperty msg)
        {
            // Only lock, ungroup and the two rhinestone delete operations are checked. Every other
            // operation leaves msg.Result as it was.
            switch (msg.Op)
            {
                case SCObjectMessage_PreviewChangeProperty.Operation.SCOPCP_Lock:
                case SCObjectMessage_PreviewChangeProperty.Operation.SCOPCP_Ungroup:
                case SCObjectMessage_PreviewChangeProperty.Operation.SCOPCP_RhinestoneAnyPartDelete:
                case SCObjectMessage_PreviewChangeProperty.Operation.SCOPCP_RhinestoneAllDelete:
                    // All runs over the canvas selection and is true only when no selected object
                    // is locked and no selected group holds a locked object. All stops at the
                    // first failure, so the error post and the selection refresh happen at most
                    // once per message. An empty selection gives true.
                    msg.Result = Manager.SelectionManager.Items.All(obj =>
					{
                        var result = !obj.Locked;
                        if (result && obj.IsGroup())
                        {
                            // A group that is not locked itself still fails when HasLockedObject
                            // reports a locked member.
                            result = !obj.AsGroup().HasLockedObject();
                        }
						if (!result)
						{
							// The dialog is posted to the UI context instead of being shown
							// inline. showingLockError keeps a second posted check from opening
							// another dialog while ShowError is still running.
							Manager.UIContext.BeginInvoke(() =>
							{
								if (this.showingLockError)
								{
									return;
								}
								this.showingLockError = true;
								messageService.ShowError(ErrorCode.E90002, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
								this.showingLockError = false;
							});
							// Runs right away, before the posted dialog executes.
							Manager.SelectionImpl.ForceUpdateSelection();
						}
						return result;
                    });
                    break;
            }
        }

        void SCObjectChangePropertyMessageReceiver(SCObjectMessage_ChangeProperty msg)
        {
            // Only these five operations refresh a row. Any other property change leaves the tree
            // untouched.
            if (   msg.Op == ChangePropOperation.SCOP_Lock
                || msg.Op == ChangePropOperation.SCOP_SetGroupType
                || msg.Op == ChangePropOperation.SCOP_SetIsFillPage
                || msg.Op == ChangePropOperation.SCOP_ST_SetCutDrawType
                || msg.Op == ChangePropOperation.SCOP_ST_SetIsPierce)
            {
                // The lookup may find no row, and UpdateLayerDisplayObject returns early on null.
                LayerDisplayObject layerDisplayObject = TreeViewRouteList.GetLayerObject<IScanCanvasObject>(msg.Param.SCObject);
                this.UpdateLayerDisplayObject(layerDisplayObject);
            }
        }

        void SCObjectsChangePropertyMessageReceiver(SCObjectsInSameGroupMessage_ChangeProperty msgs)
        {
            if (   msgs.Op == ChangePropOperation.SCOP_Lock
                || msgs.Op == ChangePropOperation.SCOP_SetGroupType
                || msgs.Op == ChangePropOperation.SCOP_SetIsFillPage
                || msgs.Op == ChangePropOperation.SCOP_ST_SetCutDrawType
                || msgs.Op == ChangePropOperation.SCOP_ST_SetIsPierce)
            {
                // The batch is for objects in the same group, so the children of the first
                // object's parent row serve as the search list for every message. If the first
                // object has no row or that row has no parent, the whole item list is searched
                // instead.
                IList<ITreeViewItemContext> hintList = TreeViewRouteList.GetLayerObject<IScanCanvasObject>(msgs.Param[0].Param.SCObject)?.Parent?.Children
                                                    ?? TreeViewRouteList.GetAllItemList();

                foreach (var msg in msgs.Param)
                {
                    // Each lookup uses the narrowed list. An object missing from that list gives
                    // null, which UpdateLayerDisplayObject ignores.
                    LayerDisplayObject layerDisplayObject = TreeViewRouteList.GetLayerObject<IScanCanvasObject>(hintList, msg.Param.SCObject);
                    this.UpdateLayerDisplayObject(layerDisplayObject);
                }
            }
        }

        void SCObjectRemoveMessageReceiver(ScanCanvas.Messages.SCObjectMessage_Remove msg)
        {
            if (ShouldRemoveItem(msg))
            {
                // The same row is removed first from the tree collection and then from
                // IMacTreeService.
                LayerDisplayObject layerDisplayObject = TreeViewRouteList.GetLayerObject<IScanCanvasObject>(msg.Param.SCObject);
                TreeViewRouteList.Remove(layerDisplayObject);
                Mvx.IoCProvider.Resolve<IMacTreeService>().Remove(layerDisplayObject);
            }

        }

        void SCObjectsRemoveMessageReceiver(ScanCanvas.Messages.SCObjectsInSameGroupMessage_Remove msgs)
        {
            // The item list is built once and reused for every lookup in the batch.
            var allItemList = this.TreeViewRouteList.GetAllItemList();
            // ShouldRemoveItem runs per message against the tree as it is before anything is
            // removed. Objects with no row are dropped by the null check, and the rest are removed
            // with one call to each tree.
            var removeItems = msgs.Param
                .Where(msg => ShouldRemoveItem(msg))
                .Select(msg => TreeViewRouteList.GetLayerObject<IScanCanvasObject>(allItemList, msg.Param.SCObject))
                .Where(o => o != null).ToList();
            TreeViewRouteList.Remove(removeItems);
            Mvx.IoCProvider.Resolve<IMacTreeService>().Remove(removeItems);

        }
        #endregion

        #region private method
        
        /// <summary>
        /// Checks run in this order: reject a duplicate Id, reject a missing container, accept a
        /// layer container, reject a non-group container, then accept only if the group already has
        /// a row. Example: adding object 7 into group 3 succeeds only when 3 is in the tree and 7
        /// is not.
        /// </summary>
        private bool ShouldInsertItem(ScanCanvas.Messages.SCObjectMessage_Add addMsg)
        {
            // Cast throws if an item does not implement IScanCanvasObjectOwner. The query is lazy,
            // so each Any below enumerates the item list again.
            var layerObjectList = this.TreeViewRouteList.GetAllItemList().Cast<IScanCanvasObjectOwner>();
            
            // LayerTreeCollectionに同じオブジェクトが存在してるか
            if (layerObjectList.Any(e => addMsg.Param.SCObject.Id == e.ScanCanvasObject.Id))
            {
                return false;
            }

            if (addMsg.Param.TargetContainer == null)
            {
                return false;
            }

            if (addMsg.Param.TargetContainer is ILayer)
            {
                return true;
            }

            if (!(addMsg.Param.TargetContainer is IGroup group))
            {
                return false;
            }

            // An object added into a group that has no row is left out here. It appears later when
            // that group's row is built, because CreateLayerDisplayObject creates rows for all
            // group members.
            if (layerObjectList.Any(e => group.Id == e.ScanCanvasObject.Id))
            {
                 return true;
            }            

            return false;
        } 

        /// <summary>
        /// A remove is mirrored only when a row with the same Id exists, so remove messages for
        /// objects that were never shown are ignored, and only when the object is not already in
        /// another container, whose row it keeps.
        /// </summary>
        private bool ShouldRemoveItem(ScanCanvas.Messages.SCObjectMessage_Remove removeMsg)
        {
            // Lazy query, as in ShouldInsertItem; it is enumerated by the Any check.
            var layerObjectList = this.TreeViewRouteList.GetAllItemList().Cast<IScanCanvasObjectOwner>();
            
            // LayerTreeCollectionに削除対象オブジェクトが存在してるか
            if (!layerObjectList.Any(e => removeMsg.Param.SCObject.Id == e.ScanCanvasObject.Id))
            {
                return false;
            }

            // FindContainer reports where the object is now. Example: an object moved from group A
            // to group B sends a remove with TargetContainer A while FindContainer returns B, so
            // false is returned and the row stays.
            var container = Manager.FindContainer(removeMsg.Param.SCObject);
            return container == null || container == removeMsg.Param.TargetContainer;
        } 

        /// <summary>
        /// Skips missing rows and rows whose thumbnails are paused by a running transform. A row
        /// whose canvas object is not selected leaves edit mode, and then all of the row's
        /// properties are re-raised.
        /// </summary>
        private void UpdateLayerDisplayObject(LayerDisplayObject layerDisplayObject)
        {
            if (layerDisplayObject == null || !layerDisplayObject.ShouldUpdateThumbnail)
            {
                return;
            }
            
            if (!layerDisplayObject.ScanCanvasObject.Selected)
            {
                layerDisplayObject.IsEditing = false;
            }
            
            layerDisplayObject.RaiseAllPropertiesChanged();
        }
     
        /// <summary>
        /// Uses the message's Target as an anchor. With no anchor, or no row for it, the new row
        /// goes at the Top of the container's row; otherwise it goes directly after or before the
        /// anchor, as IsInsertAfter says. Each insert is applied to TreeViewRouteList first and
        /// then to IMacTreeService with the same arguments.
        /// </summary>
        private void InsertItem(ScanCanvas.Messages.SCObjectMessage_Add addMsg)
        {
            // Looked up even when Target is null; the check below covers both cases.
            LayerDisplayObject layerObject = TreeViewRouteList.GetLayerObject<IScanCanvasObject>(addMsg.Param.Target);
            
            if (addMsg.Param.Target == null || layerObject == null)
            {
                LayerDisplayObject newLayerObject = CreateLayerDisplayObject(addMsg.Param.SCObject);
                // Null when the target container has no row in the tree, and passed to AddChild as
                // null in that case.
                LayerDisplayObject newParentObject = TreeViewRouteList.GetLayerObject<IBaseSCObjectContainer>(addMsg.Param.TargetContainer);
                ItemInsertionPoint pos = ItemInsertionPoint.Top;

                TreeViewRouteList.AddChild(newLayerObject, newParentObject, pos);
                Mvx.IoCProvider.Resolve<IMacTreeService>().AddChild(newLayerObject, newParentObject, pos);

                return;
            }

            LayerDisplayObject newSiblingObject = CreateLayerDisplayObject(addMsg.Param.SCObject);
            // newPos is passed to the service call, and the tree call on the next line computes
            // the same value inline.
            ItemInsertionPosition newPos = addMsg.Param.IsInsertAfter ? ItemInsertionPosition.After : ItemInsertionPosition.Before;

            TreeViewRouteList.AddSibling(newSiblingObject, layerObject, addMsg.Param.IsInsertAfter ? ItemInsertionPosition.After : ItemInsertionPosition.Before);
            Mvx.IoCProvider.Resolve<IMacTreeService>().AddSibling(newSiblingObject, layerObject, newPos);
        }

        /// <summary>
        /// The whole batch is placed using the anchor and position of the first message only; the
        /// other messages' Target and IsInsertAfter are never read. Messages that fail
        /// ShouldInsertItem are dropped, and the rest are added in one call.
        /// </summary>
        private void InsertItems(ScanCanvas.Messages.SCObjectsInSameGroupMessage_Add addMsgs)
        {
            // First throws InvalidOperationException on an empty batch.
            var firstMsg = addMsgs.Param.First();
            LayerDisplayObject layerObject = TreeViewRouteList.GetLayerObject<IScanCanvasObject>(firstMsg.Param.Target);
            // ShouldInsertItem and CreateLayerDisplayObject run message by message while ToList
            // enumerates, before the batch is attached anywhere.
            var newLayerObjects = addMsgs.Param.Where(msg => ShouldInsertItem(msg))
                                               .Select(msg => CreateLayerDisplayObject(msg.Param.SCObject))
                                               .ToList();

            if (firstMsg.Param.Target == null || layerObject == null)
            {
                LayerDisplayObject newParentLayerObject = TreeViewRouteList.GetLayerObject<IBaseSCObjectContainer>(firstMsg.Param.TargetContainer);
                ItemInsertionPoint pos = ItemInsertionPoint.Top;
                TreeViewRouteList.AddChildren(newLayerObjects, newParentLayerObject, pos);
                Mvx.IoCProvider.Resolve<IMacTreeService>().AddChildren(newLayerObjects, newParentLayerObject, pos);

                return;
            }

            ItemInsertionPosition newPos = firstMsg.Param.IsInsertAfter ? ItemInsertionPosition.After : ItemInsertionPosition.Before;
            TreeViewRouteList.AddSiblings(newLayerObjects, layerObject, newPos);
            Mvx.IoCProvider.Resolve<IMacTreeService>().AddSiblings(newLayerObjects, layerObject, newPos);
        }

        /// <summary>
        /// Builds a row for one object. For a group it recurses into the items, so the whole
        /// subtree exists before the row is attached. Group rows get LayerTypes.Attach when the
        /// group IsAsset and Group otherwise; all other objects get LayerTypes.Object.
        /// </summary>
        private LayerDisplayObject CreateLayerDisplayObject(IScanCanvasObject scanCanvasObject)
        {
            // The main menu and the group menu are shared instances built once, while each row
            // gets its own newly built attribute menu.
            ObservableCollectionEx<IContextMenuItemContext> tempContextMenuItemCollection = this.contextMenuItemCollection;
            ObservableCollection<IContextMenuItemContext> tempAttributeContextMenuItemCollection = GetAttributeContextMenuItemCollection();
            ObservableCollection<IContextMenuItemContext> tempGroupContextMenuItemCollection = groupContextMenuItemCollection;

            if (scanCanvasObject.IsGroup())
            {
                IGroup group = scanCanvasObject.AsGroup();
                LayerTypes layerType = group.IsAsset ? LayerTypes.Attach : LayerTypes.Group;
                LayerDisplayObject ret = new LayerDisplayObject(
                    scanCanvasObject, 
                    layerType,
                    DropAction,
                    tempContextMenuItemCollection,
                    tempAttributeContextMenuItemCollection,
                    tempGroupContextMenuItemCollection,
                    CanDrop,
                    null
                );
                // Child rows are built in item order and added at End under the new row. Nested
                // groups take the same path, so depth follows the canvas structure.
                var childLayers = group.Items.Items.Select(item =>
                {
                    return CreateLayerDisplayObject(item);
                }).ToList();
                TreeViewRouteList.AddChildren(childLayers, ret, ItemInsertionPoint.End);
                return ret;
            }

            {
                LayerDisplayObject ret = new LayerDisplayObject(
                    scanCanvasObject,
                    LayerTypes.Object,
                    DropAction,
                    tempContextMenuItemCollection,
                    tempAttributeContextMenuItemCollection,
                    tempGroupContextMenuItemCollection,
                    CanDrop,
                    null
                );
                return ret;
            }
        }

        /// <summary>
        /// A drop target is accepted only if every selected row may be dropped on it. With nothing
        /// selected the loop does not run and the result is true.
        /// </summary>
        private bool CanDrop(LayerDisplayObject dstItem)
        {
            foreach (var item in TreeSelectedItems)
            {
                if (!dstItem.CanDrop(dstItem, item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records the drag-drop action, then lets the tree collection move the rows inside the
        /// same ExpandedKeeper(…, false) scope used by grouping and arranging.
        /// </summary>
        private void DropAction(ITreeViewItemContext orgItem, ITreeViewItemContext dstItem)
        {
            gaService.TrackEvent(
                GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers, GoogleAnalyticsConsts.GAAction_DragDrop, "");

            using (new ExpandedKeeper(this.TreeViewRouteList, false))
            {
                this.TreeViewRouteList.DropAction(orgItem, dstItem);
            }
        }

        /// <summary>
        /// Refreshes CanExecute on each listed command, then rebuilds the shared context menu and
        /// hands it to the canvas view model. The rebuild picks up the current UngroupTitle.
        /// </summary>
        private void RaiseCommandCanExecuteChanged()
        {
            this.CopyCommand.RaiseCanExecuteChanged();
            this.CutCommand.RaiseCanExecuteChanged();
            this.DuplicateCommand.RaiseCanExecuteChanged();
            this.FillPageCommand.RaiseCanExecuteChanged();
            this.DeleteCommand.RaiseCanExecuteChanged();
            this.GroupCommand.RaiseCanExecuteChanged();
            this.PasteCommand.RaiseCanExecuteChanged();
            this.ImageTraceCommand.RaiseCanExecuteChanged();
            this.PathFittingCommand.RaiseCanExecuteChanged();
            this.ConvertToShapeCommand.RaiseCanExecuteChanged();
            this.SelectAllCommand.RaiseCanExecuteChanged();
            this.SelectionClearCommand.RaiseCanExecuteChanged();
            this.ShowSelectedLayerCommand.RaiseCanExecuteChanged();
            this.HideSelectedLayerCommand.RaiseCanExecuteChanged();
            this.LockSelectedLayerCommand.RaiseCanExecuteChanged();
            this.UngroupCommand.RaiseCanExecuteChanged();
            this.AttachCommand.RaiseCanExecuteChanged();
            this.UnattachCommand.RaiseCanExecuteChanged();
            this.ArrangeBringToFrontCommand.RaiseCanExecuteChanged();
            this.ArrangeBringForwardCommand.RaiseCanExecuteChanged();
            this.ArrangeSendBackwardCommand.RaiseCanExecuteChanged();
            this.ArrangeSendToBackCommand.RaiseCanExecuteChanged();
            this.ArrangeCommand.RaiseCanExecuteChanged();

            // Cleared and refilled rather than replaced, because every row built by
            // CreateLayerDisplayObject holds this same instance.
            this.contextMenuItemCollection.Clear();
            this.contextMenuItemCollection.AddRange(GetContextMenuItemCollection());

            this.canvasViewModel.ContextMenuItemCollection = this.contextMenuItemCollection;
        }
        #endregion

        #region commands

        /// <summary>
        /// Created on first access and cached in groupCommand. The menu entry is enabled by
        /// CanActivateMenuGroup, but the depth check CanExecuteGroup runs only on execution and
        /// shows an error instead of grouping when it fails.
        /// </summary>
        public PropertyBindableCommand GroupCommand
        {
            get
            {
                return this.groupCommand ?? (this.groupCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                        GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextGroupUngroup, GoogleAnalyticsConsts.GALabel_Group);

                        if (this.CanExecuteGroup() == false)
                        {
                            messageService.ShowError(ErrorCode.E90003, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                            return;
                        }

                        // Grouping runs inside both scopes, which are disposed in reverse order:
                        // the history scope first.
                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.GroupImpl.Grouping();
                        }
                    },
                    () =>this.CanActivateMenuGroup()
                ));
            }
        }

        /// <summary>
        /// Differs from GroupCommand in its enable check, in having no analytics event, and in the
        /// arguments passed to Grouping. The depth check is CanExecuteAttach.
        /// </summary>
        public PropertyBindableCommand AttachCommand
        {
            get
            {
                return this.attachCommand ?? (this.attachCommand = new PropertyBindableCommand(
                    () =>
                    {
                        if (this.CanExecuteAttach() == false)
                        {
                            messageService.ShowError(ErrorCode.E90003, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                            return;
                        }

                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.GroupImpl.Grouping("", true);
                        }

                    },
                    () =>this.CanActivateMenuAttach()
                ));
            }
        }

        /// <summary>
        /// Unlike the grouping commands it passes true to ExpandedKeeper. It is enabled only when
        /// every selected row is a Group row.
        /// </summary>
        public PropertyBindableCommand UngroupCommand
        {
            get
            {
                return this.ungroupCommand ?? (this.ungroupCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main,
                            GoogleAnalyticsConsts.GAAction_ContextGroupUngroup,
                            GoogleAnalyticsConsts.GAAction_Group_Ungroup);

                        using (new ExpandedKeeper(this.TreeViewRouteList, true))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.GroupImpl.Ungrouping();
                        }
                    },
                    () =>this.CanActivateMenuUngroup()
                ));
            }
        }

        /// <summary>
        /// Runs the same Ungrouping as UngroupCommand; only the enable check differs, which
        /// requires every selected row to be an Attach row.
        /// </summary>
        public PropertyBindableCommand UnattachCommand
        {
            get
            {
                return this.unattachCommand ?? (this.unattachCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new ExpandedKeeper(this.TreeViewRouteList, true))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.GroupImpl.Ungrouping();
                        }
                    },
                    () =>this.CanActivateMenuDeAttach()
                ));
            }
        }

        /// <summary>
        /// Enabled whenever the tree selection is not empty. The false argument to IsSelectionEmpty
        /// is shared by all such commands except ArrangeCommand, which passes true.
        /// </summary>
        public PropertyBindableCommand CutCommand
        {
            get
            {
                return this.cutCommand ?? (this.cutCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextCut, "");

                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.Clipboard.Cut();
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Enabled by a non-empty clipboard, but IsPasteAvailable is checked again on execution;
        /// when it fails an error is shown and nothing is pasted.
        /// </summary>
        public PropertyBindableCommand PasteCommand
        {
            get
            {
                return this.pasteCommand ?? (this.pasteCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextPaste, "");

                        if (this.TreeViewRouteList.IsPasteAvailable(4))
                        {
                            Manager.Clipboard.Paste();
                        }
                        else
                        {
                            messageService.ShowError(ErrorCode.E90003, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                        }
                    },
                    () =>this.CanActivateMenuPaste()
                ));
            }
        }
        /// <summary>
        /// Switches from the rhinestone input tool to the select tool first, then selects
        /// everything. Always enabled.
        /// </summary>
        public PropertyBindableCommand SelectAllCommand
        {
            get
            {
                return this.selectAllCommand ?? (this.selectAllCommand = new PropertyBindableCommand(
                    () =>
                    {
                        if (Manager?.ToolManager?.Current is ScanCanvas.Rhinestone.ToolInputRhinestone)
                        {
                            Manager.ToolManager.ChangeTool<ToolSelect>();
                        }
                        Manager.SelectionImpl.SelectAll();
                    },
                    () =>true
                ));
            }
        }
        public PropertyBindableCommand SelectionClearCommand
        {
            get
            {
                return this.selectionClearCommand ?? (this.selectionClearCommand = new PropertyBindableCommand(
                    () =>
                    {
                        Manager.SelectionImpl.ClearSelection();
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Unlike Cut, Copy runs without a HistoryProhibitManager scope.
        /// </summary>
        public PropertyBindableCommand CopyCommand
        {
            get
            {
                return this.copyCommand ?? (this.copyCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextCopy, "");

                        Manager.Clipboard.Copy();
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        public PropertyBindableCommand DuplicateCommand
        {
            get
            {
                return this.duplicateCommand ?? (this.duplicateCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextDuplicate, "");

                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.Clipboard.Duplicate();
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Removes the canvas selection through SCObjectImpl; no row is touched directly here.
        /// </summary>
        public PropertyBindableCommand DeleteCommand
        {
            get
            {
                return this.deleteCommand ?? (this.deleteCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextDelete, "");

                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.SCObjectImpl.Remove();
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Sets Visible on each selected row's object one at a time, all within a single
        /// HistoryProhibitManager scope.
        /// </summary>
        public PropertyBindableCommand ShowSelectedLayerCommand
        {
            get
            {
                return this.showSelectedLayerCommand ?? (this.showSelectedLayerCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            foreach (var item in TreeSelectedItems)
                            {
                                item.ScanCanvasObject.Visible = true;
                            }
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Same as ShowSelectedLayerCommand, with Visible set to false.
        /// </summary>
        public PropertyBindableCommand HideSelectedLayerCommand
        {
            get
            {
                return this.hideSelectedLayerCommand ?? (this.hideSelectedLayerCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            foreach (var item in TreeSelectedItems)
                            {
                                item.ScanCanvasObject.Visible = false;
                            }
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Passes all selected objects in one SetLock call instead of looping.
        /// </summary>
        public PropertyBindableCommand LockSelectedLayerCommand
        {
            get
            {
                return this.lockSelectedLayerCommand ?? (this.lockSelectedLayerCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.SCObjectImpl.SetLock(TreeSelectedItems.Select(item => item.ScanCanvasObject), true);
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        /// <summary>
        /// Unlocks the object of every row in the tree, selected or not. Always enabled.
        /// </summary>
        public PropertyBindableCommand UnlockAllLayerCommand
        {
            get
            {
                return this.unlockAllLayerCommand ?? (this.unlockAllLayerCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
							Manager.SCObjectImpl.SetLock(TreeViewRouteList.GetAllItemList().Select(item => ((LayerDisplayObject)item).ScanCanvasObject), false);
                        }
                    },
                    () =>true
                ));
            }
        }

        /// <summary>
        /// Records the chosen arrange action, then runs the matching sub-command's Execute. Each
        /// sub-command opens its own history scope inside this one.
        /// </summary>
        public PropertyBindableCommand<ArrangeKind> ArrangeCommand
        {
            get
            {
                return this.arrangeCommand ?? (this.arrangeCommand = new PropertyBindableCommand<ArrangeKind>(
                    (kind) =>
                    {
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            switch (kind)
                            {
                                case ArrangeKind.BringToFront:
                                    gaService.TrackEvent(
                                        GoogleAnalyticsConsts.GACategory_PC_Main,
                                        GoogleAnalyticsConsts.GAAction_ContextArrange,
                                        GoogleAnalyticsConsts.GALabel_BringToFront);
                                    ArrangeBringToFrontCommand.Execute();
                                    break;

                                case ArrangeKind.BringForward:
                                    gaService.TrackEvent(
                                        GoogleAnalyticsConsts.GACategory_PC_Main,
                                        GoogleAnalyticsConsts.GAAction_ContextArrange,
                                        GoogleAnalyticsConsts.GALabel_BringForward);
                                    ArrangeBringForwardCommand.Execute();
                                    break;

                                case ArrangeKind.SendBackward:
                                    gaService.TrackEvent(
                                        GoogleAnalyticsConsts.GACategory_PC_Main,
                                        GoogleAnalyticsConsts.GAAction_ContextArrange,
                                        GoogleAnalyticsConsts.GALabel_SendBackward);
                                    ArrangeSendBackwardCommand.Execute();
                                    break;

                                case ArrangeKind.SendToBack:
                                // default shares the SendToBack branch, so an undefined
                                // ArrangeKind value sends the selection to the back.
                                default:
                                    gaService.TrackEvent(
                                        GoogleAnalyticsConsts.GACategory_PC_Main,
                                        GoogleAnalyticsConsts.GAAction_ContextArrange,
                                        GoogleAnalyticsConsts.GALabel_SendToBack);
                                    ArrangeSendToBackCommand.Execute();
                                    break;
                            }
                        }
                    },
                    (kind) =>!this.TreeViewRouteList.IsSelectionEmpty(true) && !(this.TreeViewRouteList.SelectedItems[0].ScanCanvasObject.Parent is SpecialGroup)
                ));
            }
        }

        /// <summary>
        /// Its CanExecute reads the arrangeCommand field, not the ArrangeCommand property, so that
        /// property must have been read first. The constructor does this when
        /// GetContextMenuItemCollection builds the Arrange entry before its children.
        /// </summary>
        public PropertyBindableCommand ArrangeBringToFrontCommand
        {
            get
            {
                return this.arrangeBringToFrontCommand ?? (this.arrangeBringToFrontCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.ObjectZIndexImpl.BringToFront();
                        }
                    },
                    () => arrangeCommand.CanExecute(ArrangeKind.BringToFront)
                ));
            }
        }

        public PropertyBindableCommand ArrangeBringForwardCommand
        {
            get
            {
                return this.arrangeBringForwardCommand ?? (this.arrangeBringForwardCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.ObjectZIndexImpl.MoveUp();
                        }
                    },
                    () => arrangeCommand.CanExecute(ArrangeKind.BringForward)
                ));
            }
        }

        public PropertyBindableCommand ArrangeSendBackwardCommand
        {
            get
            {
                return this.arrangeSendBackwardCommand ?? (this.arrangeSendBackwardCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.ObjectZIndexImpl.MoveDown();
                        }
                    },
                    () => arrangeCommand.CanExecute(ArrangeKind.SendBackward)
                ));
            }
        }

        public PropertyBindableCommand ArrangeSendToBackCommand
        {
            get
            {
                return this.arrangeSendToBackCommand ?? (this.arrangeSendToBackCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.ObjectZIndexImpl.SendToBack();
                        }
                    },
                    () => arrangeCommand.CanExecute(ArrangeKind.SendToBack)
                ));
            }
        }


        /// <summary>
        /// Takes the first selected row. When the command is enabled, CanActivateMenuImageTrace has
        /// confirmed exactly one selected free-form image.
        /// </summary>
        public PropertyBindableCommand ImageTraceCommand
        {
            get
            {
                return this.imageTraceCommand ?? (this.imageTraceCommand = new PropertyBindableCommand(
                    () =>
                    {
                        var obj=TreeSelectedItems[0].ScanCanvasObject.AsFreeForm();
                        Mvx.IoCProvider.Resolve<IBaseDialogService>().ShowImageTraceDialog(
                            obj,canvasViewModel);
                    },
                    () =>this.CanActivateMenuImageTrace()
                ));
            }
        }

        /// <summary>
        /// Enabled while the tree reports a selected text object. Conversion runs inside
        /// ExpandedKeeper(false) and a history scope.
        /// </summary>
        public PropertyBindableCommand ConvertToShapeCommand
        {
            get
            {
                return this.convertToShapeCommand ?? (this.convertToShapeCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextConvertToPath, "");

                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            Manager.TextObjectImpl.ConvertToShape();
                        }
                    },
                    () => this.TreeViewRouteList.IsTextSelected()
                ));
            }
        }

        /// <summary>
        /// Enabled only for exactly two free-form rows in a groupable selection, one a non-pierce
        /// text object and one a normal object. On execution the group depth check must still pass
        /// before fitting.
        /// </summary>
        public PropertyBindableCommand PathFittingCommand
        {
            get
            {
                return this.pathFittingCommand ?? (this.pathFittingCommand = new PropertyBindableCommand(
                    () =>
                    {
                        gaService.TrackEvent(
                            GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ContextFitText, "");

                        if (this.CanExecuteGroup() == false)
                        {
                            messageService.ShowError(ErrorCode.E90003, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                            return;
                        }

                        using (new ExpandedKeeper(this.TreeViewRouteList, false))
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            // SingleValue is given the text predicate here and its negation below,
                            // which splits the selected pair into the text object and the shape.
                            IFreeForm textFreeForm = 
                                this.TreeSelectedItems.Select(o => o.ScanCanvasObject as IFreeForm)
                                                        .SingleValue(f => f.IsTextObject);
                            IFreeForm shapeFreeForm =
                                this.TreeSelectedItems.Select(o => o.ScanCanvasObject as IFreeForm)
                                                        .SingleValue(f => !f.IsTextObject);

                            Manager.TextObjectImpl.CreatePathFitting(textFreeForm, shapeFreeForm);
                        }
                    },
                    () => this.CanActivateMenuGroup() && this.TreeSelectedItems.Count == 2
                            && this.TreeSelectedItems.All(o => o.ScanCanvasObject.IsFreeForm())
                            && this.TreeSelectedItems.Any(o => o.ScanCanvasObject.AsFreeForm().IsTextObject && !o.ScanCanvasObject.AsFreeForm().IsPierce)
                            && this.TreeSelectedItems.Any(o => o.ScanCanvasObject.AsFreeForm().IsNormalObject)
                ));
            }
        }

        /// <summary>
        /// Enabled when the selection is not empty.
        /// </summary>
        public PropertyBindableCommand FillPageCommand
        {
            get
            {
                return this.fillPageCommand ?? (this.fillPageCommand = new PropertyBindableCommand(
                    () =>
                    {
                        using (new HistoryProhibitManager(Manager.HistoryManager))
                        {
                            // FillPage is called with fixed arguments. A false result shows an
                            // error, still inside the history scope.
                            if (Manager.Clipboard.FillPage(600, 400) == false)
                            {
                                messageService.ShowError(ErrorCode.E96001, GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers);
                            }
                        }
                    },
                    () =>!this.TreeViewRouteList.IsSelectionEmpty(false)
                ));
            }
        }

        #region context menu item propertis
        /// <summary>
        /// Builds a new menu on each call: clipboard items, delete, grouping, path fitting, shape
        /// conversion and an Arrange submenu, separated by parameterless ContextMenuItem entries.
        /// Reading the command properties here creates each command on first use.
        /// </summary>
        public ObservableCollectionEx<IContextMenuItemContext> GetContextMenuItemCollection()
        {
            ObservableCollectionEx<IContextMenuItemContext> contextMenuItemCollection = new ObservableCollectionEx<IContextMenuItemContext>();

            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_CUT, CutCommand));
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_COPY, CopyCommand));
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_PASTE, PasteCommand));
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_DUPLICATE, DuplicateCommand));
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_FILL_PAGE, FillPageCommand));
            contextMenuItemCollection.Add(new ContextMenuItem());
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_DELETE, DeleteCommand));
            contextMenuItemCollection.Add(new ContextMenuItem());
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_ITEM_GROUP, GroupCommand));

            // UngroupTitle is read when the menu is built, so the label matches the selection at
            // the last rebuild.
            contextMenuItemCollection.Add(new ContextMenuItem(UngroupTitle, UngroupCommand));
            contextMenuItemCollection.Add(new ContextMenuItem());
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_FIT_TO_PATH, PathFittingCommand));
            contextMenuItemCollection.Add(new ContextMenuItem());
            contextMenuItemCollection.Add(new ContextMenuItem(Resources.MENU_CONVERT_TO_SHAPES, ConvertToShapeCommand));
            contextMenuItemCollection.Add(new ContextMenuItem());

            ContextMenuItem arrange = new ContextMenuItem(Resources.MENU_ARRANGE, ArrangeCommand);
            arrange.Children.Add(new ContextMenuItem(Resources.MENU_ARRANGE_BRING_TO_FRONT, ArrangeBringToFrontCommand));
            arrange.Children.Add(new ContextMenuItem(Resources.MENU_ARRANGE_BRING_FORWARD, ArrangeBringForwardCommand));
            arrange.Children.Add(new ContextMenuItem(Resources.MENU_ARRANGE_SEND_BACKWARD, ArrangeSendBackwardCommand));
            arrange.Children.Add(new ContextMenuItem(Resources.MENU_ARRANGE_SEND_TO_BACK, ArrangeSendToBackCommand));
            contextMenuItemCollection.Add(arrange);
            return contextMenuItemCollection;
        }

        /// <summary>
        /// The release-from-path label is used only when every selected object IsPathFitting.
        /// Example: two path-fitting groups give MENU_RELEASE_TEXT_FROM_PATH, while one of them
        /// plus a plain group gives MENU_ITEM_UNGROUP.
        /// </summary>
        public string UngroupTitle
        {
            get
            {
                // Needed because All is true on an empty sequence and would otherwise choose the
                // path label.
                if (TreeSelectedItems.Count == 0)
                {
                    return Resources.MENU_ITEM_UNGROUP;
                }
                else if (TreeSelectedItems.All(item => item.ScanCanvasObject.IsPathFitting))
                {
                    return Resources.MENU_RELEASE_TEXT_FROM_PATH;
                }
                else
                {
                    return Resources.MENU_ITEM_UNGROUP;
                }
            }
        }
        #region attribute
        /// <summary>
        /// Adds one entry per cut/draw type from CutDrawTypeDisplayObjectCreator. Each entry's
        /// command acts on the row it is invoked for, and the entry counts as checked when that
        /// row's free-form already has the entry's type.
        /// </summary>
        private ObservableCollection<IContextMenuItemContext> GetAttributeContextMenuItemCollection()
        {
            ObservableCollection<IContextMenuItemContext> attributeContextMenuItemCollection = new ObservableCollection<IContextMenuItemContext>();

            foreach (var item in new CutDrawTypeDisplayObjectCreator().CreatePropertyObservableCollection())
            {
                attributeContextMenuItemCollection.Add(
                    new AttributeContextMenuItem(
                        item.DisplayName, 
                        new PropertyBindableCommand<LayerDisplayObject>(param =>
                            {
                                var objCore = param.ScanCanvasObject;

                                // Nothing happens for objects that are not free-form, or when the
                                // type is already set.
                                if (objCore.IsFreeForm() && objCore.AsFreeForm().LineProp.CutDraw != item.ModelValue)
                                {
                                    if (objCore.Locked)
                                    {
                                        messageService.ShowError(ErrorCode.E90002);
                                        return;
                                    }
                                    
                                    // Perforating is refused for rhinestone free-forms, for
                                    // objects whose parent row holds an order-made rhinestone
                                    // group, and for path-fitting objects. Each case shows its own
                                    // error.
                                    if (item.ModelValue == CutDrawType.Perforating)
                                    {
                                        // && binds tighter than ||, so this reads: rhinestone
                                        // free-form, OR (parent row is a LayerDisplayObject AND
                                        // its object is an order-made rhinestone group).
                                        if (objCore is ScanCanvas.Rhinestone.RhinestoneFreeForm
                                            || param.Parent is LayerDisplayObject o
                                            && o.ScanCanvasObject is ScanCanvas.Rhinestone.OrderMadeRhinestoneGroup)
                                        {
                                            messageService.ShowError(ErrorCode.E95002);
                                            return;
                                        }
                                        if (objCore.IsPathFitting)
                                        {
                                            messageService.ShowError(ErrorCode.E90004);
                                            return;
                                        }
                                    }
                                    // The history scope comes from the object's own Manager, not
                                    // from this view model's Manager property.
                                    using (new HistoryProhibitManager(objCore.Manager.HistoryManager))
                                    {
                                        objCore.AsFreeForm().SetLineCutDraw(item.ModelValue);
                                    }
                                }
                            }, param => { return true; }),
                            param => param.ScanCanvasObject.IsFreeForm() && param.ScanCanvasObject.AsFreeForm().LineProp.CutDraw == item.ModelValue
                        )
                    );
            }
            return attributeContextMenuItemCollection;
        }

        /// <summary>
        /// Replaces each row's attribute menu with a newly built one, so no two rows share an
        /// attribute menu after this call.
        /// </summary>
        public void UpdateAttributeContextMenuItemCollection()
        {
            foreach (var item in this.TreeViewRouteList.GetAllItemList().OfType<LayerDisplayObject>())
            {
                item.AttributeContextMenuItemCollection = GetAttributeContextMenuItemCollection();
            }
        }
        #endregion
        #endregion
        #region group
        /// <summary>
        /// Adds one entry per group type. Attach or Group sets both the canvas group's IsAsset and
        /// the row's LayerType, matching how CreateLayerDisplayObject derives LayerType from
        /// IsAsset. Any other group type value changes nothing.
        /// </summary>
        private ObservableCollection<IContextMenuItemContext> GetGroupContextMenuItemCollection()
        {

            ObservableCollection<IContextMenuItemContext> groupContextMenuItemCollection = new ObservableCollection<IContextMenuItemContext>();

            foreach (var item in new GroupTypeDisplayObjectCreator().CreatePropertyObservableCollection())
            {
                groupContextMenuItemCollection.Add(new ContextMenuItem(item.DisplayName, new PropertyBindableCommand<LayerDisplayObject>(param =>
                {
                    // The pattern match skips the change when AsGroup does not yield an IGroup.
                    if(param.ScanCanvasObject.AsGroup() is IGroup group)
                    {
                        if(item.ModelValue == DisplayObjects.GroupType.Attach)
                        {
                            group.IsAsset = true;
                            param.LayerType = LayerTypes.Attach;
                        }
                        else if(item.ModelValue == DisplayObjects.GroupType.Group)
                        {
                            group.IsAsset = false;
                            param.LayerType = LayerTypes.Group;
                        }
                    }
                },
                param =>
                {
                    return true;
                }))); 
            }

            return groupContextMenuItemCollection;
        }
        #endregion
        /// <summary>
        /// Needs at least two selected rows. Only the first row's parent is checked: selecting all
        /// of its children disables the entry. Example: 3 of 3 children selected gives false, 2 of
        /// 3 gives true. Rows with no parent always pass.
        /// </summary>
        bool CanActivateMenuGroup()
        {
            if (TreeSelectedItems.Count < 2)
            {
                return false;
            }

            var parent = TreeSelectedItems.FirstOrDefault()?.Parent;
            if (parent == null)
            {
                return true;
            }

            if (parent.Children.Count == TreeSelectedItems.Count)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Collects the selected rows and all their descendants, finds the deepest one, and refuses
        /// when one more level would exceed MAX_LAYER_DEPTH. For a limit of 5, a deepest Hierarchy
        /// of 4 gives 5 and passes, while 5 gives 6 and fails.
        /// </summary>
        public bool CanExecuteGroup()
        {
            List<ITreeViewItemContext> itemList = new List<ITreeViewItemContext>();

            foreach (LayerDisplayObject selectedItem in TreeSelectedItems)
            {
                itemList.Add(selectedItem);
                itemList.AddRange(TreeViewRouteList.GetAllItemList(selectedItem));
            }

            if (TreeViewRouteList.GetMostDeepHierarchyItem(itemList).Hierarchy + 1 > LayerDisplayObject.MAX_LAYER_DEPTH)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// False on an empty selection. Otherwise every selected row must be a Group row, so a
        /// single Attach or Object row disables the command.
        /// </summary>
        bool CanActivateMenuUngroup()
        {
            if (TreeSelectedItems.Count == 0)
            {
                return false;
            }

            foreach (LayerDisplayObject item in TreeSelectedItems)
            {
                if (item.LayerType != LayerTypes.Group)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only counts rows. Depth is left to CanExecuteAttach, which runs on execution.
        /// </summary>
        bool CanActivateMenuAttach()
        {
            if (TreeSelectedItems.Count < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same depth rule as CanExecuteGroup, applied to the selection and its descendants.
        /// </summary>
        public bool CanExecuteAttach()
        {
            List<ITreeViewItemContext> itemList = new List<ITreeViewItemContext>();

            foreach (LayerDisplayObject selectedItem in TreeSelectedItems)
            {
                itemList.Add(selectedItem);
                itemList.AddRange(TreeViewRouteList.GetAllItemList(selectedItem));
            }

            if (TreeViewRouteList.GetMostDeepHierarchyItem(itemList).Hierarchy + 1 > LayerDisplayObject.MAX_LAYER_DEPTH)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// False on an empty selection. Otherwise every selected row must be an Attach row.
        /// </summary>
        bool CanActivateMenuDeAttach()
        {
            if (TreeSelectedItems.Count == 0)
            {
                return false;
            }

            foreach (LayerDisplayObject item in TreeSelectedItems)
            {
                if (item.LayerType != LayerTypes.Attach)
                {
                    return false;
                }
            }

            return true;
        }

        bool CanActivateMenuPaste()
        {
            return !Manager.Clipboard.IsEmpty;
        }

        bool CanActivateMenuImageTrace()
        {
            // && evaluates left to right, so Count guards the index and IsFreeForm guards
            // AsFreeForm.
            return TreeSelectedItems.Count == 1 && TreeSelectedItems[0].ScanCanvasObject.IsFreeForm() && TreeSelectedItems[0].ScanCanvasObject.AsFreeForm().Figure.IsImage;
        }
        #endregion

        /// <summary>
        /// Returns the container of the first selected object, or null when nothing is selected.
        /// </summary>
        IBaseSCObjectContainer GetSelectedItemContainer()
        {
            if (TreeSelectedItems.Count == 0)
            {
                return null;
            }

            IBaseSCObjectContainer container = TreeSelectedItems.FirstOrDefault().ScanCanvasObject.Parent;

            return container;
        }

        /// <summary>
        /// Steps through neighbours in the given direction, skipping selected rows by recursion,
        /// and returns the first unselected row, or null at the end. Example: rows A, B (selected),
        /// C with isAfter true, starting from A, give C.
        /// </summary>
        LayerDisplayObject GetNextItem(LayerDisplayObject item, bool isAfter = true)
        {
            LayerDisplayObject next = TreeViewRouteList.GetNextItem(item, isAfter) as LayerDisplayObject;
            if (next == null)
            {
                return null;
            }
            else if (next.IsSelected)
            {
                return GetNextItem(next, isAfter);
            }
            else
            {
                return next;
            }
        }

        /// <summary>
        /// Hands the grouping checks to the canvas view model's CanActivateMenuGroup and
        /// CanExecuteGroup hooks, so its menus apply the same rules as the tree.
        /// </summary>
        void SetConditionOfDrawingViewContextMenu()
        {
            this.canvasViewModel.CanActivateMenuGroup += CanActivateMenuGroup;
            this.canvasViewModel.CanExecuteGroup += CanExecuteGroup;
        }


        /// <summary>
        /// A single instance shared by all rows and the canvas view model;
        /// RaiseCommandCanExecuteChanged refills it in place.
        /// </summary>
        private ObservableCollectionEx<IContextMenuItemContext> contextMenuItemCollection;
        private ObservableCollection<IContextMenuItemContext> groupContextMenuItemCollection;
        /// <summary>
        /// True while a posted lock error dialog is showing, so a second one is not opened.
        /// </summary>
        private bool showingLockError;

        #region command
        /// <summary>
        /// Backing fields for the lazily created commands; each stays null until its property is
        /// first read.
        /// </summary>
        private PropertyBindableCommand groupCommand;
        private PropertyBindableCommand attachCommand;
        private PropertyBindableCommand ungroupCommand;
        private PropertyBindableCommand unattachCommand;
        private PropertyBindableCommand cutCommand;
        private PropertyBindableCommand pasteCommand;
        private PropertyBindableCommand selectAllCommand;
        private PropertyBindableCommand selectionClearCommand;
        private PropertyBindableCommand copyCommand;
        private PropertyBindableCommand duplicateCommand;
        private PropertyBindableCommand deleteCommand;
        private PropertyBindableCommand showSelectedLayerCommand;
        private PropertyBindableCommand hideSelectedLayerCommand;
        private PropertyBindableCommand lockSelectedLayerCommand;
        private PropertyBindableCommand unlockAllLayerCommand;
        private PropertyBindableCommand<ArrangeKind> arrangeCommand;
        private PropertyBindableCommand arrangeBringToFrontCommand;
        private PropertyBindableCommand arrangeBringForwardCommand;
        private PropertyBindableCommand arrangeSendBackwardCommand;
        private PropertyBindableCommand arrangeSendToBackCommand;
        private PropertyBindableCommand imageTraceCommand;
        private PropertyBindableCommand convertToShapeCommand;
        private PropertyBindableCommand pathFittingCommand;
        private PropertyBindableCommand fillPageCommand;
        #endregion

        /// <summary>
        /// Supplies the canvas manager and receives the rebuilt context menu; assigned once in the
        /// constructor.
        /// </summary>
        CanvasViewModel canvasViewModel;
    }
}
