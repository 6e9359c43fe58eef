/*
 * Reorders canvas objects in z. It covers single-step moves, moves to either end, moves to an
 * index or next to a target item, and an ordered walk over every layer and nested group. Each
 * basic move changes a layer's or group's item list. When the move reports success, a remove
 * message is sent, followed by an add message that names the object's new neighbour, which
 * FindContainerAndBro works out; moves inside a group also re-sort the z-indexes. The public
 * commands order the selection before moving it one item at a time, and TopIsFirst or TopIsLast
 * decides which end of an item list counts as the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;



namespace ScanCanvas.UIOperationImplementer {
    public class ObjectZIndexImplementer : UIOperationImplementerBase {
        /// <summary>
        /// A negative result means the move did not happen, and nothing is sent. Otherwise the
        /// object is reported removed from its container and then re-added beside the neighbour it
        /// now has in the updated list.
        /// </summary>
        void SendMoveMessage(int success, IScanCanvasObject obj, IBaseSCObjectContainer container) {
            if (success < 0) {
                return;
            }
            Manager.MessageCenter.Send(new SCObjectMessage_Remove(obj, container, null, false));

            IScanCanvasObject bro; bool isInsertAfter;
            FindContainerAndBro(obj, ref container, out bro, out isInsertAfter);
            Manager.MessageCenter.Send(new SCObjectMessage_Add(obj, container, bro, isInsertAfter));
        }

        /// <summary>
        /// Returns -1 for an object without a layer; otherwise it returns whatever the layer's Move
        /// returns.
        /// </summary>
        int InnerMoveOnLayer(IScanCanvasObject obj, int index) {
            if (obj?.ParentLayer == null) {
                return -1;
            }
            int success = obj.ParentLayer.Move(index, obj);
            SendMoveMessage(success, obj, obj.ParentLayer);
            return success;
        }

        int InnerMoveOnGroup(IScanCanvasObject obj, IGroup group, int index) {
            if (group == null) {
                return -1;
            }
            int success = group.Items.Move(index, obj);
            SendMoveMessage(success, obj, group);
            // Re-sorts z-indexes after a move inside a group, a step the layer path does not take.
            ZIndexSolver.Sort(Manager);
            return success;
        }

        /// <summary>
        /// An object with no parent layer is handled as a member of the group that holds it, and -1
        /// is returned when there is no such group. On a layer, an object already at index 0 stays
        /// where it is and -1 is returned.
        /// </summary>
        int MoveUp(IScanCanvasObject obj) {
            if (obj?.ParentLayer == null) {
                IGroup g = Manager.GroupManager.FindGroup(obj);
                if (g == null) {
                    return -1;
                }
                return InnerMoveOnGroup(obj, g, g.Items.IndexOf(obj) - 1);
            }
            int index = obj.ParentLayer.Items.IndexOf(obj);
            if (index > 0) {
                return InnerMoveOnLayer(obj, index - 1);
            }
            return -1;
        }

        /// <summary>
        /// Moves the object one index higher; on a layer there is no upper bound check here, so the
        /// limit is left to Move.
        /// </summary>
        int MoveDown(IScanCanvasObject obj) {
            if (obj?.ParentLayer == null) {
                IGroup g = Manager.GroupManager.FindGroup(obj);
                if (g == null) {
                    return -1;
                }
                return InnerMoveOnGroup(obj, g, g.Items.IndexOf(obj) + 1);
            }
            return InnerMoveOnLayer(obj, obj.ParentLayer.Items.IndexOf(obj) + 1);

        }

        int MoveToStart(IScanCanvasObject obj) {
            if (obj?.ParentLayer == null) {
                IGroup g = Manager.GroupManager.FindGroup(obj);
                if (g == null) {
                    return -1;
                }
                return InnerMoveOnGroup(obj, g, 0);
            }
            return InnerMoveOnLayer(obj, 0);
        }

        int MoveToLast(IScanCanvasObject obj) {
            if (obj?.ParentLayer == null) {
                IGroup g = Manager.GroupManager.FindGroup(obj);
                if (g == null) {
                    return -1;
                }
                return InnerMoveOnGroup(obj, g, g.Items.Count);
            }
            // The target index is the layer's item count, the same end position used for groups.
            return InnerMoveOnLayer(obj, obj.ParentLayer.Items.Count);
        }

        /// <summary>
        /// Checks only that the object has a parent layer; the move itself goes to the given layer
        /// through MoveToThis.
        /// </summary>
        int InnerMoveTo(ILayer layer, int index, IScanCanvasObject obj) {
            if (obj?.ParentLayer == null) {
                return -1;
            }
            return layer.MoveToThis(index, obj);
        }

        /// <summary>
        /// Numbers every object by its position in the GetAllObjects walk, then sorts the selection
        /// by that number, descending when IsFront is set and ascending otherwise. Each later move
        /// puts its object at the same end, so the object moved last ends outermost. For example,
        /// with A=2, B=5 and IsFront set, B moves first and A moves last.
        /// </summary>
        List<IScanCanvasObject> GetSortedItems(bool IsFront) {
            int index = 0;
            var indexes = new Dictionary<IScanCanvasObject, int>();

            Manager.GetAllObjects((obj) => {
                indexes[obj] = index++;
            });

            List<IScanCanvasObject> items = Manager.SelectionManager.Items.ToList();
            items.Sort((l, r) => {
                return IsFront ? (indexes[r] - indexes[l]) : (indexes[l] - indexes[r]);
            });
            return items;
        }

        public void BringToFront() {
            if (Manager.SelectionManager.Items.Count < 1) {
                return;
            }

            // One history entry is pushed before the whole batch of moves.
            Manager.HistoryManager.PushDo();

            foreach (IScanCanvasObject obj in GetSortedItems(true)) {
                if (Manager.TopIsFirst) {
                    MoveToStart(obj);
                }
                else {
                    MoveToLast(obj);
                }
            }
        }

        public void SendToBack() {
            if (Manager.SelectionManager.Items.Count < 1) {
                return;
            }

            Manager.HistoryManager.PushDo();

            foreach (IScanCanvasObject obj in GetSortedItems(false)) {
                if (Manager.TopIsFirst) {
                    MoveToLast(obj);
                }
                else {
                    MoveToStart(obj);
                }
            }
        }

        /// <summary>
        /// Copies the layer's item list at construction, so the walk iterates this copy rather than
        /// the live list.
        /// </summary>
        struct OrderedInfo {
            public ILayer Layer { get; private set; }
            public List<IScanCanvasObject> Objects { get; private set; }
            public OrderedInfo(ILayer layer) {
                Layer = layer;
                Objects = Layer.Items.Items.ToList();
            }
        }

        /// <summary>
        /// Returns true when the candidate z, pz, should replace the current z.
        /// </summary>
        delegate bool CheckSubstitution(int z, int pz);

        /// <summary>
        /// A free form's z is its figure's z-index. For a group, every nested object with a figure
        /// is folded into a running value that starts at firstZ, so a group with no figures returns
        /// firstZ unchanged.
        /// </summary>
        int GetZ(IScanCanvasObject obj, int firstZ, CheckSubstitution func) {
            if (obj is IFreeForm) {
                return obj.GetFigure().ZIndex;
            }
            else {
                int z = firstZ;
                GroupManager.CheckNestedObject((ISCObjectContainer)obj.AsGroup(), (g, f) => {
                    IFigure figure = f?.GetFigure();
                    if (figure != null) {
                        int fz = figure.ZIndex;
                        if (func.Invoke(z, fz)) {
                            z = fz;
                        }
                    }
                    return true;
                });
                return z;
            }
        }

        /// <summary>
        /// A group with figures at z 3, 7 and 5 gives 3 here and 7 from GetMaxZ.
        /// </summary>
        int GetMinZ(IScanCanvasObject obj) {
            return GetZ(obj, Int32.MaxValue, (z, pz) => {
                return z > pz;
            });
        }

        int GetMaxZ(IScanCanvasObject obj) {
            return GetZ(obj, Int32.MinValue, (z, pz) => {
                return z < pz;
            });
        }

        /// <summary>
        /// Sorts in ascending order of lowest z; SortOrder below sorts in descending order.
        /// </summary>
        void SortRev(List<IScanCanvasObject> items) {
            items.Sort((l, r) => {
                return GetMinZ(l) - GetMinZ(r);
            });
        }

        void SortOrder(List<IScanCanvasObject> items) {
            items.Sort((l, r) => {
                return GetMinZ(r) - GetMinZ(l);
            });
        }

        /// <summary>
        /// dir is -1 from the public MoveUp and 1 from MoveDown; together with TopIsFirst it picks
        /// ascending or descending order by lowest z.
        /// </summary>
        IList<IScanCanvasObject> SortedItems(int dir) {
            List<IScanCanvasObject> items = Manager.SelectionManager.Items.ToList();
            if (dir > 0) {
                if (Manager.TopIsFirst) {
                    SortRev(items);
                }
                else {
                    SortOrder(items);
                }
            }
            else {
                if (Manager.TopIsFirst) {
                    SortOrder(items);
                }
                else {
                    SortRev(items);
                }
            }

            // isAll stays true only when each item touches the one before it in sorted order,
            // meaning one item's lowest z lies within 1 of the other's highest z in either
            // direction. Ranges [2,2] and [3,4] touch, since 3 - 2 = 1. Ranges [2,2] and [5,5] do
            // not, since both gaps are 3, and the check stops there.
            bool isAll = true;
            if (items.Count > 1) {
                int pminz = GetMinZ(items[0]);
                int pmaxz = GetMaxZ(items[0]);
                for (int i = 1; i < items.Count; ++i) {
                    int minz = GetMinZ(items[i]);
                    int maxz = GetMaxZ(items[i]);

                    if (Math.Abs(minz - pmaxz) > 1 && Math.Abs(maxz - pminz) > 1) {
                        isAll = false;
                        break;
                    }
     
                    pminz = minz;
                    pmaxz = maxz;
                }
            }

            // A touching block that already sits at the end it is moving toward is cleared, so
            // nothing moves; z 1 counts as one end and the canvas item count as the other. A
            // single selected item never matches, because GetMinMax leaves min and max at their
            // extremes and allmax at 0 for fewer than two items.
            if (isAll) {
                GetMinMax(items, out int min, out int max, out int allmax);
                if (Manager.TopIsFirst) {
                    if (dir < 0) {
                        if (max == allmax) {
                            items.Clear();
                        }
                    }
                    else {
                        if (min == 1) {
                            items.Clear();
                        }
                    }
                }
                else {
                    if (dir < 0) {
                        if (min == 1) {
                            items.Clear();
                        }
                    }
                    else {
                        if (max == allmax) {
                            items.Clear();
                        }
                    }
                }
            }

            return items;
        }

        void GetMinMax(IList<IScanCanvasObject> items, out int min, out int max, out int allmax) {
            min = Int32.MaxValue;
            max = Int32.MinValue;
            allmax = 0;
            if (items.Count < 2) {
                return;
            }
            foreach (var obj in items) {
                int maxz = GetMaxZ(obj);
                int minz = GetMinZ(obj);

                if (maxz > max) {
                    max = maxz;
                }
                if (minz < min) {
                    min = minz;
                }
            }
            // allmax is the canvas item count, and SortedItems compares the highest z against it.
            allmax = Manager.CanvasManager.Items.Count;
        }

        /// <summary>
        /// With TopIsFirst this calls the private MoveUp, which lowers each item's index; otherwise
        /// it calls MoveDown. Each item moves one step, in the order SortedItems returns.
        /// </summary>
        public void MoveUp() {
            if (Manager.SelectionManager.Items.Count < 1) {
                return;
            }

            Manager.HistoryManager.PushDo();

            var items = SortedItems(-1);
            foreach (IScanCanvasObject obj in items) {
                if (Manager.TopIsFirst) {
                    MoveUp(obj);
                }
                else {
                    MoveDown(obj);
                }
            }
        }

        public void MoveDown() {
            if (Manager.SelectionManager.Items.Count < 1) {
                return;
            }

            Manager.HistoryManager.PushDo();

            var items = SortedItems(1);
            foreach (IScanCanvasObject obj in items) {
                if (Manager.TopIsFirst) {
                    MoveDown(obj);
                }
                else {
                    MoveUp(obj);
                }
            }
        }

        /// <summary>
        /// The target's index is shifted by one when the requested side maps to the next index,
        /// which happens when inserting before with TopIsLast or after with TopIsFirst. For
        /// example, with TopIsFirst, a target at index 3 and isInsertAfter true give index 4. A
        /// target that is not in the container ends the call.
        /// </summary>
        public void MoveTo(IList<IScanCanvasObject> objects, IBaseSCObjectContainer targetContainer, IScanCanvasObject targetItem, bool isInsertAfter = false) {
            int index = targetContainer.Items.IndexOf(targetItem);
            if (index < 0) {
                return;
            }
            if (!isInsertAfter && Manager.TopIsLast) {
                ++index;
            }
            else if (isInsertAfter && Manager.TopIsFirst) {
                ++index;
            }

            IList<IScanCanvasObject> objs = objects;
            // With TopIsFirst, the objects are passed to Manager.MoveTo in reverse order.
            if (Manager.TopIsFirst) {
                objs = objects.Reverse().ToList();
            }
            Manager.MoveTo(objs, targetContainer, index);
        }

        /// <summary>
        /// Puts every selected object at the same index in its own layer. Objects without a layer
        /// are skipped, and no history entry is pushed here.
        /// </summary>
        public void SetZIndex(int index) {
            if (Manager.SelectionManager.Items.Count < 1) {
                return;
            }

            foreach (IScanCanvasObject obj in Manager.SelectionManager.Items) {
                InnerMoveOnLayer(obj, index);
            }
        }

        /// <summary>
        /// Nulls and rhinestone free forms are skipped. A plain object goes to SCObjCallback, while
        /// a group goes to ContainerCallback, and the value it returns becomes the container
        /// argument for the group's children one level deeper.
        /// </summary>
        void GetOrderedAllObjectsSub(int depth, object container, IScanCanvasObject obj, ContainerCallback ContainerCallback, ScanCanvasObjectCallback SCObjCallback) {
            if (obj == null) {
                return;
            }
            if (obj is RhinestoneFreeForm) {
                return;
            }

            var g = obj.AsGroup();
            if (g == null) {
                SCObjCallback.Invoke(depth, container, obj.AsFreeForm());
                return;
            }

            object _container = ContainerCallback.Invoke(depth, container, new OrderedContainerInfo(g));
            foreach (var item in g.Items.Items.ToList()) {
                GetOrderedAllObjectsSub(depth + 1, _container, item, ContainerCallback, SCObjCallback);
            }
        }

        /// <summary>
        /// All layers are captured before any callback runs. Each layer gets a ContainerCallback at
        /// depth 0 with a null parent, and its top-level objects are also visited at depth 0, so a
        /// group's children start at depth 1.
        /// </summary>
        public void GetOrderedAllObjects(ContainerCallback ContainerCallback, ScanCanvasObjectCallback SCObjCallback) {
            var infos = new List<OrderedInfo>();
            foreach (var l in Manager.LayerManager.Layers.Items) {
                infos.Add(new OrderedInfo(l));
            }
            foreach (var info in infos) {
                object container = ContainerCallback.Invoke(0, null, new OrderedContainerInfo(info.Layer));
                foreach (var obj in info.Objects) {
                    GetOrderedAllObjectsSub(0, container, obj, ContainerCallback, SCObjCallback);
                }
            }
        }

        /// <summary>
        /// The incoming container serves only as a fallback and is replaced by the object's actual
        /// container. The neighbour is normally the previous item, with isInsertAfter = !TopIsLast;
        /// for the first item it is the next item, with isInsertAfter = TopIsLast. For items [A, B,
        /// C], object B and TopIsFirst, bro is A and isInsertAfter is true.
        /// </summary>
        public void FindContainerAndBro(IScanCanvasObject obj, ref IBaseSCObjectContainer container, out IScanCanvasObject bro, out bool isInsertAfter) {
            bro = null;
            isInsertAfter = false;
            IBaseSCObjectContainer backupContainer = container;
            container = Manager.FindContainer(obj);
            if (container == null) {
                return;
            }
            bool topIsLast = Manager.TopIsLast;
            int targetIndex = container.Items.IndexOf(obj);

            if (targetIndex == 0 && container.Items.Count > 1) {
                bro = container.Items[1];
                isInsertAfter = topIsLast;
            }
            if (targetIndex > 0) {
                bro = container.Items[targetIndex - 1];
                isInsertAfter = !topIsLast;
            }
            // When there is no neighbour, as for a sole item or one not found in the container,
            // the caller's container is restored if one was given; a null actual container returns
            // earlier without that restore.
            if (bro == null && backupContainer != null) {
                container = backupContainer;
            }
        }
    }
}
