namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// 대칭 방향.
    /// </summary>
    public enum FlipDirection
    {
        /// <summary>
        /// 가로.
        /// </summary>
        Horizontal,

        /// <summary>
        /// 세로.
        /// </summary>
        Vertical
    }
}
