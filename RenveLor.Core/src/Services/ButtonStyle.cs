namespace RenveLor.Core.Services
{
    /// <summary>
    /// 버튼 스타일
    /// </summary>
    public enum ButtonStyle
    {
        /// <summary>
        /// 긍정적
        /// </summary>
        Postive,

        /// <summary>
        /// 보통
        /// </summary>
        Normal
    }
}
