/*
 * Result codes from server canvas calls; SUCCESS is 0 and every later member counts up by one from
 * it, so E001_AUTH is 1 and E011_REQUEST_HEADER is 5, not 11.
 */
namespace RenveLor.Core.Utils
{
    /// <summary>
    /// 서버 CanvasResult의 개별 에러 코드(Engine.h 참조)
    /// </summary>
    public enum CanvasResult
    {
        SUCCESS = 0,

        E001_AUTH,
        E002_WRONG_CODE,
        E003_EXPIRED,
        E004_ALREADY_LOGOUT,

        E011_REQUEST_HEADER,
        E012_REQUEST_PARAMETER,

        E021_INVALID_FILE,
        E022_SNCONLINE_NOT_REGISTERED,
        E023_SCANDATA_NOT_EXIST,
        E024_CACHEDATA_NOT_EXIST,

        E999_MAINTENANCE,

        ERROR_UNKNOWN
    }
}
