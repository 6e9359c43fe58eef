/*
 * Turns the current selection, or a given list of objects, into a group, and dissolves selected
 * groups back into their members. The structural work is done through the group manager, and
 * remove and add messages are then posted to report the new containment and order. Each operation
 * turns history recording off for its duration and turns it back on in a finally block. Grouping
 * records each member's original container before grouping, so the remove messages can name the
 * container each member came from. The path-fitting and image-crop helpers place one object beside
 * the other, select both, and then reuse Grouping.
 */
using System.Collections.Generic;
using System.Linq;

using SkiaSharp;

using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using ScanCanvas.Messages;



namespace ScanCanvas.UIOperationImplementer {
    public class GroupImplementer : UIOperationImplementerBase {
        /// <summary>
        /// True only around the group manager's grouping call and each group's ungrouping step; the
        /// finally blocks reset it even when those calls throw.
        /// </summary>
        public bool Processing { get; private set; }

        /// <summary>
        /// Pairs a selected object with the container it sat in before grouping moved it.
        /// </summary>
        struct GroupingInfo {
            public IScanCanvasObject Obj { get; private set; }
            public IBaseSCObjectContainer Container { get; private set; }
            public GroupingInfo(IScanCanvasObject obj, IBaseSCObjectContainer container) {
                Obj = obj;
                Container = container;
            }
        }

        /// <summary>
        /// A free form reports its own figure's z-index, and any other object is read as a group's
        /// z-index.
        /// </summary>
        private int GetInfoZ(GroupingInfo info) {
            if (info.Obj is IFreeForm) {
                return info.Obj.GetFigure().ZIndex;
            }
            else {
                return info.Obj.AsGroup().ZIndex;
            }
        }

        public IGroup Grouping(string name = "", bool isAsset = false, GroupType groupType = GroupType.Asset) {
            if (Manager.SelectionManager.Items.Count < 2) {
                return null;
            }

            Manager.SelectionManager.SelectionGroup.ResetChildrenAngle();

            List<GroupingInfo> infos = Manager.SelectionManager.Items.Select((item) => {
                    return new GroupingInfo(item, Manager.FindContainer(item));
                }).ToList();

            // Sorts by z-index in ascending order, so the group manager receives members from
            // lowest to highest; z-indexes 4, 1 and 3 become 1, 3, 4.
            infos.Sort((l, r) => {
                    return GetInfoZ(l) - GetInfoZ(r);
                });

            List<IScanCanvasObject> targets = infos.Select((info) => {
                    return info.Obj;
                }).ToList();

            // History stays off for the whole operation, and the outer finally turns it back on
            // for every return path, including the null return below.
            Manager.HistoryManager.Prohibit(true);
            try {
                IGroup g = null;
                Processing = true;
                try {
                    g = Manager.GroupManager.Grouping(name, isAsset, targets, groupType);
                }
                finally {
                    Processing = false;
                }
                if (g == null) {
                    return null;
                }
                IBaseSCObjectContainer container = null;
                IScanCanvasObject bro; bool isInsertAfter;
                // The group's position is found after grouping but before any message is sent;
                // container starts as null, so there is no fallback and it stays whatever the
                // manager finds for the group.
                Manager.ObjectZIndexImpl.FindContainerAndBro(g, ref container, out bro, out isInsertAfter);
                // Each member is reported removed from the container recorded before grouping, and
                // then the group is reported added beside the neighbour found above.
                foreach (GroupingInfo info in infos) {
                    SCObjectContainerUtils.SendRemoveMessage(Manager, info.Container, info.Obj);
                }
                SCObjectContainerUtils.SendAddMessage(Manager, container, bro, g, isInsertAfter);

                Manager.SelectionImpl.ClearAndSelect(g);
                return g;
            }
            finally {
                Manager.HistoryManager.Unprohibit(true);
            }
        }

        /// <summary>
        /// Groups the given objects in one pass and sends batched messages instead of one per
        /// object. Only the first target's container is searched, so targets held elsewhere are not
        /// removed from their containers here. An empty list clears the selection and returns null.
        /// </summary>
        public IGroup FastGrouping(string name, bool isAsset, List<IScanCanvasObject> targets, GroupType groupType = GroupType.Asset) {
            IGroup group = null;

            Manager.HistoryManager.Prohibit(true);
            try {
                Manager.ClearSelection();
                if (targets.Count == 0) {
                    return null;
                }

                var container = Manager.FindContainer(targets.FirstOrDefault());

                foreach (IScanCanvasObject obj in targets) {
                    if (container != null) {
                        container.Items.Remove(obj);
                    }
                }

                group = Manager.GroupManager.FastGrouping("", true, targets, groupType);

                // One remove message covers all members and names the first target's original
                // container, which is null if that target had none.
                SCObjectContainerUtils.FastSendRemoveMessage(Manager, container, group.Items.Items);

                // Ignored while the figure points are refreshed. One move
                // notification for all members is posted afterwards instead.
                Manager.MessageCenter.AddIgnore((int)SCMessageType.SCObject_ChangeProperty);
                foreach (var freeForm in group.Items.Items) {
                    (freeForm as IFreeForm)?.UpdateFigurePoint();
                }
                Manager.MessageCenter.RemoveIgnore((int)SCMessageType.SCObject_ChangeProperty);
                Manager.MessageCenter.Post(new SCObjectsInSameGroupMessage_ChangeProperty(group.Items.Items, ChangePropOperation.Move));

                SCObjectContainerUtils.FastSendAddMessage(Manager, group, group.Items.Items, null, true);
                Manager.SelectionManager.Select(group);
                Manager.SelectionManager.Update();
            }
            finally {
                Manager.HistoryManager.Unprohibit(true);
            }
            return group;
        }

