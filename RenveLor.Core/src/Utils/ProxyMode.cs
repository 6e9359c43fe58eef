namespace RenveLor.Core.Utils
{
    /// <summary>
    /// Where proxy settings come from: none, the OS, or the user.
    /// </summary>
    public enum ProxyMode
    {
        /// <summary>
        /// 프록시 사용안함
        /// </summary>
        PM_NONE,

        /// <summary>
        /// OS에 설정되어 있는 정보 사용
        /// </summary>
        PM_AUTO,

        /// <summary>
        /// 사용자가 설정한 정보 사용
        /// </summary>
        PM_MANUAL
    }
}
