using ScanCanvas.Canvas;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// ズームツールです。A left click zooms in and a right click zooms out around the clicked
    /// point; a left drag zooms to the dragged rectangle.
    /// </summary>
    public class ToolZoom : ToolBase
    {
        /// <summary>
        /// カーソルを選ぶツールの状態です。
        /// </summary>
        public static class ToolMode
        {
            /// <summary>
            /// 拡大できる位置にカーソルがあります。
            /// </summary>
            public const int CursorInRegionPlus = 0;

            /// <summary>
            /// ドラッグ中です。
            /// </summary>
            public const int Drag = 1;

            /// <summary>
            /// 範囲を拡大するドラッグ中です。
            /// </summary>
            public const int DragZoomIn = 2;

            /// <summary>
            /// 全体を表示する状態です。
            /// </summary>
            public const int ALLZoomMode = 3;

            /// <summary>
            /// 最小の倍率でこれ以上縮小できない状態です。
            /// </summary>
            public const int TooSmallZoomMode = 4;
        }

        /// <summary>
        /// 1回のクリックで倍率に掛ける値です。
        /// </summary>
        public const double ZOOM_STEP = 2;

        private DoublePoint mStart;
        private bool mRight;

        /// <param name="owner">親のツールマネージャー</param>
        public ToolZoom(IToolManager owner) : base(owner)
        {
        }

        /// <inheritdoc/>
        protected override string GetName() => "Zoom";

        /// <inheritdoc/>
        public override bool CanClearSelection => false;

        /// <summary>
        /// 今回のクリックで倍率に掛ける値を取得します。右クリックでは縮小します。
        /// </summary>
        protected virtual double ZoomDelta => mRight ? 1 / ZOOM_STEP : ZOOM_STEP;

        /// <inheritdoc/>
        public override void Begin()
        {
            base.Begin();
            UpdateMode();
        }

        void UpdateMode()
        {
            var cm = Manager.CanvasManager;
            Mode = cm.ScalePercent <= cm.MinScalePercent ? ToolMode.TooSmallZoomMode : ToolMode.CursorInRegionPlus;
        }

        /// <inheritdoc/>
        protected override void DoMouseLDown()
        {
            mStart = MouseEventArgs.CanvasPosition;
        }

        /// <inheritdoc/>
        protected override void DoMouseMove()
        {
            if (Dragging)
            {
                Mode = ToolMode.DragZoomIn;
            }
        }

        /// <summary>
        /// A drag of some size zooms to its rectangle, a click zooms in one step.
        /// </summary>
        protected override void DoMouseLUp()
        {
            mRight = false;
            var end = MouseEventArgs.CanvasPosition;
            var cm = Manager.CanvasManager;
            var rect = new Rect(mStart, end);
            if (Dragging && rect.Width * cm.Scale > 4 && rect.Height * cm.Scale > 4)
            {
                cm.ZoomToRect(rect);
            }
            else
            {
                ZoomAt(MouseEventArgs);
            }
            UpdateMode();
        }

        /// <inheritdoc/>
        protected override void DoMouseRUp()
        {
            mRight = true;
            ZoomAt(MouseEventArgs);
            mRight = false;
            UpdateMode();
        }

        /// <summary>
        /// The clicked point stays where it is on screen.
        /// </summary>
        void ZoomAt(SCMouseEventArgs e)
        {
            var cm = Manager.CanvasManager;
            var keep = Global.NativeOperator != null ? new CanvasSettingOnZoom(cm, e.RootPosition.X, e.RootPosition.Y) : null;
            cm.ScalePercent = cm.ScalePercent * ZoomDelta;
            keep?.Update();
        }
    }
}
