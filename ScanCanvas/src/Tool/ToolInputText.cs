namespace ScanCanvas.Tool
{
    /// <summary>
    /// テキスト入力ツールです。While it is active the text layer takes the clicks and starts new
    /// text.
    /// </summary>
    public class ToolInputText : ToolBase
    {
        /// <summary>
        /// カーソルを選ぶツールの状態です。
        /// </summary>
        public static class ToolMode
        {
            /// <summary>
            /// 入力中です。
            /// </summary>
            public const int Input = 0;
        }

        /// <param name="owner">親のツールマネージャー</param>
        public ToolInputText(IToolManager owner) : base(owner)
        {
        }

        /// <inheritdoc/>
        protected override string GetName() => "InputText";

        /// <inheritdoc/>
        public override void Begin()
        {
            base.Begin();
            Manager.ElementManager.EndMode();
            Manager.TextObjectCanvasManager.BeginTextEditMode();
            Mode = ToolMode.Input;
        }

        /// <summary>
        /// Ends the mode of starting new text; text being typed stays open, as the select tool
        /// that follows a new text box keeps editing it.
        /// </summary>
        public override void End()
        {
            Manager.TextObjectCanvasManager.EndTextEditMode();
            base.End();
        }
    }
}
