/*
 * Groups and the selection share this code to treat their members as one object. Edits go to every
 * member in turn, and each posts one change message for the whole object. Bounds are the union of
 * the members' own rotated bounds and are cached in a frame that every change clears. The object's
 * angle is kept apart from the members. Adding to a group, ungrouping and scaling fold that angle
 * into the members first, by moving each one round the shared centre and adding the angle to its
 * own. Subclasses plug in through the Before/After add and remove hooks and read the removal flags
 * while a Remove runs.
 */
using System.Linq;
using ScanCanvas.Collections;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;

namespace ScanCanvas.Group
{
    /// <summary>
    /// Several objects handled as one: the base of groups and of the selection. The members keep
    /// their geometry; this object's angle turns them all about the centre of their joined bounds
    /// when they are drawn.
    /// </summary>
    public abstract class MultipleObjects : BaseScanCanvasObject, IMultipleObjects
    {
        /// <summary>
        /// Caches the bounds; every method that changes members or angle clears it, so nothing
        /// reads stale bounds.
        /// </summary>
        private readonly MultipleObjectsFrame mFrame;
        /// <summary>
        /// Degrees, kept within (-360, 360) by the Angle setter; a few methods write it directly to
        /// skip the setter's redraw.
        /// </summary>
        private double mAngle;

        /// <summary>
        /// Set while a member is removed to be added elsewhere, so it is not put back.
        /// </summary>
        protected bool Removing { get; private set; }

        /// <summary>
        /// Set while a member is removed by force.
        /// </summary>
        protected bool IsRemoveForce { get; private set; }

        /// <summary>
        /// Whether removing the second last member ends group editing.
        /// </summary>
        protected bool Need1Check { get; private set; } = true;

        /// <summary>
        /// Whether a removed member leaves the selection.
        /// </summary>
        protected bool ClearSelectionState { get; set; } = true;

        protected MultipleObjects(IGroupManager owner, string name, bool needMessage)
            : base(owner.Owner, name)
        {
            Owner = owner;
            Items = new Collections<IScanCanvasObject>(owner.ItemOrder);
            mFrame = new MultipleObjectsFrame(this);
        }

        public IGroupManager Owner { get; }

        public ICollection2<IScanCanvasObject> Items { get; }

        public override SCObjectFrame ObjFrame => mFrame;

        public override double Angle
        {
            get => mAngle;
            set
            {
                // C# % keeps the sign, so 370 becomes 10 and -390 becomes -30.
                mAngle = value % 360;
                mFrame.ClearCache();
                SendUpdateFigure(this);
            }
        }

        public DoublePoint CenterPoint => GetBounds().CenterPoint;

        /// <summary>
        /// The members' bounds are not tracked, so they count as changed and are joined anew.
        /// </summary>
        public bool IsBoundsChanged => true;

        public Rect GetBounds()
        {
            // With no members the result stays this starting Rect.Empty().
            var r = Rect.Empty();
            foreach (var item in Items.Items)
            {
                // RotatedBounds includes each member's own angle but not this object's angle.
                r = Rect.Union(r, item.ObjFrame.RotatedBounds.Rect);
            }
            return r;
        }

        public Rect GetBorderRect(bool withStroke)
        {
            var r = Rect.Empty();
            // Reaches free forms at any depth through Forms; anything that is not a BaseFreeForm
            // adds nothing.
            foreach (var form in Items.Items.SelectMany(Forms).OfType<BaseFreeForm>())
            {
                var bounds = form.GetActualPathGeometry().GetBounds();
                // Half the stroke is added on each side, since the stroke is centred on the path:
                // a stroke of 4 widens each edge by 2.
                r = Rect.Union(r, withStroke ? bounds.Inflate(form.StrokeThickness / 2.0) : bounds);
            }
            return r;
        }