        /// <summary>
        /// Dissolves every selected group and skips selected objects that are not groups; at the
        /// end all released members become the selection.
        /// </summary>
        public void Ungrouping() {
            if (Manager.SelectionManager.Items.Count < 1) {
                return;
            }

            Manager.HistoryManager.Prohibit(true);
            try {
                var newObjects = new List<IScanCanvasObject>();
                IList<IScanCanvasObject> items = Manager.SelectionManager.Items;
                Manager.SelectionManager.Clear();
                foreach (IScanCanvasObject obj in items) {
                    var g = obj.AsGroup();
                    if (g == null) {
                        continue;
                    }
                    List<IScanCanvasObject> objs;

                    IBaseSCObjectContainer container = null;
                    IScanCanvasObject bro; bool isInsertAfter;
                    Processing = true;
                    try {
                        // The container and neighbour are found before ungrouping, while the group
                        // still sits in its container; z-indexes are re-sorted once its members
                        // are released.
                        Manager.ObjectZIndexImpl.FindContainerAndBro(g, ref container, out bro, out isInsertAfter);
                        objs = Manager.GroupManager.Ungrouping(g);
                        newObjects.AddRange(objs);
                        ZIndexSolver.Sort(Manager);
                    }
                    finally {
                        Processing = false;
                    }

                    if (Manager.TopIsLast) {
                        objs.Reverse();
                    }

                    // Rhinestone groups get one batched remove and one batched add, while other
                    // groups get a message for each member.
                    if (g is RhinestoneGroup) {
                        SCObjectContainerUtils.FastSendRemoveMessage(Manager, g, objs);
                        SCObjectContainerUtils.FastSendAddMessage(Manager, container, objs, bro, isInsertAfter);
                    }
                    else {
                        foreach (var o in objs) {
                            SCObjectContainerUtils.SendRemoveMessage(Manager, g, o);
                        }
                        // Members are chained: the first goes beside the group's neighbour, and
                        // each later member goes right after the one before it, so for A, B, C the
                        // messages place B after A and C after B.
                        foreach (var o in objs) {
                            SCObjectContainerUtils.SendAddMessage(Manager, Manager.FindContainer(o), bro, o, isInsertAfter);
                            bro = o;
                            isInsertAfter = true;
                        }
                    }
                    // The group itself is then reported removed from its container before
                    // RemoveIfEmpty is called on it.
                    SCObjectContainerUtils.SendRemoveMessage(Manager, Manager.FindContainer(g), g);
                    g.RemoveIfEmpty();
                }

                // If the first released member still belongs to a group, as happens when the
                // dissolved group was nested, editing of that enclosing group starts.
                var group = Manager.GroupManager.FindGroup(newObjects.FirstOrDefault());
                if (group != null) {
                    Manager.EditModeManager.StartGroupEditor(group, true);
                }
                Manager.SelectionImpl.ClearAndSelect(newObjects.ToArray());
            }
            finally {
                Manager.HistoryManager.Unprohibit(true);
            }
        }

        /// <summary>
        /// Puts the text object next to the path object inside the text's parent, selects both,
        /// groups them as a path-fitting group and initialises that group.
        /// </summary>
        public PathFittingGroup CreatePathFitting(IFreeForm TextFreeForm, IFreeForm PathFreeForm) {
            Manager.ObjectZIndexImpl.MoveTo(new IFreeForm[] { TextFreeForm }, TextFreeForm.Parent, PathFreeForm, false);
            Manager.SelectionManager.Select(new IScanCanvasObject[] { TextFreeForm, PathFreeForm });
            var group = Grouping("", true, ScanCanvas.Group.GroupType.PathFitting) as PathFittingGroup;
            group.Init();
            return group;
        }

        /// <summary>
        /// Follows the same sequence as CreatePathFitting, with the image placed next to the path
        /// and grouped as an image-crop group.
        /// </summary>
        public ImageCropGroup CreateImageCrop(IFreeForm ImageFreeForm, IFreeForm PathFreeForm) {
            Manager.ObjectZIndexImpl.MoveTo(new IFreeForm[] { ImageFreeForm }, ImageFreeForm.Parent, PathFreeForm, false);
            Manager.SelectionManager.Select(new IScanCanvasObject[] { ImageFreeForm, PathFreeForm });
            var group = Grouping("", true, ScanCanvas.Group.GroupType.ImageCrop) as ImageCropGroup;
            group.Init();
            return group;
        }
    }
}
