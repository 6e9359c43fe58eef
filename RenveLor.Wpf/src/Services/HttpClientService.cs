/*
 * Maps network exceptions to an HttpErrorKind, writes a downloaded stream to disk, sets
 * process-wide TLS options and builds a WebProxy from stored proxy settings. CheckException takes
 * a WebException either directly or from inside an HttpRequestException, then classifies it by its
 * Status. The other members do not depend on one another and share no state.
 */
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// HttpClientService
    /// </summary>
    internal class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// HTTP エラー種類を取得する
        /// </summary>
        /// <param name="e">例外</param>
        /// <returns>HTTP エラー種類</returns>
        public HttpErrorKind CheckException(Exception e)
        {
            // Every check compares exact types. A subclass of WebException, HttpRequestException
            // or TaskCanceledException matches none of these branches and ends up as OtherError.
            WebException web = null;
            // WebExceptionをキャッチした時
            if (e.GetType() == typeof(WebException))
            {
                web = (WebException)e;
            }
            // HttpRequestExceptionをキャッチした時
            else if (e.GetType() == typeof(System.Net.Http.HttpRequestException))
            {
                System.Net.Http.HttpRequestException httpReqException = (System.Net.Http.HttpRequestException)e;
                // If an HttpRequestException has no inner exception, or its inner exception is of
                // any other type, web stays null and the result falls through to OtherError.
                if (httpReqException.InnerException != null)
                {
                    if (httpReqException.InnerException.GetType() == typeof(WebException))
                    {
                        web = (WebException)httpReqException.InnerException;
                    }
                    else if (httpReqException.InnerException.GetType() == typeof(IOException))
                    {
                        return HttpErrorKind.OtherError;
                    }
                }
            }
            // TaskCanceledExceptionをキャッチした時
            else if (e.GetType() == typeof(TaskCanceledException))
            {
                return HttpErrorKind.Timeout;
            }

            // WebException関連の例外をチェックする 
            if (web != null)
            {
                // 接続できませんでした。ネットワーク接続を確認してください
                if (web.Status == WebExceptionStatus.ConnectFailure ||
                    web.Status == WebExceptionStatus.NameResolutionFailure ||
                    web.Status == WebExceptionStatus.SecureChannelFailure)
                {
                    // Connection failures, DNS failures and TLS handshake failures are all
                    // reported as the same kind.
                    return HttpErrorKind.FailedToConnect;
                }
                // サーバーの応答がありません。時間を空けてもう一度お試しください。
                else if (web.Status == WebExceptionStatus.Timeout)
                {
                    return HttpErrorKind.Timeout;
                }
                // プロキシサーバーでエラーが発生しました。プロキシサーバーの名前が正しいかどうかを確かめてください。
                else if (web.Status == WebExceptionStatus.ProxyNameResolutionFailure)
                {
                    return HttpErrorKind.ProxyError;
                }
                // プロキシサーバーで、認証要求を拒否しました。
                else if (web.Status == WebExceptionStatus.ProtocolError &&
                    ((HttpWebResponse)web.Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    // A protocol error counts as a proxy error only for HTTP 407. Any other status
                    // code falls through to OtherError.
                    return HttpErrorKind.ProxyError;
                }
            }

            // エラーを判別できない時、その他エラーを返す
            return HttpErrorKind.OtherError;
        }

        /// <summary>
        /// ダウンロードしたファイルを保存
        /// </summary>
        /// <param name="path">ダウンロードファイルのパス</param>
        /// <param name="readFrom">ダウンロードファイルの内容</param>
        public void SaveFile(string path, Stream readFrom)
        {
            // FileMode.Create overwrites an existing file. Copying starts at the source stream's
            // current position, and readFrom is closed after the target file has been written.
            using (Stream toStream = File.Open(path, FileMode.Create))
            {
                readFrom.CopyTo(toStream);
                toStream.Flush();
                toStream.Close();
            }
            readFrom.Close();
        }

        /// <summary>
        /// トランスポートセキュリティを設定
        /// </summary>
        public void SetSecurityProtocol()
        {
            // サーバー証明書の検証を行う 
            ServicePointManager.ServerCertificateValidationCallback =
             delegate (Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicy)
             {
                 // Both settings are static on ServicePointManager, so they apply to every later
                 // connection in the process. A certificate is accepted only when validation
                 // reported no policy errors. Assigning Tls12 below replaces any other enabled
                 // protocol versions rather than adding to them.
                 return sslPolicy == SslPolicyErrors.None;
             };
            // セキュリティプロトコルのバージョン設定 
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        IWebProxy IHttpClientService.GetProxyInformation(ProxyInformation proxyInfo)
        {
            string iEAuthen = "http://" + proxyInfo.Address + (proxyInfo.Port == 0 ? "" : ":" + proxyInfo.Port) + "/";
            WebProxy wbProxy;
            try
            {
                wbProxy = new WebProxy(iEAuthen);
            }
            catch
            {
                // If WebProxy cannot parse the address, the method returns null instead of
                // throwing, so callers must handle a missing proxy.
                return null;
            }

            // Credentials are attached only when a user name is set. The password is passed on as
            // stored.
            if (!String.IsNullOrEmpty(proxyInfo.User))
            {
                wbProxy.Credentials = new NetworkCredential(proxyInfo.User, proxyInfo.Password);
            }
            return wbProxy;
        }
    }
}
