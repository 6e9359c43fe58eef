/*
 * Scrolls the view by the pointer's screen movement while the left button is held. Mode switches
 * between Idle and Moving on press and release.
 */
namespace ScanCanvas.Tool
{
    /// <summary>
    /// 手のひらツールです。Dragging scrolls the view by the pointer's movement on screen.
    /// </summary>
    public class ToolMove : ToolBase
    {
        /// <summary>
        /// カーソルを選ぶツールの状態です。
        /// </summary>
        public static class ToolMode
        {
            /// <summary>
            /// 待機中です。
            /// </summary>
            public const int Idle = 0;

            /// <summary>
            /// ドラッグ中です。
            /// </summary>
            public const int Moving = 1;
        }

        /// <summary>
        /// Last pointer position in global coordinates, which do not shift with the view as it
        /// scrolls.
        /// </summary>
        private Structures.DoublePoint mLast;

        /// <param name="owner">親のツールマネージャー</param>
        public ToolMove(IToolManager owner) : base(owner)
        {
        }

        /// <inheritdoc/>
        protected override string GetName() => "Move";

        /// <inheritdoc/>
        public override bool CanClearSelection => false;

        /// <inheritdoc/>
        public override void Begin()
        {
            base.Begin();
            Mode = ToolMode.Idle;
        }

        /// <inheritdoc/>
        protected override void DoMouseLDown()
        {
            mLast = MouseEventArgs.GlobalPosition;
            Mode = ToolMode.Moving;
        }

        /// <inheritdoc/>
        protected override void DoMouseMove()
        {
            if (!Capturing)
            {
                return;
            }
            var p = MouseEventArgs.GlobalPosition;
            // The view scrolls by last minus current, against the pointer's direction of movement.
            // Example: last (100,50), now (90,60) gives ScrollDelta(10,-10).
            Manager.CanvasManager.ScrollView?.ScrollDelta(mLast.X - p.X, mLast.Y - p.Y);
            mLast = p;
        }

        /// <inheritdoc/>
        protected override void DoMouseLUp()
        {
            Mode = ToolMode.Idle;
        }
    }
}
