namespace RenveLor.Core.Services
{
    /// <summary>
    /// 마우스 커서의 종류.
    /// </summary>
    public enum CursorKind
    {
        // Basic
        Arrow, Select, Move, MovePoint, AddPoint, SizeNESW, SizeNS, SizeNWSE, SizeWE, Wait, Rotate,
        /// <summary>
        /// Pan tool cursors for the open and grabbing hand.
        /// </summary>
        HandOpen, HandClose, // Pan Tool
        ZoomPlus, ZoomMinus,

        // InputBase ToolModeCursor
        InputText, InputPath, InputFreehand, InputRhinestone, IncreaseStroke, ReduceStroke, Erase
    }
}
