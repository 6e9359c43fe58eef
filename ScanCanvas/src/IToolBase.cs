/*
 * Tool contract with Begin, Update and End calls, cursor registration per input status, selector
 * assignment and a Dragging state.
 */
namespace ScanCanvas
{
    public interface IToolBase
    {
        string Name { get; }

        int InputDeviceStatus { get; }

        bool CanClearSelection { get; }

        void Begin();

        void End();

        void Update();

        void RegistCursor(int status, object cursor);

        void AssignSelector(ISelectorForTool selector);

        bool Dragging { get; }
    }
}
