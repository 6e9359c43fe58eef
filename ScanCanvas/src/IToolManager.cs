/*
 * Tool manager contract. It holds the Current tool, registers, unregisters, fetches and switches
 * tools by type or instance, and starts and ends selecting from mouse events.
 */
namespace ScanCanvas
{
    using System.Diagnostics.CodeAnalysis;
    using ScanCanvas.Structures;
    using ScanCanvas.Tool;

    public interface IToolManager : IManagerBase
    {
        IToolBase Current { get; set; }

        bool ToolIsSelect { get; }

        bool CanClearSelection();

        void ChangeTool(IToolBase tool);

        /// <summary>
        /// The generic overloads identify tools by type and are constrained to ToolBase.
        /// </summary>
        void ChangeTool<T>() where T : ToolBase;

        void RegistTool<T>(T tool) where T : ToolBase;

        void UnregistTool<T>() where T : ToolBase;

        /// <summary>
        /// The attribute only silences the code-analysis rule CA1043 for GetTool; it has no runtime
        /// effect.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1043")]
        T GetTool<T>() where T : ToolBase;

        bool IsSelecting();

        void StartSelecting(SCMouseEventArgs e);

        void EndSelecting(SCMouseEventArgs e);
    }
}
