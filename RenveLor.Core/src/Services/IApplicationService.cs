namespace RenveLor.Core.Services
{
    /// <summary>
    /// 응용프로그램 서비스.
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Application 재시작.
        /// </summary>
        void Restart();
    }
}
