using System;
using System.Threading.Tasks;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// 로그인 관련 서비스.
    /// </summary>
    public interface ILoginService
    {
        /// <summary>
        /// Splash창을 연다.
        /// </summary>
        void ShowSplash();

        /// <summary>
        /// Splash를 닫는다.
        /// </summary>
        void CloseSplash();

        /// <summary>
        /// Login창을 연다.
        /// </summary>
        Task<bool> ShowLogin();

        /// <summary>
        /// 뉴스 다이얼로그를 연다.
        /// </summary>
        void ShowNewsDialog();

        /// <summary>
        /// Splash의 StatusLabel을 업데이트 한다.
        /// </summary>
        void UpdateSplashStatusLabel(string status);

        /// <summary>
        /// Splash를 Active후 앞으로 가져온다.
        /// </summary>
        void BringSplashToFront();

        /// <summary>
        /// show update dialog and return user response
        /// (isUpdateNow, isCustomCheckNotSatisfied)
        /// </summary>
        /// <param name="isMondateyUpdate"></param>
        /// <param name="isLatest"></param>
        /// <returns></returns>
        Tuple<bool, bool> ShowUpdateDialog(bool isMondateyUpdate, bool isLatest);
        /// <summary>
        /// Closes the update dialog opened by ShowUpdateDialog.
        /// </summary>
        void CloseUpdateDialog();
    }
}
