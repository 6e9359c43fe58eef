/*
 * Each Begin method wraps the target object in a drag action and passes it to the shared Begin
 * helper. The helper records the action as Current and hands it to the top canvas with a drag
 * type. EndDrag stops the canvas drag and then clears Current. A new Begin overwrites Current
 * without calling EndDrag.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Figure;

namespace ScanCanvas.DragDrop
{
    /// <summary>
    /// ドラッグドロップ操作を実装したクラスです。Each kind of drag is an action handed to the top
    /// canvas, which feeds it the pointer moves until the button is released.
    /// </summary>
    public class DragDropManager : IDragDropManager
    {
        private readonly ITopCanvasContainer mCanvasTop;
        private readonly IManager mManager;

        /// <param name="canvasTop">ドラッグ操作を受けるキャンバス</param>
        /// <param name="manager">所属するManager</param>
        public DragDropManager(ITopCanvasContainer canvasTop, IManager manager)
        {
            mCanvasTop = canvasTop;
            mManager = manager;
        }

        /// <summary>
        /// 実行中のドラッグ動作を取得します。
        /// </summary>
        public IDragDropAction Current { get; private set; }

        /// <summary>
        /// Current is set before the canvas is asked to start, so Current already names the action
        /// while BeginDrag runs.
        /// </summary>
        void Begin(double x, double y, IDragDropAction action, TopCanvasDragType type)
        {
            Current = action;
            mCanvasTop.BeginDrag(x, y, action, type);
        }

        /// <summary>
        /// 選択中のオブジェクトを動かすドラッグを始めます。
        /// </summary>
        public void BeginDragFreeForm(double x, double y, IScanCanvasObject obj)
        {
            Begin(x, y, new FreeFormDragDropAction(mManager, obj), TopCanvasDragType.FreeForm);
        }

        /// <summary>
        /// 選択枠の制御点で大きさを変えるドラッグを始めます。
        /// </summary>
        public void BeginDragSelectionPoint(double x, double y, IScanCanvasObject obj, PointPosition pos)
        {
            Begin(x, y, new SelectionPointDragDropAction(mManager, obj, pos), TopCanvasDragType.SelectionPoint);
        }

        /// <summary>
        /// 選択枠の移動エリアで動かすドラッグを始めます。
        /// </summary>
        public void BeginDragMoveArea(double x, double y, IScanCanvasObject obj)
        {
            // This uses the same action class as BeginDragFreeForm; only the drag type given to
            // the canvas differs.
            Begin(x, y, new FreeFormDragDropAction(mManager, obj), TopCanvasDragType.MoveArea);
        }

        /// <summary>
        /// 選択枠の回転点で回すドラッグを始めます。
        /// </summary>
        public void BeginDragRotationPoint(double x, double y, IScanCanvasObject obj)
        {
            Begin(x, y, new RotationPointDragDropAction(mManager, obj), TopCanvasDragType.RotatePoint);
        }

        /// <summary>
        /// パスに沿わせたテキストの位置を変えるドラッグを始めます。
        /// </summary>
        public void BeginDragPathFittingPoint(double x, double y, IScanCanvasObject obj)
        {
            // The path-fitting action is paired with the MoveArea drag type, the same type
            // BeginDragMoveArea passes.
            Begin(x, y, new PathFittingPointDragDropAction(mManager, obj), TopCanvasDragType.MoveArea);
        }

        /// <summary>
        /// 要素編集中の選択された点を動かすドラッグを始めます。
        /// </summary>
        public void BeginDragElementPoint(double x, double y)
        {
            // No object is given here; the action is built from the manager alone.
            Begin(x, y, new ElementPointDragDropAction(mManager), TopCanvasDragType.ElementPoint);
        }

        /// <summary>
        /// ドラッグを終えます。
        /// </summary>
        public void EndDrag()
        {
            // The canvas drag is ended first and Current cleared after it, so Current stays null
            // until the next Begin call.
            mCanvasTop.EndDrag();
            Current = null;
        }
    }
}
