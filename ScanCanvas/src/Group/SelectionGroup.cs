/*
 * Represents the current selection as a temporary group whose Id is forced to 0. Edits follow one
 * pattern: a preview message lets listeners veto the change, the cached frame is cleared, and the
 * change is applied either to the single item directly or, with several items, to the group as a
 * whole. A change-property message then announces what kind of change happened. Move requests
 * become a delta from the top-left of BoundsForMove and all go through MoveBy. BeginDragDropMoving
 * and EndDragDropMoving bracket a drag, and during a drag MoveBy also sends figure updates.
 */
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Group
{
    public class SelectionGroup : MultipleObjects, ISelectionGroup
    {
        /// <summary>
        /// True only between BeginDragDropMoving and EndDragDropMoving; both check it, so a
        /// repeated begin or end call is ignored.
        /// </summary>
        bool IsMoving;

        public SelectionGroup(IGroupManager owner, string name)
            : base(owner, name, false)
        {
            // 選択状態のグループは、今はIdを払い出さない仕様。
            Owner.Owner.MessageCenter.Post(new GroupMessage_Create(this));
            ForceSetId(0);
        }

        public override void Rotate(double angle)
        {
            // If any listener vetoes, nothing changes and no change-property message is sent.
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Rotate))
                return;

            // Cleared first so that bounds read during the change are rebuilt from the items'
            // current state.
            ObjFrame.ClearCache();

            // A single item rotates on its own rather than with the group frame; with zero items
            // nothing rotates, but the Rotate message is still sent.
            int count = Items.Count;
            if (count == 1)
            {
                Items[0].Rotate(angle);
            }
            else if (count > 1)
            {
                base.Rotate(angle);
            }

            PostChangeProperty(ChangePropOperation.Rotate);
        }

        public override void Remove(IScanCanvasObject obj)
        {
            base.Remove(obj);
        }

        public override void Clear()
        {
            // 子アイテムを親キャンバスに移動。
            ResetChildrenAngle();
            // Angles are reset before the items are handed to the parent, and both steps run
            // before the base empties the list, which would otherwise leave nothing to hand over.
            MoveItemsToParent();
            base.Clear();
        }

        public override void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Stretch))
                return;

            ObjFrame.ClearCache();

            int count = Items.Count;
            if (count == 1)
            {
                Items[0].StretchBySize(width, height, pos, unit);
            }
            else if (count > 1)
            {
                base.StretchBySize(width, height, pos, unit);
            }

            PostChangeProperty(ChangePropOperation.Stretch);
        }

        /// <summary>
        /// Only the width changes. It is converted to sc units and paired with the current height
        /// of the single item or, with several items, of the group frame, so both sizes reach
        /// StretchBySize in the same unit.
        /// </summary>
        public void StretchBySizeX(double width, PointPosition pos, UnitConverter.Unit unit)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Stretch))
                return;

            ObjFrame.ClearCache();

            int count = Items.Count;
            if (count == 1)
            {
                Items[0].StretchBySize(width.ToSC(unit), Items[0].ObjFrame.Bounds.Height, pos, UnitConverter.Unit.sc);
            }
            else if (count > 1)
            {
                base.StretchBySize(width.ToSC(unit), ObjFrame.Bounds.Height, pos, UnitConverter.Unit.sc);
            }

            PostChangeProperty(ChangePropOperation.Stretch);
        }
        /// <summary>
        /// Mirrors StretchBySizeX: the current width is kept, and only the height is converted and
        /// applied.
        /// </summary>
        public void StretchBySizeY(double height, PointPosition pos, UnitConverter.Unit unit)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Stretch))
                return;

            ObjFrame.ClearCache();

            int count = Items.Count;
            if (count == 1)
            {
                Items[0].StretchBySize(Items[0].ObjFrame.Bounds.Width, height.ToSC(unit), pos, UnitConverter.Unit.sc);
            }
            else if (count > 1)
            {
                base.StretchBySize(ObjFrame.Bounds.Width, height.ToSC(unit), pos, UnitConverter.Unit.sc);
            }

            PostChangeProperty(ChangePropOperation.Stretch);
        }

        public override void StretchByRate(double scaleX, double scaleY, PointPosition pos)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Stretch))
                return;

            ObjFrame.ClearCache();

            int count = Items.Count;
            if (count == 1)
            {
                Items[0].StretchByRate(scaleX, scaleY, pos);
            }
            else if (count > 1)
            {
                base.StretchByRate(scaleX, scaleY, pos);
            }

            PostChangeProperty(ChangePropOperation.Stretch);
        }

        public void UpdateItems()
        {
            // A zero move runs the whole of MoveBy, including the veto check and the Move message,
            // so items and listeners refresh without anything shifting.
            MoveBy(0, 0, UnitConverter.Unit.sc);
        }

        public void Init()
        {
            Angle = 0;
        }

        /// <summary>
        /// Result starts true and is read right after Send returns, so a handler cancels the edit
        /// by setting it to false during the send; with no handler, the edit goes ahead.
        /// </summary>
        bool CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation op)
        {
            SCObjectMessage_PreviewChangeProperty msg = new SCObjectMessage_PreviewChangeProperty(this, op);
            msg.Result = true;

            Owner.Owner.MessageCenter.Send(msg);

            return msg.Result;
        }

        public void PostChangeProperty(ChangePropOperation op)
        {
            Owner.Owner.MessageCenter.Send(new SelectionGroupMessage_ChangeProperty(op));
        }

        public override void SetFillColor(long color)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            // Property setters apply to every item one by one, even when there is only one, and
            // report ChangePropOperation.Other.
            foreach (var item in Items.Items)
            {
                item.SetFillColor(color);
            }
            PostChangeProperty(ChangePropOperation.Other);
        }

        public override void SetStrokeColor(long color)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            foreach (var item in Items.Items)
            {
                item.SetStrokeColor(color);
            }
            PostChangeProperty(ChangePropOperation.Other);
        }

        public override void SetStrokeThickness(double thickness, UnitConverter.Unit unit)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            foreach (var item in Items.Items)
            {
                item.SetStrokeThickness(thickness, unit);
            }
            PostChangeProperty(ChangePropOperation.Other);
        }

        public override void SetPierceSpacing(double spacing, UnitConverter.Unit unit)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            foreach (var item in Items.Items)
            {
                item.SetPierceSpacing(spacing, unit);
            }
            PostChangeProperty(ChangePropOperation.Other);
        }

        public override void SetLineCutDraw(LineProperty.CutDrawType cutDraw)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            foreach (var item in Items.Items)
            {
                item.SetLineCutDraw(cutDraw);
            }
            PostChangeProperty(ChangePropOperation.Other);
        }

        public override void SetLineType(LineProperty.LineType line)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            foreach (var item in Items.Items)
            {
                item.SetLineType(line);
            }
            PostChangeProperty(ChangePropOperation.Other);
        }

        public override void MoveBy(double dx, double dy, UnitConverter.Unit unit)
        {
            // Moves are vetoed through the PropertyChange operation, not a Move one.
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            base.MoveBy(dx, dy, unit);

            // During a drag, each step also pushes a figure update for the group.
            if (IsMoving)
                SendUpdateFigure(this);

            PostChangeProperty(ChangePropOperation.Move);
        }

        public void BeginDragDropMoving()
        {
            if (IsMoving)
                return;

            IsMoving = true;

            BeginMoving();
        }

        public void EndDragDropMoving()
        {
            if (!IsMoving)
                return;

            IsMoving = false;

            EndMoving();
        }

        public override void MoveX(double x, UnitConverter.Unit unit)
        {
            // Keeps the current top edge and moves only horizontally; MoveY likewise keeps the
            // left edge.
            double ex = x.ToSC(unit);

            Move(ex, BoundsForMove().Top, UnitConverter.Unit.sc);
        }

        public override void MoveY(double y, UnitConverter.Unit unit)
        {
            double ey = y.ToSC(unit);

            Move(BoundsForMove().Left, ey, UnitConverter.Unit.sc);
        }

        public override void Move(double x, double y, UnitConverter.Unit unit)
        {
            // Example: with the BoundsForMove top-left at (100, 50) and a target of (120, 50) in
            // sc units, dx is 20 and dy is 0, so MoveBy shifts the selection 20 to the right.
            var topLeft = BoundsForMove().GetPoint(PointPosition.TopLeft);

            double dx = x.ToSC(unit) - topLeft.X;
            double dy = y.ToSC(unit) - topLeft.Y;

            MoveBy(dx, dy, UnitConverter.Unit.sc);
        }

        /// <summary>
        /// With a single item, that item's own bounds are used, so move targets refer to its frame
        /// rather than to the group frame.
        /// </summary>
        public Rect BoundsForMove()
        {
            if (Items.Count == 1)
                return Items.Items[0].ObjFrame.Bounds;
            return ObjFrame.Bounds;
        }

        /// <summary>
        /// Unlike Move, each item is moved to the same target position on its own, so neither
        /// MoveBy nor the drag figure update is involved.
        /// </summary>
        public void MoveAll(double x, double y, UnitConverter.Unit unit)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.PropertyChange))
                return;

            ObjFrame.ClearCache();

            foreach (var item in Items.Items)
            {
                item.Move(x, y, unit);
            }

            PostChangeProperty(ChangePropOperation.Move);
        }

        public override void MoveByCentralCoordinate(double x, double y, UnitConverter.Unit unit)
        {
            MoveByCentralCoordinate(this, BoundsForMove(), x, y, unit);
        }

        public void FlipHorizontalAll()
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Rotate))
                return;

            ObjFrame.ClearCache();

            // Flips reuse the Rotate operation for both the veto and the change message.
            int count = Items.Count;
            if (count == 1)
            {
                Items[0].FlipHorizontal();
            }
            else if (count > 1)
            {
                FlipHorizontal();
            }

            // Cleared again after the flip so the next bounds read reflects the flipped layout.
            ObjFrame.ClearCache();
            PostChangeProperty(ChangePropOperation.Rotate);
        }

        public void FlipVerticalAll()
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Rotate))
                return;

            ObjFrame.ClearCache();

            int count = Items.Count;
            if (count == 1)
            {
                Items[0].FlipVertical();
            }
            else if (count > 1)
            {
                FlipVertical();
            }

            PostChangeProperty(ChangePropOperation.Rotate);
        }

        public void AlignFreeForm(FreeFormAlignment.Position pos)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Rotate))
                return;

            ObjFrame.ClearCache();

            // Works on the selection manager's items rather than this group's list. Angles are
            // reset so alignment uses unrotated frames, then the same objects are selected again
            // and the selection is refreshed.
            var list = Manager.SelectionManager.Items;
            ResetChildrenAngle();
            var align = new FreeFormAlignment(list);
            align.Align(pos);

            Manager.SelectionManager.Select(list.ToArray());
            Manager.SelectionManager.Update(list);

            PostChangeProperty(ChangePropOperation.Rotate);
        }

        public void DistributeFreeForm(FreeFormAlignment.Position pos, double? spacing)
        {
            if (!CanPreviewChange(SCObjectMessage_PreviewChangeProperty.Operation.Rotate))
                return;

            ObjFrame.ClearCache();

            var list = Manager.SelectionManager.Items;
            ResetChildrenAngle();
            var align = new FreeFormAlignment(list);
            // A null spacing is passed straight to Distribute, which decides how to handle it.
            align.Distribute(pos, spacing);

            Manager.SelectionManager.Select(list.ToArray());
            Manager.SelectionManager.Update(list);

            PostChangeProperty(ChangePropOperation.Rotate);
        }
    }
}
