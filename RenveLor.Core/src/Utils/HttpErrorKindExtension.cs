/*
 * Maps each HttpErrorKind produced by the HTTP layer to an application ErrorCode, one code per
 * listed kind.
 */
using RenveLor.Core.Models;

namespace RenveLor.Core.Utils
{
  /// <summary>
  /// HttpErrorKindの拡張クラス
  /// </summary>
  public static class HttpErrorKindExtension
  {
    /// <summary>
    /// HEK_SUCCESS has no case, so a success, like any kind not listed, maps to ErrorCode.Unknown.
    /// </summary>
    public static ErrorCode GetAppErrorCode(this HttpErrorKind kind)
    {
      switch(kind)
      {
        case HttpErrorKind.HEK_CONNECT_FAILED:
          return ErrorCode.E00003;
        case HttpErrorKind.HEK_NO_NETWORK:
          return ErrorCode.E00004;
        case HttpErrorKind.HEK_PROXY_AUTHENTIFICATION:
          return ErrorCode.E00005;
        case HttpErrorKind.HEK_TIMEOUT:
          return ErrorCode.E00006;
        case HttpErrorKind.HEK_FAILED_TO_SAVE_DOWNLOADED_FILE:
          return ErrorCode.E00002;
        case HttpErrorKind.HEK_SSL_CONNECTION_FAILED:
          return ErrorCode.E00012;
        case HttpErrorKind.HEK_PROXY_TIMEOUT:
          return ErrorCode.E00013;
        default:
          return ErrorCode.Unknown;
      }
    }
  }
}
