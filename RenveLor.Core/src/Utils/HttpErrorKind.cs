namespace RenveLor.Core.Utils
{
    /// <summary>
    /// Kind of HTTP failure; HEK_SUCCESS is zero, so a default value means no error.
    /// </summary>
    public enum HttpErrorKind
    {
        /// <summary> 
        /// 성공
        /// </summary> 
        HEK_SUCCESS, // no error 

        /// <summary> 
        /// 시간초과
        /// </summary> 
        HEK_TIMEOUT, // timeout


        /// <summary> 
        /// 프록시 서버 시간초과
        /// </summary>
        HEK_PROXY_TIMEOUT,


        /// <summary> 
        /// 연결실패
        /// </summary> 
        HEK_CONNECT_FAILED, // fail connecting 


        /// <summary> 
        /// 프록시 인증 실패
        /// </summary>
        HEK_PROXY_AUTHENTIFICATION,


        /// <summary> 
        /// 네트워크에 연결되어 있지 않음
        /// </summary> 
        HEK_NO_NETWORK, // no network


        /// <summary> 
        /// 다운로드 후 파일 저장에 실패
        /// </summary> 
        HEK_FAILED_TO_SAVE_DOWNLOADED_FILE, // failed to save downloaded file (download/update)


        /// <summary> 
        /// SSL 연결시 동영상 타입불등 알수 없는 실패
        /// </summary>
        HEK_SSL_CONNECTION_FAILED

    };
}