        /// <summary>
        /// Adds the object on top. A group takes it out of its layer or former group first.
        /// </summary>
        public virtual int Add(IScanCanvasObject item)
        {
            BeforeAdd(item);
            if (this is IGroup)
            {
                // The layer is found by id, so a member held directly by a layer leaves it through
                // RemoveForGroup and its figure stays on the canvas.
                Manager.LayerManager.FindLayer(item.Id)?.RemoveForGroup(item);
                item.ParentLayer = null;
                // Groups inside groups keep no angle of their own.
                (item as MultipleObjects)?.ResetChildrenAngle();
            }
            // An object already held keeps its index and is not reordered.
            int index = Items.IndexOf(item);
            if (index < 0)
            {
                // The top of the drawing order is the end of the list when TopIsLast is set,
                // otherwise the front, so the new member lands on top either way.
                index = Manager.TopIsLast ? Items.Add(item) : Items.Move(0, item);
            }
            mFrame.ClearCache();
            AfterAdd(item);
            return index;
        }

        public int Move(int index, IScanCanvasObject item)
        {
            // Members of a group lose any layer link; the z-order of the whole canvas is then
            // re-sorted.
            int r = Items.Move(index, item);
            if (this is IGroup)
            {
                item.ParentLayer = null;
            }
            mFrame.ClearCache();
            ZIndexSolver.Sort(Manager);
            return r;
        }

        public virtual void Remove(IScanCanvasObject item)
        {
            // Removing a non-member does nothing and runs no hooks.
            if (Items.IndexOf(item) < 0)
            {
                return;
            }
            BeforeRemove(item);
            Items.Remove(item);
            mFrame.ClearCache();
            AfterRemove(item);
        }

        public void RemoveForAdd(IScanCanvasObject item)
        {
            // The flag holds only while Remove runs; finally resets it even if Remove throws.
            // RemoveForce and RemoveWithout1Check work the same way.
            Removing = true;
            try
            {
                Remove(item);
            }
            finally
            {
                Removing = false;
            }
        }

        public void RemoveForce(IScanCanvasObject item)
        {
            IsRemoveForce = true;
            try
            {
                Remove(item);
            }
            finally
            {
                IsRemoveForce = false;
            }
        }

        public void RemoveWithout1Check(IScanCanvasObject item)
        {
            Need1Check = false;
            try
            {
                Remove(item);
            }
            finally
            {
                Need1Check = true;
            }
        }

        /// <summary>
        /// Empties the member list without messages.
        /// </summary>
        public virtual void Clear()
        {
            // No hooks run and the angle is not handed on, so members keep only their own
            // rotation.
            Items.Clear();
            mFrame.ClearCache();
        }

        protected virtual void BeforeAdd(IScanCanvasObject item)
        {
        }

        protected virtual void AfterAdd(IScanCanvasObject item)
        {
        }

        protected virtual void BeforeRemove(IScanCanvasObject item)
        {
        }

        protected virtual void AfterRemove(IScanCanvasObject item)
        {
        }

        /// <summary>
        /// Hands the members to the container of this object, without messages. The selection
        /// has no container and only lets its members go.
        /// </summary>
        protected void MoveItemsToParent()
        {
            // The snapshot from ToList lets members leave Items inside the loop. Members go to the
            // end of the parent's list, and any the parent already holds are skipped. ParentLayer
            // becomes null when the parent is a group, not a layer.
            var parent = Manager.FindContainer(this);
            foreach (var item in Items.Items.ToList())
            {
                Items.Remove(item);
                if (parent == null || parent.Items.IndexOf(item) >= 0)
                {
                    continue;
                }
                parent.Items.Add(item);
                item.ParentLayer = parent as ILayer;
            }
            mFrame.ClearCache();
        }

        /// <summary>
        /// Lets the members go, with the rotation this object gave them.
        /// </summary>
        public virtual void Ungrouping()
        {
            // Must run first: once the members have left, the centre and the members to turn are
            // gone.
            ResetChildrenAngle();
            MoveItemsToParent();
        }

        public void ResetChildrenAngle()
        {
            // With no angle the members are already where they are drawn.
            if (mAngle == 0)
            {
                return;
            }
            // Taken before any member moves, since each move changes the bounds. Example: angle 90
            // about centre (0, 0); a member centred at (10, 0) is moved so its centre is that
            // point turned 90 degrees about (0, 0), still 10 away, and its own angle goes from 30
            // to 120.
            var center = CenterPoint;
            var angle = mAngle;
            mAngle = 0;
            foreach (var item in Items.Items.ToList())
            {
                var c = item.ObjFrame.Bounds.CenterPoint;
                var turned = c.RotateAround(angle, center);
                item.MoveBy(turned.X - c.X, turned.Y - c.Y, UnitConverter.Unit.sc);
                item.Angle += angle;
            }
            mFrame.ClearCache();
            SendUpdateFigure(this);
        }

