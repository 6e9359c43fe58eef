/*
 * Turns a pointer drag into a change of the selection: moving it, resizing it by a frame handle,
 * rotating it, moving a path-fitted text's start, or moving edited element points. The base class
 * keeps the press point from OnDragBegin. On the first OnMouseMove it records an undo step and
 * calls Start before the first Move, and OnDragEnd calls End and refreshes the selection only
 * after a move. Most subclasses sum the deltas in their own fields and rebuild the position from
 * the drag's start, so each Move works from the start state rather than from the last step.
 */
using System;
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.DragDrop
{
    /// <summary>
    /// ドラッグ動作の基底クラスです。An action counts as started at the first pointer move, so
    /// a click without a move changes nothing and records no undo step.
    /// </summary>
    public abstract class DragDropActionBase : IDragDropAction
    {
        /// <summary>
        /// 所属するManagerを取得します。
        /// </summary>
        protected IManager Manager { get; }

        /// <summary>
        /// 操作対象のオブジェクトを取得します。
        /// </summary>
        public IScanCanvasObject SCObject { get; }

        /// <summary>
        /// 最初の移動があったかを取得します。
        /// </summary>
        public bool IsDragStart { get; private set; }

        /// <summary>
        /// ドラッグ開始位置を取得します。
        /// </summary>
        protected DoublePoint StartPoint { get; private set; }

        /// <param name="manager">所属するManager</param>
        /// <param name="obj">操作対象のオブジェクト</param>
        protected DragDropActionBase(IManager manager, IScanCanvasObject obj)
        {
            Manager = manager;
            SCObject = obj;
        }

        /// <inheritdoc/>
        public void OnDragBegin(double x, double y)
        {
            StartPoint = new DoublePoint(x, y);
        }

        /// <inheritdoc/>
        public void OnMouseMove(double x, double y, double dx, double dy)
        {
            if (!IsDragStart)
            {
                IsDragStart = true;
                // PushDo runs before Start and before the first Move, so what it records comes
                // ahead of any change this drag makes. IsDragStart is never cleared, so this block
                // runs at most once for this action.
                Manager.HistoryManager.PushDo();
                Start();
            }
            Move(x, y, dx, dy);
        }

        /// <summary>
        /// A finished drag is one undo step.
        /// </summary>
        public void OnDragEnd()
        {
            // Without a move Start never ran, so End would finish work that was never begun.
            if (!IsDragStart)
            {
                return;
            }
            End();
            Manager.SelectionManager.Update();
        }

        /// <summary>
        /// 最初の移動で呼ばれます。
        /// </summary>
        protected abstract void Start();

        /// <summary>
        /// 移動ごとに呼ばれます。
        /// </summary>
        protected abstract void Move(double x, double y, double dx, double dy);

        /// <summary>
        /// ドラッグの終わりに呼ばれます。
        /// </summary>
        protected abstract void End();

        /// <summary>
        /// Shiftキーが押されているかを取得します。
        /// </summary>
        protected static bool Shift => Global.InputDevices?.Keyboard?.Shift ?? false;
    }

    /// <summary>
    /// 選択中のオブジェクトを動かすドラッグです。With grid snap on, the selection's top-left
    /// follows the pointer in whole grid steps.
    /// </summary>
    public class FreeFormDragDropAction : DragDropActionBase
    {
        /// <summary>
        /// The selection's top-left at the drag's start; every target is computed from it.
        /// </summary>
        private DoublePoint mOrigin;
        /// <summary>
        /// Sums of all deltas so far. Summing keeps snapping from swallowing small moves: with grid
        /// 10, moves of 4 reach 8 and snap to 10, where each 4 applied alone from the current
        /// corner would round back to 0.
        /// </summary>
        private double mTotalX, mTotalY;

        /// <inheritdoc/>
        public FreeFormDragDropAction(IManager manager, IScanCanvasObject obj) : base(manager, obj)
        {
        }

        /// <inheritdoc/>
        protected override void Start()
        {
            var group = Manager.SelectionManager.SelectionGroup;
            mOrigin = group.BoundsForMove().TopLeft;
            group.BeginDragDropMoving();
        }

        /// <inheritdoc/>
        protected override void Move(double x, double y, double dx, double dy)
        {
            var group = Manager.SelectionManager.SelectionGroup;
            mTotalX += dx;
            mTotalY += dy;
            var canvas = Manager.CanvasManager;
            var target = new DoublePoint(mOrigin.X + mTotalX, mOrigin.Y + mTotalY);
            // The size check keeps a zero or negative grid from being used as a divisor.
            if (canvas.IsGridSnap && canvas.GridSize > 0)
            {
                // Math.Round by default rounds halves to even: with grid 10, an X of 17 becomes
                // 20, 15 becomes 20, and 25 also becomes 20.
                target = new DoublePoint(Math.Round(target.X / canvas.GridSize) * canvas.GridSize,
                    Math.Round(target.Y / canvas.GridSize) * canvas.GridSize);
            }
            // Moving by target minus the current corner puts the corner exactly on the target,
            // even after earlier snapped steps.
            var now = group.BoundsForMove().TopLeft;
            if (target.X != now.X || target.Y != now.Y)
            {
                group.MoveBy(target.X - now.X, target.Y - now.Y, Unit.sc);
                Manager.SelectionManager.Update();
            }
        }

        /// <inheritdoc/>
        protected override void End()
        {
            // Pairs with BeginDragDropMoving in Start.
            Manager.SelectionManager.SelectionGroup.EndDragDropMoving();
            Manager.MessageCenter.Send(new SCObjectMessage_MoveEnd());
        }
    }

    /// <summary>
    /// 選択枠の制御点で大きさを変えるドラッグです。The handle opposite the dragged one stays in
    /// place; the new size is the pointer's distance from it along the object's own axes. With
    /// Shift the proportions are kept.
    /// </summary>
    public class SelectionPointDragDropAction : DragDropActionBase
    {
        private readonly PointPosition mPosition;
        /// <summary>
        /// The handle opposite the dragged one, rotated with the object about its centre; sizes are
        /// measured from it.
        /// </summary>
        private DoublePoint mAnchor;
        /// <summary>
        /// The object's angle and unrotated size at the drag's start.
        /// </summary>
        private double mAngle, mWidth, mHeight;
        private double mTotalX, mTotalY;
        /// <summary>
        /// The dragged handle's rotated position. The pointer is this point plus the summed deltas,
        /// so any gap between the press point and the handle is ignored.
        /// </summary>
        private DoublePoint mHandle;

        /// <param name="manager">所属するManager</param>
        /// <param name="obj">操作対象のオブジェクト</param>
        /// <param name="pos">ドラッグする制御点の位置</param>
        public SelectionPointDragDropAction(IManager manager, IScanCanvasObject obj, PointPosition pos) : base(manager, obj)
        {
            mPosition = pos;
        }

        /// <summary>
        /// 指定の制御点の反対側の位置を取得します。
        /// </summary>
        public static PointPosition Opposite(PointPosition pos)
        {
            switch (pos)
            {
                case PointPosition.TopLeft: return PointPosition.BottomRight;
                case PointPosition.TopCenter: return PointPosition.BottomCenter;
                case PointPosition.TopRight: return PointPosition.BottomLeft;
                case PointPosition.CenterLeft: return PointPosition.CenterRight;
                case PointPosition.CenterRight: return PointPosition.CenterLeft;
                case PointPosition.BottomLeft: return PointPosition.TopRight;
                case PointPosition.BottomCenter: return PointPosition.TopCenter;
                // BottomRight, and any value not listed, maps to TopLeft.
                default: return PointPosition.TopLeft;
            }
        }

        bool ChangesWidth => mPosition != PointPosition.TopCenter && mPosition != PointPosition.BottomCenter;

        bool ChangesHeight => mPosition != PointPosition.CenterLeft && mPosition != PointPosition.CenterRight;

        /// <inheritdoc/>
        protected override void Start()
        {
            var frame = SCObject.ObjFrame;
            var bounds = frame.Bounds;
            mAngle = SCObject.Angle;
            mWidth = bounds.Width;
            mHeight = bounds.Height;
            var center = frame.GetCenterPoint();
            // Both handles are rotated about the frame's centre by the object's angle, so they sit
            // where they are drawn.
            mAnchor = bounds.GetPoint(Opposite(mPosition)).RotateAround(mAngle, center);
            mHandle = bounds.GetPoint(mPosition).RotateAround(mAngle, center);
        }

        /// <inheritdoc/>
        protected override void Move(double x, double y, double dx, double dy)
        {
            mTotalX += dx;
            mTotalY += dy;
            var pointer = new DoublePoint(mHandle.X + mTotalX, mHandle.Y + mTotalY);
            // The pointer in the object's own axes, measured from the fixed handle.
            var local = pointer.RotateAround(-mAngle, mAnchor);
            // Abs keeps the size positive when the pointer crosses the anchor. With angle 0 and
            // the anchor at (0,0), a pointer at (120,80) gives w 120 and h 80.
            double w = ChangesWidth ? Math.Abs(local.X - mAnchor.X) : mWidth;
            double h = ChangesHeight ? Math.Abs(local.Y - mAnchor.Y) : mHeight;
            // Only corner handles keep proportions, and only with a nonzero start size to divide
            // by. The larger ratio wins: from 100 by 50, w 120 and h 80 give 1.2 and 1.6, so the
            // result is 160 by 80.
            if (Shift && ChangesWidth && ChangesHeight && mWidth > 0 && mHeight > 0)
            {
                double rate = Math.Max(w / mWidth, h / mHeight);
                w = mWidth * rate;
                h = mHeight * rate;
            }
            // Neither side goes below 1, so a pointer on the anchor's line gives no zero size.
            w = Math.Max(1, w);
            h = Math.Max(1, h);
            Manager.SelectionManager.SelectionGroup.StretchBySize(w, h, Opposite(mPosition), Unit.sc);
            Manager.SelectionManager.Update();
        }

        /// <inheritdoc/>
        protected override void End()
        {
            Manager.MessageCenter.Send(new SCObjectMessage_StretchEnd());
        }
    }

    /// <summary>
    /// 選択枠の回転点で回すドラッグです。The angle follows the pointer around the object's
    /// centre; with Shift it moves in 15 degree steps.
    /// </summary>
    public class RotationPointDragDropAction : DragDropActionBase
    {
        /// <summary>
        /// Shiftキーを押しているときの角度の刻みです。
        /// </summary>
        public const double SNAP_DEGREES = 15;

        private DoublePoint mCenter;
        /// <summary>
        /// The press point's angle about the centre and the object's angle, both at the drag's
        /// start.
        /// </summary>
        private double mStartAngle, mObjectAngle;
        private double mTotalX, mTotalY;

        /// <inheritdoc/>
        public RotationPointDragDropAction(IManager manager, IScanCanvasObject obj) : base(manager, obj)
        {
        }

        static double AngleOf(DoublePoint p, DoublePoint center)
        {
            // Atan2 gives radians from -π to π, turned here into degrees from -180 to 180.
            return Math.Atan2(p.Y - center.Y, p.X - center.X) * 180 / Math.PI;
        }

        /// <inheritdoc/>
        protected override void Start()
        {
            mCenter = SCObject.ObjFrame.GetCenterPoint();
            mObjectAngle = SCObject.Angle;
            // The press point is the reference, so the object does not jump on the first move.
            mStartAngle = AngleOf(StartPoint, mCenter);
            Manager.MessageCenter.Send(new SCObjectMessage_RotateStart());
        }

        /// <inheritdoc/>
        protected override void Move(double x, double y, double dx, double dy)
        {
            mTotalX += dx;
            mTotalY += dy;
            var pointer = new DoublePoint(StartPoint.X + mTotalX, StartPoint.Y + mTotalY);
            // The object turns by as much as the pointer has turned about the centre since the
            // press: object at 10, press at 0 and pointer now at 90 give 100.
            double angle = mObjectAngle + AngleOf(pointer, mCenter) - mStartAngle;
            if (Shift)
            {
                // The whole angle is snapped, not the turn: 37 becomes 30 and 38 becomes 45.
                angle = Math.Round(angle / SNAP_DEGREES) * SNAP_DEGREES;
            }
            // C#'s % keeps the dividend's sign, so this lands in 0 to under 360: -30 gives -30 +
            // 360 = 330, and 370 gives 10.
            angle = ((angle % 360) + 360) % 360;
            Manager.SelectionManager.SelectionGroup.Rotate(angle);
            Manager.SelectionManager.Update();
        }

        /// <inheritdoc/>
        protected override void End()
        {
            Manager.MessageCenter.Send(new SCObjectMessage_RotateEnd());
        }
    }

    /// <summary>
    /// パスに沿わせたテキストの開始位置を動かすドラッグです。
    /// </summary>
    public class PathFittingPointDragDropAction : DragDropActionBase
    {
        private double mTotalX, mTotalY;

        /// <inheritdoc/>
        public PathFittingPointDragDropAction(IManager manager, IScanCanvasObject obj) : base(manager, obj)
        {
        }

        /// <inheritdoc/>
        protected override void Start()
        {
        }

        /// <inheritdoc/>
        protected override void Move(double x, double y, double dx, double dy)
        {
            mTotalX += dx;
            mTotalY += dy;
            // Only a PathFittingGroup takes the position; for other objects a move changes
            // nothing, though the base class has already pushed an undo step.
            if (SCObject is Group.PathFittingGroup group)
            {
                group.FittingPosition = new DoublePoint(StartPoint.X + mTotalX, StartPoint.Y + mTotalY);
            }
        }

        /// <inheritdoc/>
        protected override void End()
        {
        }
    }

    /// <summary>
    /// 要素編集中の選択された点を動かすドラッグです。
    /// </summary>
    public class ElementPointDragDropAction : DragDropActionBase
    {
        /// <inheritdoc/>
        public ElementPointDragDropAction(IManager manager) : base(manager, manager.ElementManager.FreeForm)
        {
        }

        /// <inheritdoc/>
        protected override void Start()
        {
            Manager.MessageCenter.Send(new ElementModeMessage_MoveStart());
        }

        /// <inheritdoc/>
        protected override void Move(double x, double y, double dx, double dy)
        {
            // Each Move passes its own delta, so the points move step by step, not from a summed
            // total.
            Manager.ElementManager.MoveElementPointBy(dx, dy);
        }

        /// <inheritdoc/>
        protected override void End()
        {
            Manager.MessageCenter.Send(new ElementModeMessage_MoveEnd());
        }
    }
}
