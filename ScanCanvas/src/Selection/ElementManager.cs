/*
 * Keeps one free form at a time in element-editing mode and routes edits on its points and
 * segments. Select ends any current edit, builds a frame through the owner's free form factory,
 * and hooks the form's element mouse events. EndMode unhooks those events, removes the frame and
 * clears both properties. The control point visibility and link settings live in fields so each
 * new frame starts with them. Most edit commands check for a frame, push an undo step, change the
 * frame and then announce the change through Edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の要素(頂点・制御点・線分)の編集を管理するクラスです。One free form at a time is
    /// edited through an element frame made by the platform's free form factory.
    /// </summary>
    public class ElementManager : ManagerBase, IElementManager
    {
        /// <summary>
        /// Passed to the factory each time a frame is created in Select.
        /// </summary>
        private readonly ISelectionCanvasContainer mCanvas;
        /// <summary>
        /// Stored here so the setting outlives EndMode and is given to the next frame; visible by
        /// default.
        /// </summary>
        private bool mControlPointVisibility = true;
        private bool mControlPointLink;

        /// <param name="canvas">要素編集の枠を描くキャンバス</param>
        public ElementManager(ISelectionCanvasContainer canvas)
        {
            mCanvas = canvas;
        }

        /// <inheritdoc/>
        public IFreeForm FreeForm { get; private set; }

        /// <inheritdoc/>
        public IUIFreeFormElementFrame ElementFrame { get; private set; }

        /// <inheritdoc/>
        public bool IsControlPointLink
        {
            get { return mControlPointLink; }
            set
            {
                // The field is set even with no frame, so Select applies the value to the next
                // frame it creates.
                mControlPointLink = value;
                if (ElementFrame != null)
                {
                    ElementFrame.IsControlPointLink = value;
                }
            }
        }

        /// <inheritdoc/>
        public bool IsActive()
        {
            // The factory may return null, so FreeForm can be set while this still reports false.
            return FreeForm != null && ElementFrame != null;
        }

        /// <summary>
        /// Editing another form ends the current edit first. Images and locked forms are not
        /// edited.
        /// </summary>
        public void Select(IFreeForm freeForm, bool needMessage)
        {
            if (freeForm == null || freeForm.IsImage || freeForm.Locked)
            {
                return;
            }
            // Re-selecting the form already being edited returns early, so its event handlers are
            // not subscribed a second time.
            if (FreeForm == freeForm && IsActive())
            {
                return;
            }
            // Unsubscribes the previous form and sends the end message; it returns at once when
            // nothing is being edited.
            EndMode();
            FreeForm = freeForm;
            ElementFrame = Owner.FreeFormFactory.CreateElementFrame(freeForm, mCanvas);
            if (ElementFrame != null)
            {
                ElementFrame.ControlPointVisibility = mControlPointVisibility;
                ElementFrame.IsControlPointLink = mControlPointLink;
            }
            // These handlers are removed only in EndMode, which reaches them through FreeForm, so
            // FreeForm must stay set while they are attached.
            freeForm.Element.ElementPointMouseDown += OnPointMouseDown;
            freeForm.Element.ElementPointMouseRightButtonDown += OnPointMouseRightButtonDown;
            freeForm.Element.ElementLineMouseDown += OnLineMouseDown;
            // Runs after FreeForm is assigned, so the selection state sees the new edit.
            Owner.SelectionManager.UpdateSelectionState();
            if (needMessage)
            {
                Owner.MessageCenter.Send(new ElementModeMessage_BeginMode());
            }
        }

        /// <inheritdoc/>
        public void EndMode()
        {
            if (FreeForm == null)
            {
                return;
            }
            // Unsubscribing must happen before FreeForm is cleared, because the property is the
            // only reference to the form.
            FreeForm.Element.ElementPointMouseDown -= OnPointMouseDown;
            FreeForm.Element.ElementPointMouseRightButtonDown -= OnPointMouseRightButtonDown;
            FreeForm.Element.ElementLineMouseDown -= OnLineMouseDown;
            (ElementFrame as UIBaseFreeFormElementFrame)?.Remove();
            ElementFrame = null;
            FreeForm = null;
            Owner.SelectionManager.UpdateSelectionState();
            // The end message is always sent, unlike the begin message in Select, which depends on
            // needMessage.
            Owner.MessageCenter.Send(new ElementModeMessage_EndMode());
        }

        /// <inheritdoc/>
        public void Update()
        {
            ElementFrame?.Update();
        }

        /// <inheritdoc/>
        public IEnumerable<IUIFreeFormElementPoint> GetSelectedPoints()
        {
            // With no frame this gives an empty sequence rather than null, so callers can use
            // Contains or Any directly.
            return ElementFrame?.GetSelectedPoints() ?? Enumerable.Empty<IUIFreeFormElementPoint>();
        }

        /// <inheritdoc/>
        public IEnumerable<IUIFreeFormElementPoint> GetSelectedStartEndPoints()
        {
            // ToList takes a snapshot, so later selection changes do not alter the returned
            // points.
            return GetSelectedPoints().Where(p => !p.IsControlPoint).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<IFreeFormSegment> GetSelectedSegments()
        {
            return ElementFrame?.GetSelectedSegments() ?? Enumerable.Empty<IFreeFormSegment>();
        }

        /// <summary>
        /// A plain press selects only the pressed point, with shift it is added or taken away;
        /// then the drag of the selected points begins.
        /// </summary>
        void OnPointMouseDown(object sender, SCElementPointMouseEventArgs e)
        {
            var point = e.ElementPoint;
            if (ElementFrame == null || point == null)
            {
                return;
            }
            bool shift = Global.InputDevices?.Keyboard?.Shift ?? false;
            // The state before the press decides the action. A plain press on an already selected
            // point keeps the whole selection, so the group can be dragged together.
            bool selected = GetSelectedPoints().Contains(point);
            if (shift)
            {
                if (selected)
                {
                    ElementFrame.DeselectPointOnly(point);
                }
                else
                {
                    ElementFrame.SelectPoint(point);
                }
            }
            else if (!selected)
            {
                ElementFrame.ClearSelectionPoint();
                ElementFrame.SelectPoint(point);
            }
            Owner.MessageCenter.Send(new SelectionMessage_ElementChanged());
            // Checked again because a shift press can deselect the point; in that case no drag
            // begins.
            if (GetSelectedPoints().Contains(point))
            {
                var pos = e.CanvasPosition;
                Owner.DragDropManager.BeginDragElementPoint(pos.X, pos.Y);
            }
        }

        void OnPointMouseRightButtonDown(object sender, SCElementPointMouseEventArgs e)
        {
            var point = e.ElementPoint;
            // A right press on a point that is already selected leaves the selection unchanged.
            if (ElementFrame == null || point == null || GetSelectedPoints().Contains(point))
            {
                return;
            }
            ElementFrame.ClearSelectionPoint();
            ElementFrame.SelectPoint(point);
            Owner.MessageCenter.Send(new SelectionMessage_ElementChanged());
        }

        /// <summary>
        /// A click on the outline adds a vertex at the nearest place on it.
        /// </summary>
        void OnLineMouseDown(object sender, SCElementLineMouseEventArgs e)
        {
            Owner.HistoryManager.Prohibit();
            // The comparison with true turns a missing frame (null) into false. The insertion
            // happens while history is prohibited, and its result is passed to Unprohibit.
            var inserted = (ElementFrame as UIBaseFreeFormElementFrame)?.InsertPoint(e.CanvasPosition) == true;
            Owner.HistoryManager.Unprohibit(inserted);
            if (inserted)
            {
                Edited();
            }
        }

        /// <inheritdoc/>
        public void InsertFreeFormPoint()
        {
            // With no selected segment nothing happens, and no undo step is pushed.
            if (ElementFrame == null || !GetSelectedSegments().Any())
            {
                return;
            }
            Owner.HistoryManager.PushDo();
            ElementFrame.InsertSegment();
            Edited();
        }

        /// <summary>
        /// The whole form is removed when no segment would be left.
        /// </summary>
        public void DeleteFreeFormPoint()
        {
            if (ElementFrame == null)
            {
                return;
            }
            // The points are copied into a list before DeleteSegment changes the frame's
            // selection.
            var points = new UIFreeFormElementPointList();
            points.AddRange(GetSelectedPoints());
            if (points.Count == 0)
            {
                return;
            }
            Owner.HistoryManager.PushDo();
            ElementFrame.DeleteSegment(points);
            // The form is kept in a local because EndMode clears FreeForm before RemoveObject
            // needs it.
            var form = FreeForm;
            if (form.IsBlank())
            {
                EndMode();
                Owner.SelectionManager.RemoveObject(form);
                return;
            }
            Edited();
        }

        /// <inheritdoc/>
        public void SetSegmentType(FreeFormSegmentType type)
        {
            if (ElementFrame == null || !GetSelectedSegments().Any())
            {
                return;
            }
            Owner.HistoryManager.PushDo();
            ElementFrame.SetSegmentType(type);
            Edited();
        }

        /// <inheritdoc/>
        public void SetControlPointVisibility(bool visible)
        {
            mControlPointVisibility = visible;
            if (ElementFrame != null)
            {
                ElementFrame.ControlPointVisibility = visible;
            }
        }

        /// <inheritdoc/>
        public void OpenOutline()
        {
            if (ElementFrame == null || !ElementFrame.CanOpenPath())
            {
                return;
            }
            Owner.HistoryManager.PushDo();
            ElementFrame.OpenPath();
            Edited();
        }

        /// <inheritdoc/>
        public void CloseOutline()
        {
            if (ElementFrame == null || !ElementFrame.CanClosePath())
            {
                return;
            }
            Owner.HistoryManager.PushDo();
            ElementFrame.ClosePath();
            Edited();
        }

        /// <summary>
        /// Every relation of the selected points moves once, even when a vertex and its own
        /// control point are both selected; with the link on, opposite control points mirror the
        /// move.
        /// </summary>
        public void MoveElementPointBy(double x, double y)
        {
            // Materialized once so the same points serve both for collecting relations and for the
            // repaint below.
            var points = GetSelectedPoints().ToList();
            if (points.Count == 0)
            {
                return;
            }
            var moving = new List<FreeFormPointRelation>();
            var opposite = new HashSet<FreeFormPointRelation>();
            foreach (var p in points)
            {
                // The list with a Contains check keeps order and skips duplicates. A vertex and
                // its own control point share relations, so each shared relation is moved only
                // once.
                foreach (var r in p.Segments.Points.Concat(p.RelationPoints))
                {
                    if (!moving.Contains(r))
                    {
                        moving.Add(r);
                    }
                }
                if (mControlPointLink)
                {
                    opposite.UnionWith(p.OppositePoints);
                }
            }
            // Relations already being moved are taken out of the mirrored set, so no relation is
            // both moved and mirrored.
            opposite.ExceptWith(moving);
            FreeForm.MovePointBy(x, y, moving, opposite);
            // Only the points affected by the selected points are repainted, each one once.
            ElementFrame.Update(points.SelectMany(ElementFrame.GetRepaintPoint).Distinct());
            Owner.MessageCenter.Send(new SelectionMessage_ElementChanged());
        }

        /// <summary>
        /// The first selected point goes to the next grid line in the direction; the others keep
        /// their distance to it.
        /// </summary>
        public void MovePointToNearestGrid(MovingDir dir)
        {
            var first = GetSelectedPoints().FirstOrDefault();
            var grid = Owner.CanvasManager.GridSize;
            // A grid size of zero or less would give a division by zero in NextGrid, so the move
            // is skipped.
            if (first == null || grid <= 0)
            {
                return;
            }
            // Only the first point sets the step. For example, with x = 25, grid 10 and direction
            // right, NextGrid gives 30, dx = 5, and every selected point moves by 5.
            var p = first.Coordinate;
            double dx = 0, dy = 0;
            switch (dir)
            {
                case MovingDir.left: dx = NextGrid(p.X, grid, -1) - p.X; break;
                case MovingDir.right: dx = NextGrid(p.X, grid, 1) - p.X; break;
                case MovingDir.up: dy = NextGrid(p.Y, grid, -1) - p.Y; break;
                case MovingDir.down: dy = NextGrid(p.Y, grid, 1) - p.Y; break;
            }
            MoveElementPointBy(dx, dy);
        }

        /// <summary>
        /// The grid line strictly beyond value in the direction; e.g. 25 on a 10 grid gives 20
        /// towards smaller values and 30 towards larger ones, and 20 gives 10 and 30.
        /// </summary>
        static double NextGrid(double value, double grid, int direction)
        {
            // The tolerance is measured in grid units. A value within 1e-6 of a grid line counts
            // as lying on it. For example, 29.9999999 moving right gives floor(2.99999999 + 1e-6)
            // = 3, which is 40, not a tiny step onto 30.
            const double eps = 1e-6;
            return direction < 0
                ? Math.Ceiling(value / grid - eps) * grid - grid
                : Math.Floor(value / grid + eps) * grid + grid;
        }

        /// <summary>
        /// An edit of the form's figures is announced; each edit records its undo step before it changes anything.
        /// </summary>
        void Edited()
        {
            // Only sends the message; callers push their undo step before they change the form.
            Owner.MessageCenter.Send(new SelectionMessage_ElementChanged());
        }
    }
}
