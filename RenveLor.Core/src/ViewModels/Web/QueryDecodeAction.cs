namespace RenveLor.Core.ViewModels.Web
{
    /// <summary>
    /// From Gryphon (Something return)
    /// gryphon://comeback/query_start?pm=PATH_PREFERENCE
    /// </summary>
    public enum QueryDecodeAction
    {
        /// <summary> 
        /// 다운로드 경로를 얻어 옴
        /// </summary> 
        GetDownloadPath,
    }
}