        public override IScanCanvasObject Clone(IManager manager, bool needMessage)
        {
            return GroupClone(manager, needMessage, GroupType.Asset);
        }

        /// <summary>
        /// A group of the given type in the manager holding clones of the members.
        /// </summary>
        protected IScanCanvasObject GroupClone(IManager manager, bool needMessage, GroupType groupType, RhinestoneArrrangementParam arrangeParam = null)
        {
            // A selection copy is never an asset; only an IGroup passes its IsAsset on.
            var group = manager.GroupManager.Create(Name, (this as IGroup)?.IsAsset ?? false, needMessage, groupType, arrangeParam);
            foreach (var item in Items.Items)
            {
                var clone = item.Clone(manager, needMessage);
                // Clones go straight into Items, not through Add, so no layer lookup, hook or
                // angle reset happens.
                clone.ParentLayer = null;
                group.Items.Add(clone);
            }
            var copy = group as MultipleObjects;
            if (copy != null)
            {
                // Written to the field, so no redraw happens before the copy is placed; angle,
                // visibility and locking are copied only when the new group is a MultipleObjects.
                copy.mAngle = mAngle;
                copy.SetVisibleOnly(Visible);
                copy.SetLockedOnly(Locked);
            }
            return group;
        }

        public override IScanCanvasObject FindScanCanvasObjectByName(string name)
        {
            // Depth first: this object, then each member's subtree in list order; the first match
            // wins.
            if (Name == name)
            {
                return this;
            }
            foreach (var item in Items.Items)
            {
                var found = item.FindScanCanvasObjectByName(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public override void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            // One Move message is posted for the whole object after every member has moved.
            foreach (var item in Items.Items.ToList())
            {
                item.MoveBy(dx, dy, unit);
            }
            mFrame.ClearCache();
            PostChangeMessage(ChangePropOperation.Move);
        }

        public override void Rotate(double angle)
        {
            // Goes through the setter, so the angle is normalised, the cache cleared and the
            // figure redrawn before the message.
            Angle = angle;
            PostChangeMessage(ChangePropOperation.Rotate);
        }

        public override void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            var bounds = GetBounds();
            // A size of 0 gives a rate of 1 and leaves that axis alone. Example: bounds width 200,
            // requested 300 SC, rate 1.5.
            StretchByRate(Rate(UnitConverter.ToSC(width, unit), bounds.Width), Rate(UnitConverter.ToSC(height, unit), bounds.Height), pos);
        }

        /// <summary>
        /// Scales the members in this object's own axes; the point at <paramref name="pos"/>
        /// stays where it is drawn.
        /// </summary>
        public override void StretchByRate(double scaleX, double scaleY, PointPosition pos)
        {
            var before = GetBounds();
            // The fixed point on the unrotated bounds, and where it is drawn with this object's
            // angle about the old centre.
            var fix = before.GetPoint(pos);
            var drawnBefore = fix.RotateAround(mAngle, before.CenterPoint);
            // ScaleAt hands the angle to the members first, so mAngle is 0 at the next line and
            // drawnAfter equals fix; the members are then shifted so that point lands back on
            // drawnBefore.
            ScaleAt(scaleX, scaleY, fix);
            var drawnAfter = fix.RotateAround(mAngle, GetBounds().CenterPoint);
            foreach (var item in Items.Items)
            {
                item.MoveBy(drawnBefore.X - drawnAfter.X, drawnBefore.Y - drawnAfter.Y, UnitConverter.Unit.sc);
            }
            mFrame.ClearCache();
            SendUpdateFigure(this);
            PostChangeMessage(ChangePropOperation.Stretch);
        }

        public override void ScaleAt(double scaleX, double scaleY, DoublePoint origin)
        {
            // Folds the angle in first so the members, not this object, carry the rotation when
            // scaled about the origin in canvas axes.
            ResetChildrenAngle();
            foreach (var item in Items.Items.OfType<BaseScanCanvasObject>())
            {
                item.ScaleAt(scaleX, scaleY, origin);
            }
            mFrame.ClearCache();
        }

        public override void FlipHorizontal()
        {
            // Mirrors about the vertical line through the centre, so the bounds stay in place.
            MirrorAt(true, GetBounds().CenterX);
            PostChangeMessage(ChangePropOperation.Rotate);
        }

        public override void FlipVertical()
        {
            MirrorAt(false, GetBounds().CenterY);
            PostChangeMessage(ChangePropOperation.Rotate);
        }

        public override void MirrorAt(bool horizontal, double axis)
        {
            foreach (var item in Items.Items.OfType<BaseScanCanvasObject>())
            {
                item.MirrorAt(horizontal, axis);
            }
            // A mirror reverses the turning direction, so an angle of 30 becomes -30.
            mAngle = -mAngle;
            mFrame.ClearCache();
            SendUpdateFigure(this);
        }

        public override void SetFillColor(long color)
        {
            // Each colour and line setter forwards the value to every member and posts one message
            // for the whole object.
            foreach (var item in Items.Items)
            {
                item.SetFillColor(color);
            }
            PostChangeMessage(ChangePropOperation.Other);
        }

        public override void SetStrokeColor(long color)
        {
            foreach (var item in Items.Items)
            {
                item.SetStrokeColor(color);
            }
            PostChangeMessage(ChangePropOperation.Other);
        }

        public override void SetStrokeThickness(double thickness, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            foreach (var item in Items.Items)
            {
                item.SetStrokeThickness(thickness, unit);
            }
            PostChangeMessage(ChangePropOperation.Other);
        }

        public override void SetPierceSpacing(double spacing, UnitConverter.Unit unit)
        {
            foreach (var item in Items.Items)
            {
                item.SetPierceSpacing(spacing, unit);
            }
            PostChangeMessage(ChangePropOperation.Other);
        }

        public override void SetLineCutDraw(LineProperty.CutDrawType cutDraw)
        {
            foreach (var item in Items.Items)
            {
                item.SetLineCutDraw(cutDraw);
            }
            // This setter posts its own operation code instead of Other.
            PostChangeMessage(ChangePropOperation.SCOP_ST_SetCutDrawType);
        }

        public override void SetLineType(LineProperty.LineType line)
        {
            foreach (var item in Items.Items)
            {
                item.SetLineType(line);
            }
            PostChangeMessage(ChangePropOperation.Other);
        }

        /// <summary>
        /// Starts a drag of every member.
        /// </summary>
        protected void BeginMoving()
        {
            foreach (var form in Items.Items.SelectMany(Forms))
            {
                // Each free form at any depth begins the drag about this object's centre, with
                // this object passed along.
                form.Figure.BeginMoving(false, false, true, CenterPoint, this);
            }
        }

        /// <summary>
        /// Ends a drag of every member.
        /// </summary>
        protected void EndMoving()
        {
            foreach (var form in Items.Items.SelectMany(Forms))
            {
                form.Figure.EndMoving();
            }
        }

        public override void BeforeRemoveByContainer()
        {
            // If this object is the group being edited, editing ends before its members are told.
            if (Manager.EditModeManager.EditMode?.Group == this)
            {
                Manager.EditModeManager.EndGroupEditor();
            }
            foreach (var item in Items.Items.ToList())
            {
                item.BeforeRemoveByContainer();
            }
        }

        public override void FastRemove()
        {
            foreach (var item in Items.Items.ToList())
            {
                item.FastRemove();
            }
        }

        /// <summary>
        /// The free forms in the object, at any depth.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<IFreeForm> Forms(IScanCanvasObject obj)
        {
            var form = obj.AsFreeForm();
            if (form != null)
            {
                return new[] { form };
            }
            // A free form yields itself, a container yields the forms of its members, and anything
            // else yields nothing.
            return (obj as ISCObjectContainer)?.Items.Items.SelectMany(Forms) ?? Enumerable.Empty<IFreeForm>();
        }

        private static double Rate(double size, double current)
        {
            // An empty or negative size gives 1 instead of dividing by zero.
            return current > 0 ? size / current : 1;
        }
    }
}
