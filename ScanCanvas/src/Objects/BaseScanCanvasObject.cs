using System;
using System.Linq;
using ScanCanvas.Collections;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// What free forms and groups share: name, visibility, lock, container, the walk up through
    /// the groups around the object, and moves expressed through <see cref="MoveBy"/>.
    /// </summary>
    public abstract class BaseScanCanvasObject : CollectableBase, IScanCanvasObject
    {
        private string mName;
        private bool mVisible = true;
        private bool mLocked;

        protected BaseScanCanvasObject(IManager manager, string name)
        {
            Manager = manager;
            mName = name;
        }

        public IManager Manager { get; protected set; }

        public string Name
        {
            get => mName;
            set
            {
                mName = value;
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        public bool Visible
        {
            get => mVisible;
            set
            {
                SetVisibleOnly(value);
                if (value)
                {
                    ShowParentGroup(Manager, this);
                }
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        public bool Locked
        {
            get => mLocked;
            set
            {
                SetLockedOnly(value);
                PostChangeMessage(ChangePropOperation.SCOP_Lock);
            }
        }

        public abstract double Angle { get; set; }

        public ILayer ParentLayer { get; set; }

        public IBaseSCObjectContainer Parent => Manager.FindContainer(this);

        public bool Selected => Manager.SelectionManager.IsSelected(this);

        public abstract SCObjectFrame ObjFrame { get; }

        /// <summary>
        /// Raised after a property or the geometry changed.
        /// </summary>
        public event EventHandler<SCObjectArgs> PropertyChanged;

        /// <summary>
        /// A text-on-path group, or a member of one.
        /// </summary>
        public bool IsPathFitting => this is PathFittingGroup || Manager.GroupManager.FindGroup(this) is PathFittingGroup;

        public bool IsGroup() => this is IGroup;

        public IGroup AsGroup() => this as IGroup;

        public bool IsFreeForm() => this is IFreeForm;

        public IFreeForm AsFreeForm() => this as IFreeForm;

        public bool IsRhinestoneGroup() => this is RhinestoneGroup;

        public bool IsReadyMadeRhinestoneGroup() => this is ReadyMadeRhinestoneGroup;

        public bool IsOrderMadeRhinestoneGroup() => this is OrderMadeRhinestoneGroup;

        public virtual IFigure GetFigure() => null;

        public double GetAngleWithGroup()
        {
            var angle = Angle;
            for (var m = Manager.GroupManager.FindMultipleObjects(this); m != null; m = Manager.GroupManager.FindMultipleObjects(m))
            {
                angle += m.Angle;
            }
            return angle;
        }

        public Rect GetBoundsWithGroup()
        {
            var bounds = ObjFrame.Bounds;
            var center = bounds.CenterPoint;
            var drawn = ToDrawn(center);
            return bounds.Move(drawn.X - center.X, drawn.Y - center.Y);
        }

        /// <summary>
        /// Where a point of this object's frame is drawn once the groups around it turn it.
        /// </summary>
        protected DoublePoint ToDrawn(DoublePoint p)
        {
            for (var m = Manager.GroupManager.FindMultipleObjects(this); m != null; m = Manager.GroupManager.FindMultipleObjects(m))
            {
                if (m.Angle != 0)
                {
                    p = p.RotateAround(m.Angle, m.CenterPoint);
                }
            }
            return p;
        }

        public abstract IScanCanvasObject Clone(IManager manager, bool needMessage);

        public virtual IScanCanvasObject FindScanCanvasObjectByName(string name)
        {
            return Name == name ? this : null;
        }

        public abstract void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        public virtual void Move(double x, double y, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            var bounds = ObjFrame.Bounds;
            MoveBy(UnitConverter.ToSC(x, unit) - bounds.Left, UnitConverter.ToSC(y, unit) - bounds.Top, UnitConverter.Unit.sc);
        }

        public virtual void MoveX(double x, UnitConverter.Unit unit)
        {
            Move(UnitConverter.ToSC(x, unit), ObjFrame.Bounds.Top, UnitConverter.Unit.sc);
        }

        public virtual void MoveY(double y, UnitConverter.Unit unit)
        {
            Move(ObjFrame.Bounds.Left, UnitConverter.ToSC(y, unit), UnitConverter.Unit.sc);
        }

        public virtual void MoveByCentralCoordinate(double x, double y, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            MoveByCentralCoordinate(this, ObjFrame.Bounds, x, y, unit);
        }

        /// <summary>
        /// Moves the object so the centre of the given bounds comes to the point.
        /// </summary>
        protected static void MoveByCentralCoordinate(IScanCanvasObject obj, Rect bounds, double x, double y, UnitConverter.Unit unit)
        {
            obj.MoveBy(UnitConverter.ToSC(x, unit) - bounds.CenterX, UnitConverter.ToSC(y, unit) - bounds.CenterY, UnitConverter.Unit.sc);
        }

        public abstract void Rotate(double angle);

        public abstract void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        public abstract void StretchByRate(double scaleX, double scaleY, PointPosition pos);

        /// <summary>
        /// Scales the object about a point in the axes of its container, as a stretched group
        /// scales its members.
        /// </summary>
        public abstract void ScaleAt(double scaleX, double scaleY, DoublePoint origin);

        /// <summary>
        /// Mirrors the object across a vertical line at x = axis, or a horizontal one at y = axis.
        /// </summary>
        public abstract void MirrorAt(bool horizontal, double axis);

        public abstract void FlipHorizontal();

        public abstract void FlipVertical();

        public abstract void SetFillColor(long color);

        public abstract void SetStrokeColor(long color);

        public abstract void SetStrokeThickness(double thickness, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        public abstract void SetPierceSpacing(double spacing, UnitConverter.Unit unit);

        public abstract void SetLineCutDraw(LineProperty.CutDrawType cutDraw);

        public abstract void SetLineType(LineProperty.LineType line);

        /// <summary>
        /// Ends the editors that are working on the object.
        /// </summary>
        public virtual void BeforeRemoveByContainer()
        {
        }

        public abstract void FastRemove();

        /// <summary>
        /// Sets the visibility without messages.
        /// </summary>
        protected virtual void SetVisibleOnly(bool visible)
        {
            mVisible = visible;
        }

        /// <summary>
        /// Sets the lock without messages.
        /// </summary>
        protected virtual void SetLockedOnly(bool locked)
        {
            mLocked = locked;
        }

        /// <summary>
        /// Tells the listeners that a property changed.
        /// </summary>
        protected virtual void PostChangeMessage(ChangePropOperation op)
        {
            PropertyChanged?.Invoke(this, new SCObjectArgs(this));
        }

        /// <summary>
        /// Makes every group around a shown object visible too.
        /// </summary>
        public static void ShowParentGroup(IManager manager, IScanCanvasObject obj)
        {
            for (var g = manager.GroupManager.FindGroup(obj); g != null; g = manager.GroupManager.FindGroup(g))
            {
                (g as BaseScanCanvasObject)?.SetVisibleOnly(true);
            }
        }

        /// <summary>
        /// Redraws the figures of the object and of everything inside it.
        /// </summary>
        protected static void SendUpdateFigure(IScanCanvasObject obj)
        {
            var freeForm = obj.AsFreeForm();
            if (freeForm != null)
            {
                freeForm.UpdateFigurePoint();
                return;
            }
            var container = obj as ISCObjectContainer;
            if (container != null)
            {
                foreach (var item in container.Items.Items.ToArray())
                {
                    SendUpdateFigure(item);
                }
            }
        }
    }
}
