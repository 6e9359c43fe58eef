using System.Globalization;
using RenveLor.Core.Utils;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Application 환경 설정 서비스.
    /// </summary>
    public interface IApplicationEnvironmentService
    {
        /// <summary>
        /// Path of the settings file.
        /// </summary>
        string GetSettingFilePath();

        /// <summary>
        /// 프록시 파라미터 값이 있으면 프록시 파라미터 값을 리턴한다.
        /// 
        /// # Environment.GetCommandLineArgs(), System.Environment.CommandLine 의 문서를 참조하면 다음과 
        /// 같은 내용이 나옴:
        /// 
        /// 첫 번째 인수에는 언제나 프로그램 파일의 경로와 이름이 들어갑니다.
        /// 응용 프로그램을 콘솔 모드로 실행하는 경우 첫 번째 인수에는 명령줄이 들어갑니다.
        /// </summary>
        /// <returns></returns>
        string[] GetCommandLineArgs();

        /// <summary>
        /// Version string of the running application.
        /// </summary>
        string GetAppVersionString();

        /// <summary>
        /// Version packed into an unsigned number for writing into FCM files.
        /// </summary>
        uint GetAppVersionForFCM();

        /// <summary>
        /// Client credentials of the application, paired with the secret below.
        /// </summary>
        string GetCliendId();

        string GetCliendSecret();

        /// <summary>
        /// True when the running build is a beta.
        /// </summary>
        bool IsBetaVersion();

        /// <summary>
        /// Folder holding the application settings.
        /// </summary>
        string GetApplicationSettingPath();

        /// <summary>
        /// <paramref name="filePath"/>에 해당하는 파일이 존재하면 파일을 삭제한다.
        /// </summary>
        void RemoveFileIfExists(string filePath);

        /// <summary>
        /// <paramref name="path"/>를 실행시킨다.
        /// </summary>
        void LaunchInstaller(string path);

        /// <summary>
        /// <paramref name="url"/>을 실행시킨다.
        /// </summary>
        void ShowURL(string url);

        /// <summary>
        /// Mac인지, Win32인지 판단.
        /// </summary>
        string GetPlatform();

        /// <summary>
        /// 32 bit인지, 64 bit인지 판단.
        /// </summary>
        string GetArchitecture();

        /// <param name="cultureInfo"></param>
        void SetAppCultureInfo(CultureInfo cultureInfo);
        
        /// <summary>
        /// Identifier appended to the update check address.
        /// </summary>
        string GetIdentifierForUpdateCheckURL();
        
        /// <summary>
        /// Text of the license shown to the user.
        /// </summary>
        string GetLicenseString();

        /// <summary>
        /// True when the locale uses metric units, so lengths should show in millimetres.
        /// </summary>
        bool IsLocaleMetric();

        /// <summary>
        /// LogStash를 위해 시스템 정보를 수집하는 곳.
        /// debugger 중단점에서 Result값을 바로 확인하려면 "시스템 이름: %COMPUTERNAME% / 시스템 버전: %WINNT_VER% / CPU: %NUMBER_OF_PROCESSORS%" 입력하면 됨.
        /// </summary>
        SystemInfo GetSystemInfo();
    }
}
