/*
 * Keeps hidden copies of selected canvas objects and places new copies back on the canvas, either
 * from those stored copies (Copy, Cut, Paste) or straight from the selection (Duplicate,
 * FillPage). Copy clones the selection into mObjects and saves the selection angle. Paste and
 * Duplicate both go through CloneTo, which clones, offsets and adds each object; they then select
 * the results and turn the new selection group. Each bulk operation runs with history prohibited,
 * messages disabled and z-index updates batched, then sends one add message for all new objects.
 * FillPage uses GetFillPageSetting to lay copies of the selection out in a grid over the work
 * area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Fcmx;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.UIOperationImplementer
{
    public class Clipboard
    {
        /// <summary>
        /// Offset in canvas units on both axes for Duplicate() and for the first Paste() after a
        /// Copy; later pastes use whole multiples of it.
        /// </summary>
        private const int DUPLICATE_DELTA = 800;

        /// <summary>
        /// Same value as the default objDist parameter of FillPage.
        /// </summary>
        private const double FILL_MIN_OBJECT_DISTANCE = 600;

        /// <summary>
        /// Same value as the default pageDist parameter of FillPage.
        /// </summary>
        private const double FILL_MIN_PAGE_DISTANCE = 400;

        private IManager mManager;

        /// <summary>
        /// Hidden clones of the last copied selection, in the order Paste walks them; Copy replaces
        /// them and Clear empties them.
        /// </summary>
        private List<IScanCanvasObject> mObjects;

        /// <summary>
        /// Number of Paste() calls since the last Copy, so each further parameterless paste lands
        /// one DUPLICATE_DELTA step further away.
        /// </summary>
        private int mPasteCount;

        /// <summary>
        /// Selection angle saved by Copy, which Paste applies to each new selection group.
        /// </summary>
        private double mAngle;

        public bool IsEmpty => mObjects.Count == 0;

        /// <summary>
        /// Returns the live list itself, so a caller that changes it changes the clipboard
        /// contents.
        /// </summary>
        public List<IScanCanvasObject> CopiedObjects => mObjects;

        public Clipboard(IManager manager)
        {
            mManager = manager;
            mObjects = new List<IScanCanvasObject>();
        }

        private void SendChangedMessage()
        {
            this.mManager.MessageCenter.Send(new ClipboardMessage_Changed());
        }

        public void Cut()
        {
            // Erase still runs when Copy returns early on an empty selection.
            Copy();
            Erase();
        }

        public void Duplicate()
        {
            Duplicate(DUPLICATE_DELTA, DUPLICATE_DELTA);
        }

        public void Erase()
        {
            mManager.SCObjectImpl.Remove();
        }

        public void Copy()
        {
            // With nothing selected, the previous clipboard contents and paste count stay as they
            // were.
            if (mManager.SelectionManager.Items.Count == 0)
            {
                return;
            }
            mManager.HistoryManager.Prohibit();
            try
            {
                mManager.SelectionImpl.CheckSpecialGroup();
                // Read after CheckSpecialGroup, so the angle comes from the selection as it stands
                // after that call.
                mAngle = GetSelectionAngle();
                if (mManager.SelectionManager.Items.Count > 0)
                {
                    Clear();
                }
                // Filtering GetAllObjects, rather than reading Items directly, keeps the copies in
                // canvas order instead of selection order.
                List<IScanCanvasObject> selectedObjects = (from obj in mManager.GetAllObjects()
                                                           where mManager.SelectionManager.Items.Contains(obj)
                                                           select obj).ToList();
                // Clones are made with messages off, so no notifications go out for the clipboard
                // objects.
                mManager.MessageCenter.Enabled = false;
                try
                {
                    using (mManager.SelectionManager.StopUpdating())
                    {
                        foreach (IScanCanvasObject item in selectedObjects)
                        {
                            IScanCanvasObject clone = item.Clone(mManager);
                            clone.Name = item.Name;
                            // Clipboard clones stay hidden; CloneTo makes each pasted clone
                            // visible.
                            clone.Visible = false;
                            mObjects.Add(clone);
                        }
                    }
                }
                finally
                {
                    mManager.MessageCenter.Enabled = true;
                }
                if (mManager.TopIsFirst)
                {
                    // With TopIsFirst the copies are stored in the reverse of the canvas order;
                    // Paste's Insert(0) reverses them once more.
                    mObjects.Reverse();
                }
            }
            finally
            {
                mManager.HistoryManager.Unprohibit(false);
            }
            // A fresh copy makes the next parameterless Paste start again at one DUPLICATE_DELTA.
            mPasteCount = 0;
            SendChangedMessage();
        }

        /// <summary>
        /// Gets the selection angle.
        /// </summary>
        private double GetSelectionAngle()
        {
            // One selected object gives its own angle; several give the selection group's angle,
            // or 0 when there is no group.
            if (mManager.SelectionManager.Items.Count == 1)
            {
                return mManager.SelectionManager.Items.First().Angle;
            }
            else
            {
                ISelectionGroup selGroup = mManager.SelectionManager.SelectionGroup;
                if (selGroup != null)
                {
                    return selGroup.Angle;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Rotates the selection group.
        /// </summary>
        /// <param name="angle">The angle.</param>
        private void RotateSelectionGroup(double angle)
        {
            ISelectionGroup selGroup = mManager.SelectionManager.SelectionGroup;
            if (selGroup != null)
            {
                selGroup.Rotate(angle);
                // The selection is refreshed after the group turns.
                mManager.SelectionManager.Update();
            }
        }

        public void Paste()
        {
            // The first paste after Copy is offset by 800 on both axes, the second by 1600, the
            // third by 2400.
            Paste(DUPLICATE_DELTA * (mPasteCount + 1), DUPLICATE_DELTA * (mPasteCount + 1));
        }

        public void Paste(double dx, double dy)
        {
            if (mObjects.Count < 1)
            {
                return;
            }
            // An unfinished drag on the top canvas is ended before any new object is added.
            if (mManager.CanvasManager.CanvasTop.Dragging)
            {
                mManager.CanvasManager.CanvasTop.EndDrag();
            }
            mManager.SelectionImpl.CheckSpecialGroup();
            List<IScanCanvasObject> pastedObjects = new List<IScanCanvasObject>();
            IScanCanvasObject topObject = null;
            bool fireSelectionManagerEvent = false;
            // New objects go to the group in edit mode, or to the selected layer when no group is
            // being edited; the batch add message below names this same container.
            IBaseSCObjectContainer baseSCObjectContainer = (IBaseSCObjectContainer)mManager.EditModeManager.EditMode.Group ?? mManager.LayerManager.Selected;
            mManager.MessageCenter.Enabled = false;
            try
            {
                mManager.HistoryManager.Prohibit();
                try
                {
                    if (mManager.TopIsFirst)
                    {
                        // The container's first item is taken before any clone is added and is
                        // handed to FastSendAddMessage.
                        topObject = baseSCObjectContainer?.Items?.Items.FirstOrDefault();
                    }
                    // Z-index updates are batched while cloning and sorted once after EndUpdate.
                    ZIndexSolver.BeginUpdate();
                    try
                    {
                        using (mManager.SelectionManager.StopUpdating())
                        {
                            foreach (IScanCanvasObject mObject in mObjects)
                            {
                                IScanCanvasObject clone = CloneTo(mManager, dx, dy, mObject);
                                // Insert(0) leaves pastedObjects in the reverse of the mObjects
                                // order.
                                pastedObjects.Insert(0, clone);
                            }
                        }
                    }
                    finally
                    {
                        ZIndexSolver.EndUpdate();
                    }
                    ZIndexSolver.Sort(mManager);
                }
                finally
                {
                    mManager.HistoryManager.Unprohibit();
                }
            }
            finally
            {
                mManager.MessageCenter.Enabled = true;
            }
            // One add message covers the whole batch and is sent only after messages are enabled
            // again.
            SCObjectContainerUtils.FastSendAddMessage(mManager, baseSCObjectContainer, pastedObjects, topObject, fireSelectionManagerEvent);
            mManager.SelectionImpl.Selects(pastedObjects);
            // Applied even when the saved angle is 0, unlike Duplicate, which skips a zero angle.
            RotateSelectionGroup(mAngle);
            mPasteCount++;
        }

        public void Paste(double x, double y, UnitConverter.Unit unit)
        {
            if (mObjects.Count == 0)
            {
                return;
            }
            // Corner of the union of all rotated bounds, taking the minimum on each axis: corners
            // (100,200) and (50,300) give (50,200).
            DoublePoint topLeft =
                mObjects
                .Select(obj => obj.ObjFrame.RotatedBounds.Rect.TopLeft)
                .Aggregate((acc,succ)=> new DoublePoint(Math.Min(acc.X,succ.X), Math.Min(acc.Y, succ.Y)));

            // The target is converted to sc units, and the offset moves that corner onto it: scX
            // 1000 with the corner above gives dx 950.
            double scX = UnitConverter.ToSC(x, unit);
            double scY = UnitConverter.ToSC(y, unit);
            double mDx = scX - topLeft.X;
            double mDy = scY - topLeft.Y;
            Paste(mDx, mDy);
        }

        public void Clear()
        {
            // Each clipboard object is dropped from the selection manager before the list is
            // emptied and listeners are told.
            foreach (IScanCanvasObject mObject in mObjects)
            {
                mManager.SelectionManager.RemoveObject(mObject);
            }
            mObjects.Clear();
            SendChangedMessage();
        }

        public static IScanCanvasObject AbsCloneTo(IManager manager, double x, double y, IScanCanvasObject obj)
        {
            // A null object, or one without a frame, yields null and nothing is added.
            if (obj == null || obj.ObjFrame == null)
            {
                return null;
            }
            // The offset moves the clone's rotated-bounds top-left onto (x, y).
            DoublePoint topLeft = obj.ObjFrame.RotatedBounds.Rect.TopLeft;
            return CloneTo(manager, x - topLeft.X, y - topLeft.Y, obj);
        }

        public static IScanCanvasObject CloneTo(IManager manager, double dx, double dy, IScanCanvasObject obj)
        {
            IScanCanvasObject clone = obj.Clone(manager, alwaysDeep: true);
            clone.Name = obj.Name;
            clone.MoveBy(dx, dy);
            // Clipboard copies are stored hidden, so each clone is made visible here.
            clone.Visible = true;
            // The center is read after MoveBy, so AddFreeFormToCanvas receives the clone's final
            // position.
            double centerX = clone.ObjFrame.RotatedBounds.CenterX;
            double centerY = clone.ObjFrame.RotatedBounds.CenterY;
            IFreeForm freeForm = clone.AsFreeForm();
            IBaseSCObjectContainer parent = (IBaseSCObjectContainer)manager.EditModeManager.EditMode.Group ?? manager.LayerManager.Selected;
            // Anything that is not a freeform is added through AsGroup into the edit-mode group or
            // the selected layer.
            if (freeForm == null)
            {
                manager.SCObjectImpl.AddGroupToCanvas(parent, clone.AsGroup());
            }
            else
            {
                // Freeforms are placed by their center in sc units into the edit-mode group, which
                // is null when no group is being edited.
                manager.SCObjectImpl.AddFreeFormToCanvas(freeForm, centerX, centerY, UnitConverter.Unit.sc, manager.EditModeManager.EditMode.Group);
            }
            return clone;
        }

        public void Duplicate(double dx, double dy)
        {
            // An empty selection does nothing.
            if (mManager.SelectionManager.Items.Count == 0)
            {
                return;
            }
            mManager.HistoryManager.Prohibit();
            try
            {
                mManager.SelectionImpl.CheckSpecialGroup();
                // The angle is read before cloning and applied to the new selection only when it
                // is nonzero.
                double selectionAngle = GetSelectionAngle();
                List<IScanCanvasObject> selectedObjects = (from obj in mManager.GetAllObjects()
                                                           where mManager.SelectionManager.Items.Contains(obj)
                                                           select obj).ToList();
                if (mManager.TopIsFirst)
                {
                    // Reversed under TopIsFirst; the Insert(0) below reverses again, so clones
                    // keep the original canvas order.
                    selectedObjects.Reverse();
                }
                List<IScanCanvasObject> clones = new List<IScanCanvasObject>();
                IScanCanvasObject topObject = null;
                bool fireSelectionManagerEvent = false;
                // The selection is non-empty here, checked at the start of this method.
                IBaseSCObjectContainer parent = mManager.SelectionManager.Items[0].Parent;
                if (mManager.TopIsFirst)
                {
                    topObject = parent?.Items?.Items.FirstOrDefault();
                }
                mManager.MessageCenter.Enabled = false;
                try
                {
                    ZIndexSolver.BeginUpdate();
                    try
                    {
                        using (mManager.SelectionManager.StopUpdating())
                        {
                            foreach (IScanCanvasObject item in selectedObjects)
                            {
                                // Each clone is offset from its source by (dx, dy), which is 800
                                // on each axis for Duplicate().
                                IScanCanvasObject clone = CloneTo(mManager, dx, dy, item);
                                clones.Insert(0, clone);
                            }
                        }
                    }
                    finally
                    {
                        ZIndexSolver.EndUpdate();
                    }
                    ZIndexSolver.Sort(mManager);
                }
                finally
                {
                    mManager.MessageCenter.Enabled = true;
                }
                // The batch add message names the first selected object's parent as the container.
                SCObjectContainerUtils.FastSendAddMessage(mManager, parent, clones, topObject, fireSelectionManagerEvent);
                mManager.SelectionImpl.Selects(clones);
                if (selectionAngle != 0.0)
                {
                    RotateSelectionGroup(selectionAngle);
                }
            }
            finally
            {
                // Selection and rotation of the clones happen before Unprohibit, inside the
                // prohibited span.
                mManager.HistoryManager.Unprohibit();
            }
        }

        /// <summary>
        /// Computes the FillPage grid. The usable area is the work area inflated by objDist/2 -
        /// pageDist, which is -100 with the defaults, and each cell is the object rectangle
        /// inflated by objDist/2. The column and row counts are the numbers of whole cells that
        /// fit. The area is then split evenly, so the pitch is at least the cell size, and the
        /// returned point is the first cell's center. Example: an area 10000 wide and a cell 2100
        /// wide give 4 columns, a pitch of 2500 and a first center at area.Left + 1250.
        /// </summary>
        public static (Count2D, DoublePoint, DoubleSize) GetFillPageSetting(double objDist, double pageDist, Rect objRect, Rect workArea)
        {
            Rect area = workArea.Inflate(objDist / 2.0 - pageDist);
            Rect cell = objRect.Inflate(objDist / 2.0);
            int columns = (int)Math.Floor(area.Width / cell.Width);
            int rows = (int)Math.Floor(area.Height / cell.Height);
            double width = area.Width / (double)columns;
            double height = area.Height / (double)rows;
            double x = width / 2.0 + area.Left;
            double y = height / 2.0 + area.Top;
            return (new Count2D(columns, rows), new DoublePoint(x, y), new DoubleSize(width, height));
        }

        /// <summary>
        /// Returns false when fewer than two cells fit; true after the copies are placed.
        /// </summary>
        public bool FillPage(double objDist = 600, double pageDist = 400)
        {
            // Passed to Unprohibit at the end, and set to true only once the copy loop has
            // finished.
            bool isUndoItemCreated = false;
            mManager.HistoryManager.Prohibit();
            try
            {
                mManager.SelectionImpl.ForceUpdateSelection();
                double selectionAngle = GetSelectionAngle();
                List<IScanCanvasObject> sources = (from obj in mManager.GetAllObjects()
                                                   where mManager.SelectionManager.Items.Contains(obj)
                                                   select obj).ToList();
                // origSelObjs refers to the same list, so the Reverse below reorders it too; the
                // later reassignment of sources does not change it.
                List<IScanCanvasObject> origSelObjs = sources;
                if (mManager.TopIsFirst)
                {
                    sources.Reverse();
                }
                // The bounds of the whole selection group decide the cell size.
                Rect rect = mManager.SelectionManager.SelectionGroup.ObjFrame.RotatedBounds.Rect;
                Rect workArea = mManager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin;
                // When align marks are shown, their left and right offsets are cut from the work
                // area.
                if (mManager.CanvasManager.AlignMarkActuallyVisible)
                {
                    workArea.Left += mManager.CanvasManager.AlignMarkOffsetRect.Left;
                    workArea.Right -= mManager.CanvasManager.AlignMarkOffsetRect.Right;
                }
                (Count2D, DoublePoint, DoubleSize) fillPageSetting = GetFillPageSetting(objDist, pageDist, rect, workArea);
                Count2D count = fillPageSetting.Item1;
                DoublePoint origin = fillPageSetting.Item2;
                DoubleSize pitch = fillPageSetting.Item3;
                // With one cell or none, the method returns before anything is moved or cloned.
                if (count.X * count.Y <= 1)
                {
                    return false;
                }
                List<IScanCanvasObject> clones = new List<IScanCanvasObject>();
                IScanCanvasObject topObject = null;
                bool fireSelectionManagerEvent = false;
                IBaseSCObjectContainer parent = mManager.SelectionManager.Items[0].Parent;
                if (mManager.TopIsFirst)
                {
                    topObject = parent?.Items?.Items.FirstOrDefault();
                }
                mManager.MessageCenter.Enabled = false;
                try
                {
                    ZIndexSolver.BeginUpdate();
                    try
                    {
                        using (mManager.SelectionManager.StopUpdating())
                        {
                            // The original selection is centered on the first cell.
                            mManager.SelectionManager.SelectionGroup.MoveByCentralCoordinate(origin.X, origin.Y);
                            // Skips the first position count yields; the original selection moved
                            // just above fills that cell.
                            foreach (Point position in count.Skip(1))
                            {
                                // Each copy is cloned from the previous one: sources and the
                                // selection are replaced by the new clones on every pass, so dx
                                // and dy are measured from the last copy's current center. A
                                // previous copy centered at origin.X with a pitch of 2500 gives dx
                                // 2500 for position X = 1.
                                rect = mManager.SelectionManager.SelectionGroup.ObjFrame.RotatedBounds.Rect;
                                double dx = origin.X + (double)position.X * pitch.W - rect.CenterX;
                                double dy = origin.Y + (double)position.Y * pitch.H - rect.CenterY;
                                sources = (from obj in sources
                                           select CloneTo(mManager, dx, dy, obj)).ToList();
                                clones.AddRange(sources);
                                mManager.SelectionImpl.Selects(sources);
                                // The new selection group is turned to the original angle before
                                // the next pass reads its bounds.
                                if (selectionAngle != 0.0)
                                {
                                    RotateSelectionGroup(selectionAngle);
                                }
                            }
                            isUndoItemCreated = true;
                        }
                    }
                    finally
                    {
                        ZIndexSolver.EndUpdate();
                    }
                    ZIndexSolver.Sort(mManager);
                }
                finally
                {
                    mManager.MessageCenter.Enabled = true;
                }
                // clones holds the copies in grid order and is reversed before the batch add
                // message.
                clones.Reverse();
                SCObjectContainerUtils.FastSendAddMessage(mManager, parent, clones, topObject, fireSelectionManagerEvent);
                // Ends with the originals and all copies selected.
                mManager.SelectionImpl.ClearAndSelect(origSelObjs.Union(clones).ToArray());
                return true;
            }
            finally
            {
                mManager.HistoryManager.Unprohibit(isUndoItemCreated);
            }
        }
    }
}
