/*
 * A drawing tool that, on left mouse release, places one rhinestone of size StoneSize at the
 * cursor's canvas position. The stone is added through RhinestoneManager.Instance.AddRhinestone
 * while history recording is prohibited.
 */
using ScanCanvas.Figure;
using ScanCanvas.Tool;
using static ScanCanvas.Figure.FreeFormBuilder;

namespace ScanCanvas.Rhinestone
{
    /// <summary>
    ///  新規ラインストーン打ち込みツール
    /// </summary>
    public class ToolInputRhinestone : ToolBase
    {
        /// <summary>
        /// カーソルを選ぶツールの状態です。
        /// </summary>
        public static class ToolMode
        {
            public const int Input = 0;
        }

        /// <summary>
        /// 新規打ち込みのSS値を決定
        /// </summary>
        public int StoneSize { get; set; } = 10;

        public ToolInputRhinestone(IToolManager owner) : base(owner) { }

        protected override string GetName() { return "Rhinestone"; }

        /// <summary>
        /// ラインストーン描画
        /// </summary>
        protected override void DoMouseLUp()
        {
            // Unprohibit runs in the finally block, so the prohibit is released even if placing
            // the stone throws.
            Manager.HistoryManager.Prohibit();
            try
            {
                // The canvas position is passed in sc units, and the fill and stroke colors are
                // left at their defaults.
                RhinestoneManager.Instance.AddRhinestone(Manager, MouseEventArgs.CanvasPosition,
                    Geometry.UnitConverter.Unit.sc, StoneSize);
            }
            finally
            {
                Manager.HistoryManager.Unprohibit();
            }
        }
    }

}
