namespace RenveLor.Core.Services
{
    /// <summary>
    /// 버튼 타입.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// 확인
        /// </summary>
        OK,

        /// <summary>
        /// 취소
        /// </summary>
        Cancel
    }
}
