/*
 * Shows the marks drawn while a path is entered: one per vertex, a pair of handles with connector
 * lines around an anchor, and a snap marker. Points arrive in canvas coordinates and are converted
 * to the selection canvas before placing, while subclasses only build the shapes and position the
 * connectors. Each setter removes the shapes it placed earlier before drawing new ones, but the
 * snap marker is reused and moved. Clear takes down all three kinds.
 */
using System.Collections.Generic;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// パス入力中のマークの基底クラスです。The marks are platform shapes placed on the selection
    /// canvas; the subclass makes the shapes.
    /// </summary>
    public abstract class BasePathFigureMark : IPathFigureMark
    {
        /// <summary>
        /// 最初の頂点の枠線の色です。
        /// </summary>
        public const long FIRST_POINT_STROKE = 0xFFFF0000;

        /// <summary>
        /// 頂点の枠線の色です。
        /// </summary>
        public const long POINT_STROKE = 0xFF0000FF;

        /// <summary>
        /// Vertex marks, in the order of the points last passed to SetPoints.
        /// </summary>
        private readonly List<IShapeWrapper> mPoints = new List<IShapeWrapper>();
        /// <summary>
        /// Connector and handle shapes for the current anchor, a connector then its handle for each
        /// end.
        /// </summary>
        private readonly List<IShapeWrapper> mControls = new List<IShapeWrapper>();
        /// <summary>
        /// The single snap marker; null while nothing is snapped.
        /// </summary>
        private IShapeWrapper mSnapped;

        /// <summary>
        /// 所属するManagerを取得します。
        /// </summary>
        protected IManager Manager { get; }

        /// <summary>
        /// 頂点のマークの大きさです。
        /// </summary>
        protected virtual int MARK_SIZE => 8;

        /// <summary>
        /// 吸着位置のマークの大きさです。
        /// </summary>
        protected virtual int SNAPPED_MARK_SIZE => 12;

        /// <summary>
        /// 制御点のマークの大きさです。
        /// </summary>
        protected virtual int CONTROL_MARK_SIZE => 6;

        /// <param name="manager">所属するManager</param>
        protected BasePathFigureMark(IManager manager)
        {
            Manager = manager;
        }

        /// <summary>
        /// 頂点のマークを作ります。
        /// </summary>
        protected abstract IShapeWrapper CreatePoint(long strokeColor);

        /// <summary>
        /// 吸着位置のマークを作ります。
        /// </summary>
        protected abstract IShapeWrapper CreateSnapped();

        /// <summary>
        /// 制御点のマークを作ります。
        /// </summary>
        protected abstract IShapeWrapper CreateControlPoint();

        /// <summary>
        /// 頂点と制御点を結ぶ線を作ります。
        /// </summary>
        protected abstract IShapeWrapper CreateConnector();

        /// <summary>
        /// 頂点と制御点を結ぶ線の両端を設定します。
        /// </summary>
        protected abstract void SetConnectorPos(IShapeWrapper connector, double x, double y, double cx, double cy);

        IShapeOperatorCanvas Canvas => Manager.CanvasManager.CanvasSelect;

        DoublePoint ToSelect(DoublePoint p) => Manager.CanvasManager.ConvertPointToSelect(p);

        /// <summary>
        /// Centres a mark of the given pixel size on p: with size 8 its corner lands 4 px up and
        /// left of the converted point, and size / 2.0 keeps a half pixel for odd sizes. add picks
        /// AddShape for a new shape and MoveShape for one already on the canvas.
        /// </summary>
        void Place(IShapeWrapper shape, DoublePoint p, int size, bool add)
        {
            var s = ToSelect(p);
            if (add)
            {
                Canvas.AddShape(shape, s.X - size / 2.0, s.Y - size / 2.0);
            }
            else
            {
                Canvas.MoveShape(shape, s.X - size / 2.0, s.Y - size / 2.0);
            }
        }

        void RemoveAll(List<IShapeWrapper> shapes)
        {
            foreach (var s in shapes)
            {
                Canvas.RemoveShape(s);
            }
            shapes.Clear();
        }

        /// <inheritdoc/>
        public void SetPoints(IList<DoublePoint> points)
        {
            // Marks are rebuilt from scratch on each call, so an empty list just clears them.
            RemoveAll(mPoints);
            for (int i = 0; i < points.Count; i++)
            {
                // Only the first vertex uses FIRST_POINT_STROKE; every later one uses
                // POINT_STROKE.
                var mark = CreatePoint(i == 0 ? FIRST_POINT_STROKE : POINT_STROKE);
                mPoints.Add(mark);
                Place(mark, points[i], MARK_SIZE, true);
            }
        }

        /// <inheritdoc/>
        public void SetControl(DoublePoint anchor, DoublePoint? control)
        {
            RemoveAll(mControls);
            // A null control leaves no handles shown, since the old ones were removed just above.
            if (!control.HasValue)
            {
                return;
            }
            var c = control.Value;
            // The opposite handle reflects the control through the anchor: anchor (10, 10) and
            // control (14, 7) give mirror (6, 13).
            var mirror = new DoublePoint(anchor.X * 2 - c.X, anchor.Y * 2 - c.Y);
            var a = ToSelect(anchor);
            foreach (var end in new[] { c, mirror })
            {
                var connector = CreateConnector();
                var e = ToSelect(end);
                // The connector is added at (0, 0) and then has its ends set from the anchor to
                // this handle, both in selection coordinates, so mControls ends up holding four
                // shapes.
                Canvas.AddShape(connector, 0, 0);
                SetConnectorPos(connector, a.X, a.Y, e.X, e.Y);
                mControls.Add(connector);
                var mark = CreateControlPoint();
                mControls.Add(mark);
                Place(mark, end, CONTROL_MARK_SIZE, true);
            }
        }

        /// <inheritdoc/>
        public void SetSnapped(DoublePoint? point)
        {
            // Null removes the snap marker and drops it, so the next point creates a new one.
            if (!point.HasValue)
            {
                if (mSnapped != null)
                {
                    Canvas.RemoveShape(mSnapped);
                    mSnapped = null;
                }
                return;
            }
            // Reusing the marker means a repeated snap only moves it instead of adding another
            // shape.
            bool add = mSnapped == null;
            mSnapped = mSnapped ?? CreateSnapped();
            Place(mSnapped, point.Value, SNAPPED_MARK_SIZE, add);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            RemoveAll(mPoints);
            RemoveAll(mControls);
            SetSnapped(null);
        }
    }
}
