using ScanCanvas;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// 커서 서비스.
    /// </summary>
    public interface ICursorService
    {
        /// <summary>
        /// 특정 key에 대한 커서모양을 등록.
        /// </summary>
        /// <typeparam name="T">Key값.</typeparam>
        /// <param name="key">SC_OBJECT_TYPE값.</param>
        /// <param name="cursorKind">커서의 종류.</param>
        void RegisterUserCursor<T>(T key, CursorKind cursorKind);

        /// <summary>
        /// Tool에 대한 Mode에 해당하는 커서 모양을 정함.
        /// </summary>
        /// <param name="tool">SC_OBJECT_TOOL값.</param>
        /// <param name="state">SC_OBJECT_TOOL_MODE값.</param>
        /// <param name="cursorKind">커서의 종류.</param>
        void RegisterToolModeCursor(IToolBase tool, int state, CursorKind cursorKind);
    }
}
