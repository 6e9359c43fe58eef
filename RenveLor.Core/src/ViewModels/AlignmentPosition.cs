namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// 정렬 위치.
    /// </summary>
    public enum AlignmentPosition
    {
        /// <summary>
        /// 왼쪽.
        /// </summary>
        Left,

        /// <summary>
        /// 오른쪽.
        /// </summary>
        Right,

        /// <summary>
        /// 위쪽.
        /// </summary>
        Top,

        /// <summary>
        /// 아래쪽.
        /// </summary>
        Bottom,

        /// <summary>
        /// 가로로 정렬.
        /// </summary>
        CenterX,

        /// <summary>
        /// 세로로 정렬.
        /// </summary>
        CenterY,

        /// <summary>
        /// 수평 분포.
        /// </summary>
        Horizontal,

        /// <summary>
        /// 수직 분포.
        /// </summary>
        Vertical
    }
}
