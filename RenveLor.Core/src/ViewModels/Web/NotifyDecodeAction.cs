namespace RenveLor.Core.ViewModels.Web
{
    /// <summary>
    /// From Gryphon  (Close browser and show up main screen)
    ///    gryphon://comeback/register  (Register finished)
    ///    gryphon://comeback/download_star   (File download started)
    ///    gryphon://comeback/download_end    (File download finished)
    /// </summary>
    public enum NotifyDecodeAction
    {
        /// <summary> 
        /// 회원가입 성공
        /// </summary> 
        RegisterFinished,

        /// <summary> 
        /// 파일 다운로드 시작
        /// </summary> 
        FileDownloadStart,

        /// <summary> 
        /// 파일 다운로드 끝
        /// </summary> 
        FileDownloadFinished,
        /// <summary>
        /// Account deleted notice from the web page.
        /// </summary>
        AccountDeleted
    }
}
