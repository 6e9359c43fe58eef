namespace RenveLor.Core.Services
{
    /// <summary>
    /// 메시지창 종류.
    /// </summary>
    public enum MessageDialogType
    {
        /// <summary>
        /// 정보 알림.
        /// </summary>
        Information = 0,

        /// <summary>
        /// 경고.
        /// </summary>
        Warning,

        /// <summary>
        /// 질문.
        /// </summary>
        Question,
        
        /// <summary>
        /// Checkmark.
        /// </summary>
        Checkmark,

        /// <summary>
        /// 오류.
        /// </summary>
        Error
    }
}
