/*
 * Sends HTTP GET requests, form and multipart POSTs and file downloads through a lazily created
 * singleton. It caches one HttpClient per combination of timeout, auth-host flag and access-code
 * flag. Each call takes its client from getClient, which builds a missing one in createClient with
 * the current proxy mode, TLS setting, locale, user agent and bearer token. Errors are turned into
 * HttpErrorKind values by checkResponse for statuses and by checkException for exceptions, and the
 * public request methods return them instead of throwing. Changing the proxy or access code, or
 * the first SSL failure, rebuilds every cached client through recreateClients.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using System.IO;

namespace RenveLor.Core.Utils
{
  public  class HttpClientService
  {
    private static HttpClientService instance = null;
    /// <summary>
    /// The proxy mode is copied from the saved proxy settings on first access, while address, port,
    /// user and password are copied only in manual mode. After that, proxyInfo changes only through
    /// SetProxyInformation and ClearProxyInformation.
    /// </summary>
    public static HttpClientService Instance
    {
      get
      {
        if(instance == null)
        {
          instance = new HttpClientService();
          instance.appService = CDI.Resolve<IApplicationEnvironmentService>();

          instance.proxyInfo.Mode = ProxySettingManager.Instance.Setting.ProxyType;
          if(instance.proxyInfo.Mode == ProxyMode.PM_MANUAL)
          {
            instance.proxyInfo.Address = ProxySettingManager.Instance.Setting.ProxyAddress;
            instance.proxyInfo.Port = ProxySettingManager.Instance.Setting.ProxyPort;
            instance.proxyInfo.User = ProxySettingManager.Instance.Setting.ProxyUser;
            if(!string.IsNullOrEmpty(ProxySettingManager.Instance.Setting.ProxyPassword))
            {
              // The saved password is kept protected and is decrypted with the proxy user as extra
              // input. An empty saved password leaves Password unset.
              instance.proxyInfo.Password = CDI.Resolve<IProtectedDataService>().GetDecryptedString(ProtectedDataType.KIND_PROXY_PASSWORD, ProxySettingManager.Instance.Setting.ProxyPassword, ProxySettingManager.Instance.Setting.ProxyUser);
            }
          }
        }
        return instance;
      }
    }

    /// <summary>
    /// HTTPリクエスト
    /// </summary>
    private Dictionary<(int, bool, bool), HttpClient> clientList = new Dictionary<(int, bool, bool), HttpClient>();

    /// <summary>
    /// プロキシ情報
    /// </summary>
    private ProxyInformation proxyInfo = new ProxyInformation();

    /// <summary>
    /// デフォルトのタイムアウト時間。秒
    /// </summary>
    public const int DEFAULT_TIMEOUT = 20;
    /// <summary>
    /// データ転送のタイムアウト。秒
    /// </summary>
    public const int DATA_TRANSFER_TIMEOUT = 40;
    /// <summary>
    /// ダウンロードのタイムアウト。秒
    /// </summary>
    public const int DOWNLOAD_TIMEOUT = 120;

    /// <summary>
    /// ログ出力の種類
    /// </summary>
    private const uint DEFAULT_LOG_NUMBER = 8;

    /// <summary>
    /// TLS1.2利用のフラグ
    /// </summary>
    private bool useTls12 = false;
    /// <summary>
    /// アプリケーション環境サービス
    /// </summary>
    private IApplicationEnvironmentService appService;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private HttpClientService()
    {
    }

    public void SetProxyInformation(ProxyInformation info)
    {
      // The new proxy reaches existing clients only because recreateClients rebuilds them; clients
      // are not patched in place.
      proxyInfo = info;

      recreateClients();
    }

    public void ClearProxyInformation()
    {
      proxyInfo = new ProxyInformation();

      recreateClients();
    }

    /// <summary>
    /// 認証コード更新に伴い、ヘッダーを更新させる
    /// </summary>
    public void UpdateAccessCode()
    {
      // Rebuilding reads CanvasAccessUtil.AccessCode again, so each cached client's Authorization
      // header carries the current value under its existing key.
      recreateClients();
    }

    /// <summary>
    /// テキスト情報の取得
    /// </summary>
    /// <param name="url">接続先</param>
    /// <param name="timeout">タイムアウト時間、秒</param>
    /// <returns></returns>
    public async Task<Tuple<HttpErrorKind, string>> GetString(string url, int timeout = DEFAULT_TIMEOUT)
    {
      // The body stays null unless the status is a success. Failed statuses and exceptions are
      // logged with the response text or the exception.
      HttpErrorKind error = HttpErrorKind.HEK_SUCCESS;
      string body = null;
      try
      {
        var client = getClient(url, timeout);
        var result = await client.GetAsync(url);
        // On 417, the request is sent once more with Expect: 100-continue turned off on the cached
        // client. It stays off for later requests through that client.
        if (result.StatusCode == HttpStatusCode.ExpectationFailed)
        {
          client.DefaultRequestHeaders.ExpectContinue = false;
          result = await client.GetAsync(url);
        }
        error = checkResponse(result);
        if(error == HttpErrorKind.HEK_SUCCESS)
        {
          body = await result.Content.ReadAsStringAsync();
        }
        else
        {
          await LogOutputUtil.WriteAsync(LogOutput.Event.Error, "HttpResponseMessage", result.ToString(), DEFAULT_LOG_NUMBER);
        }
      }
      catch(Exception e)
      {
        error = checkException(e);
        await LogOutputUtil.WriteAsync(LogOutput.Event.Error, "Exception", e.ToString(), DEFAULT_LOG_NUMBER);
        // An SSL failure triggers one retry of the whole call with TLS 1.2 forced. Since useTls12
        // is then true, a second SSL failure is returned rather than retried.
        if (error == HttpErrorKind.HEK_SSL_CONNECTION_FAILED)
        {
          if (!useTls12)
          {
            useTls12 = true;
            recreateClients();
            return (await GetString(url, timeout));
          }
        }
      }
      return Tuple.Create(error, body);
    }

    /// <summary>
    /// フォームデータのPOST送信
    /// </summary>
    /// <param name="url"></param>
    /// <param name="data">パラメーター群</param>
    /// <param name="timeout"></param>
    /// <returns></returns>
    public async Task<Tuple<HttpErrorKind, string>> PostFormContent(string url, Dictionary<string, string> data, int timeout = DEFAULT_TIMEOUT)
    {
      // Unlike GetString, the body starts empty and is read even for error statuses, so callers
      // also receive the server's error text.
      string body = "";
      HttpErrorKind error = HttpErrorKind.HEK_SUCCESS;
      try
      {
        var client = getClient(url, timeout);
        HttpResponseMessage result = await client.PostAsync(url, new FormUrlEncodedContent(data));
        if (result.StatusCode == HttpStatusCode.ExpectationFailed)
        {
          client.DefaultRequestHeaders.ExpectContinue = false;
          // A new FormUrlEncodedContent is built for the retry from the same dictionary.
          result = await client.PostAsync(url, new FormUrlEncodedContent(data));
        }

        body = await result.Content.ReadAsStringAsync();
        error = checkResponse(result);
      }
      catch(Exception e)
      {
        error = checkException(e);
        await LogOutputUtil.WriteAsync(LogOutput.Event.Error, "Exception", e.ToString(), DEFAULT_LOG_NUMBER);
        if (error == HttpErrorKind.HEK_SSL_CONNECTION_FAILED)
        {
          if (!useTls12)
          {
            useTls12 = true;
            recreateClients();
            return await PostFormContent(url, data, timeout);
          }
        }
      }
      return Tuple.Create(error, body);
    }

    // -----------------------------以下CanvasWorkspace向け----------------------------------
    /// <summary>
    /// multipartデータの送信
    /// </summary>
    /// <param name="url">送信先</param>
    /// <param name="fcmData">FCM紙データ</param>
    /// <param name="fileName">ファイル名</param>
    /// <param name="data">各種データ群</param>
    /// <param name="timeout">タイムアウト時間</param>
    /// <returns></returns>
    public async Task<Tuple<HttpErrorKind, string>> PostMultiPartContent(string url, byte[] fcmData, string fileName, Dictionary<string, string> data, int timeout = DEFAULT_TIMEOUT)
		{
			string body = "";
			HttpErrorKind error = HttpErrorKind.HEK_SUCCESS;
      try
      {
				var client = getClient(url, timeout);
				// The multipart body is built before sending. The retry paths, both on 417 and on
				// the TLS fallback, follow the same pattern as the form POST.
				MultipartFormDataContent multipartData = makeMultiPartFormData(fcmData, fileName, data);

				HttpResponseMessage result = await client.PostAsync(url, multipartData);
        if (result.StatusCode == HttpStatusCode.ExpectationFailed)
        {
          client.DefaultRequestHeaders.ExpectContinue = false;
          result = await client.PostAsync(url, multipartData);
        }
        body = await result.Content.ReadAsStringAsync();
				error = checkResponse(result);
			}
      catch(Exception e)
			{
				error = checkException(e);
				await LogOutputUtil.WriteAsync(LogOutput.Event.Error, "Exception", e.ToString(), DEFAULT_LOG_NUMBER);
				if (error == HttpErrorKind.HEK_SSL_CONNECTION_FAILED)
				{
          if(!useTls12)
          {
            useTls12 = true;
            recreateClients();
						return await PostMultiPartContent(url, fcmData, fileName, data, timeout);
					}
				}
      }

			return Tuple.Create(error, body);
		}

		/// <summary>
		/// multipartのデータを作成する
		/// </summary>
		/// <param name="fcmData">FCM紙データ</param>
		/// <param name="fileName">ファイル名</param>
		/// <param name="data">各種データ群</param>
		/// <returns></returns>
		private MultipartFormDataContent makeMultiPartFormData(byte[] fcmData, string fileName, Dictionary<string, string> data)
		{
			// The file goes in a part named UpFile with an octet-stream type, followed by one text
			// part per entry of data in its enumeration order.
			var content = new MultipartFormDataContent();

			var byteArrayContent = new ByteArrayContent(fcmData);
			byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
			var fileKey = "UpFile";
      // ファイル名のUTF-8バイト列を1バイトずつ文字に置き換える
      var fileAscii = string.Concat(Encoding.UTF8.GetBytes(fileName).Select(b => (char)b));
			// The filename thus carries raw UTF-8 bytes as characters in the 0x00–0xFF range. For
			// example, a two-byte character becomes two characters above 0x7F, with no filename*
			// parameter.
			byteArrayContent.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse($"form-data; name=\"{fileKey}\"; filename=\"{fileAscii}\"");
			content.Add(byteArrayContent);

			foreach ((string key, string value) in data)
			{
				var stringContent = new StringContent(value);
				stringContent.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse("form-data; name=\"" + key + "\"");
				content.Add(stringContent);
			}

			return content;
		}
    // -----------------------------以上CanvasWorkspace向け----------------------------------

    /// <summary>
    /// ユーザーエージェントの結合
    /// </summary>
    /// <returns></returns>
    public string MakeCanvasUserAgent()
    {
      // The result has the form name/version, then a fixed client description, then the platform
      // in parentheses. appService is assigned only in Instance, so this needs the singleton.
      var appName = Resources.Strings.Resources.APP_APPLICATION_NAME;
      var appVerString = appService.GetAppVersionString();
      var platformStr = appService.GetPlatform();

      return $"{appName}/{appVerString} Examplesoft genuine CanvasWorkspace client for ({platformStr})";
    }

    /// <summary>
    /// ファイルのダウンロード
    /// </summary>
    /// <param name="url">接続先</param>
    /// <param name="path">保存先ファイルパス</param>
    /// <returns>発生したエラーの種類</returns>
    public async Task<HttpErrorKind> DownloadFile(string url, string path, int timeout = DEFAULT_TIMEOUT)
    {
      // Exceptions are classified and may trigger the TLS 1.2 retry, but unlike the other request
      // methods they are not logged here.
      HttpErrorKind error = HttpErrorKind.HEK_SUCCESS;
      try
      {
        var client = getClient(url, timeout);
        // A non-success status makes GetStreamAsync throw an HttpRequestException, which
        // checkException then classifies.
        using (var stream = await client.GetStreamAsync(url))
        {
          // The copy runs synchronously. If the target file does not exist afterwards, a save
          // failure is reported.
          SaveFile(path, stream);

          if (!File.Exists(path))
          {
            error = HttpErrorKind.HEK_FAILED_TO_SAVE_DOWNLOADED_FILE;
          }
        }
      }
      catch(Exception e)
      {
        error = checkException(e);
        if (error == HttpErrorKind.HEK_SSL_CONNECTION_FAILED)
        {
          if (!useTls12)
          {
            useTls12 = true;
            recreateClients();
            return await DownloadFile(url, path, timeout);
          }
        }
      }

      return error;
    }

    /// <summary>
    /// HTTPクライアント取得
    /// </summary>
    /// <param name="url">通信先</param>
    /// <param name="timeout">タイムアウト時間</param>
    /// <returns></returns>
    private HttpClient getClient(string url, int timeout)
    {
      // Auth-host URLs get the user agent. Any URL without "oidc" gets the bearer header when an
      // access code is set, so a URL containing "oidc" never sends Authorization.
      var isAuthUrl = url.Contains(URLUtil.GetAuthRootURL());
      var isAccessCodeExists = !url.Contains("oidc") && !string.IsNullOrEmpty(CanvasAccessUtil.AccessCode);

      HttpClient client = null;
      if (!clientList.TryGetValue((timeout, isAuthUrl, isAccessCodeExists), out client))
      {
        // createClient stores the new client in clientList itself, so the next call with the same
        // key reuses it.
        client = createClient(timeout, isAuthUrl, isAccessCodeExists);
      }

      return client;
    }

    /// <summary>
    /// HttpClientの生成
    /// </summary>
    /// <param name="timeout">タイムアウト時間</param>
    /// <param name="addUserAgent">CanvasAPIへのアクセスかのフラグ</param>
    /// <param name="addAccessCode">アクセスコードを追加するかのフラグ</param>
    private HttpClient createClient(int timeout, bool addUserAgent, bool addAccessCode)
    {
      // Keep-alive pings go out every 10 s with a 5 s timeout, even when no request is active on
      // the connection.
      var httpHandler = new SocketsHttpHandler
      {
        KeepAlivePingDelay = TimeSpan.FromSeconds(10),
        KeepAlivePingTimeout = TimeSpan.FromSeconds(5),
        KeepAlivePingPolicy = HttpKeepAlivePingPolicy.Always
      };

      if(useTls12)
      {
        // Restricting the handler to TLS 1.2 is the fallback chosen after an SSL connection
        // failure.
        httpHandler.SslOptions = new SslClientAuthenticationOptions
        {
          EnabledSslProtocols = SslProtocols.Tls12
        };
      }

      {
        // プロキシ指定
        if(proxyInfo.Mode == ProxyMode.PM_AUTO)
        {
          // アプリケーション側で名指定を行わないと、httpsのアクセスでProxyServerがnull扱いになり、エラーになる
          httpHandler.DefaultProxyCredentials = (ICredentials)CredentialCache.DefaultCredentials;
          httpHandler.Proxy = HttpClient.DefaultProxy;
          // HttpClient.DefaultProxy is one process-wide object, so these credentials apply
          // wherever that proxy is used.
          httpHandler.Proxy.Credentials = (ICredentials)CredentialCache.DefaultNetworkCredentials;
          httpHandler.UseProxy = true;
        }
        else if(proxyInfo.Mode == ProxyMode.PM_NONE)
        {
          // With no proxy, the handler connects directly. A mode other than the three handled here
          // leaves the handler's default proxy behaviour.
          httpHandler.Proxy = null;
          httpHandler.UseProxy = false;
        }
        else if(proxyInfo.Mode == ProxyMode.PM_MANUAL)
        {
          // GetProxyInformation returns null when the address cannot form a WebProxy.
          httpHandler.Proxy = GetProxyInformation(proxyInfo);
          httpHandler.UseProxy = true;
        }
      }

      var client = new HttpClient(httpHandler);
      client.Timeout = TimeSpan.FromSeconds(timeout);
      if(useTls12)
      {
        // With TLS 1.2 forced, requests default to HTTP/1.1 and may go lower but never upgrade to
        // HTTP/2.
        client.DefaultRequestVersion = HttpVersion.Version11;
        client.DefaultVersionPolicy = HttpVersionPolicy.RequestVersionOrLower;
      }
      {
        // キャッシュ対策
        client.DefaultRequestHeaders.Add("Pragma", "no-cache");
        // These headers are fixed per client, so a change in locale or access code reaches
        // requests only after the client is rebuilt.
        client.DefaultRequestHeaders.Add("Cache-Control", "no-cache");

        // 言語コードを指定する
        // x-current-locale
        client.DefaultRequestHeaders.Add("x-current-locale", URLUtil.GetLangCodeForWebView());

        if(addUserAgent)
        {
          //ユーザーエージェント
          client.DefaultRequestHeaders.Add("User-Agent", MakeCanvasUserAgent());
        }

        if (addAccessCode)
        {
          // Authorizationヘッダーセット
          client.DefaultRequestHeaders.Add("Authorization", "Bearer " + CanvasAccessUtil.AccessCode);
        }
      }

      // Dictionary.Add throws on a duplicate key. getClient calls this only after a failed lookup,
      // and recreateClients calls it only after clearing the list.
      clientList.Add((timeout, addUserAgent, addAccessCode), client);

      return client;
    }

    /// <summary>
    /// HTTPクライアントの再生成
    /// </summary>
    private void recreateClients()
    {
      //保持しているクライアントのリソースを手放す
      foreach(var httpCaller in clientList.Values)
      {
        // Every cached client is disposed before being replaced, and the key list is copied
        // because the dictionary is cleared next.
        httpCaller.Dispose();
      }

      //再生成のため、設定値を保持しておく
      var clientKeys = clientList.Keys.ToList();

      //dicを空にしておく
      clientList.Clear();

      //クライアントを再生成
      foreach(var client in clientKeys)
      {
        // Only key combinations already in use are rebuilt, now with the current proxy, TLS and
        // access-code state. New combinations are still created on demand by getClient.
        createClient(client.Item1, client.Item2, client.Item3);
      }
    }

    /// <summary>
    /// 通信結果の確認
    /// </summary>
    /// <param name="response">HTTPレスポンス結果</param>
    /// <returns>確認結果</returns>
    private HttpErrorKind checkResponse(HttpResponseMessage response)
    {
      HttpErrorKind errorKind = HttpErrorKind.HEK_SUCCESS;

      if (!response.IsSuccessStatusCode)
      {
        // Only 407 maps to the proxy-authentication kind. Any other non-success status, for
        // example 404 or 500, becomes a connection failure.
        errorKind = response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired ? HttpErrorKind.HEK_PROXY_AUTHENTIFICATION : HttpErrorKind.HEK_CONNECT_FAILED;
      }

      return errorKind;
    }

    /// <summary>
    /// アクセス時に発生した例外の確認
    /// </summary>
    /// <param name="ex">発生した例外</param>
    /// <returns>発生した例外に対応するエラータイプ</returns>
    private HttpErrorKind checkException(Exception ex)
    {
      if(ex is TaskCanceledException)
      {
        // A timeout from HttpClient.Timeout surfaces as TaskCanceledException. In any proxy mode
        // other than none, it is reported as a proxy timeout.
        return proxyInfo.Mode == ProxyMode.PM_NONE ? HttpErrorKind.HEK_TIMEOUT : HttpErrorKind.HEK_PROXY_TIMEOUT;
      }

      if(ex is HttpRequestException httpEx)
      {
        {
          var status = httpEx.StatusCode;
          if(status.HasValue && status.Value == HttpStatusCode.ProxyAuthenticationRequired)
          {
            return HttpErrorKind.HEK_PROXY_AUTHENTIFICATION;
          }
        }

        // An IOException wrapping a SocketException is treated as an SSL failure, which makes the
        // callers retry with TLS 1.2. Any other IOException counts as a connection failure.
        if(ex.InnerException is IOException io)
        {
          if(io.InnerException is SocketException)
          {
            return HttpErrorKind.HEK_SSL_CONNECTION_FAILED;
          }

          return HttpErrorKind.HEK_CONNECT_FAILED;
        }

        {
          var soc = httpEx.InnerException as SocketException;
          if(soc != null)
          {
            switch(soc.SocketErrorCode)
            {
              case SocketError.HostNotFound:
                // If the failed host lookup names the configured proxy host, the error is reported
                // as a proxy problem. Otherwise it means no network. An empty Address skips the
                // check.
                var proxyHost = proxyInfo.Address?.Split("//")?[0];
                if(!string.IsNullOrEmpty(proxyHost))
                {
                  if(soc.Message.Contains(proxyHost) || httpEx.Message.Contains(proxyHost))
                  {
                    return HttpErrorKind.HEK_PROXY_AUTHENTIFICATION;
                  }
                }
                return HttpErrorKind.HEK_NO_NETWORK;
              case SocketError.HostUnreachable:
                return HttpErrorKind.HEK_NO_NETWORK;
              case SocketError.ConnectionRefused:
                // A refused connection counts as a connection failure when no proxy is used, and
                // as a proxy timeout otherwise.
                return proxyInfo.Mode == ProxyMode.PM_NONE ? HttpErrorKind.HEK_CONNECT_FAILED : HttpErrorKind.HEK_PROXY_TIMEOUT;
              case SocketError.TimedOut:
                return HttpErrorKind.HEK_TIMEOUT;
              default:
                break;
            }
          }
        }

        // As a last HttpRequestException check, an authentication inner exception, or a message
        // containing "SSL" or "certificate" (case-sensitive), is an SSL failure.
        if(httpEx.InnerException is AuthenticationException
          || (httpEx.Message?.Contains("SSL") ?? false)
          || (httpEx.Message?.Contains("certificate") ?? false))
        {
          return HttpErrorKind.HEK_SSL_CONNECTION_FAILED;
        }
      }

      {
        // For other exceptions, a 407 response stored under the "HttpResponseMessage" key of Data
        // is still recognized. A null exception ends as a connection failure.
        if(ex != null && ex.Data.Contains("HttpResponseMessage"))
        {
          var response = ex.Data["HttpResponseMessage"] as HttpResponseMessage;
          if(response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
          {
            return HttpErrorKind.HEK_PROXY_AUTHENTIFICATION;
          }
        }
      }

      return HttpErrorKind.HEK_CONNECT_FAILED;
    }

    /// <summary>
    /// ファイルの保存
    /// </summary>
    /// <param name="path">保存先ファイルパス</param>
    /// <param name="readFrom">読込元ストリーム</param>
    private static void SaveFile(string path, Stream readFrom)
    {
      // FileMode.Create truncates an existing file at path before the copy.
      using (Stream destination = File.Open(path, FileMode.Create))
      {
            readFrom.CopyTo(destination);
            destination.Flush();
      }
    }

    /// <summary>
    /// プロキシ情報
    /// </summary>
    /// <param name="proxyInfo"></param>
    /// <returns></returns>
    static private IWebProxy GetProxyInformation(ProxyInformation proxyInfo)
    {
      var proxyAddress = "http://" + proxyInfo.Address + (proxyInfo.Port == 0 ? "" : ":" + proxyInfo.Port) + "/";
      WebProxy proxy;
      try
      {
        proxy = new WebProxy(proxyAddress);
      }
      catch
      {
        // An address that WebProxy rejects yields null instead of an exception.
        return null;
      }

      if(!string.IsNullOrEmpty(proxyInfo.User))
      {
        // Credentials are attached only when a user name is set. Domain is not read here.
        proxy.Credentials = new NetworkCredential(userName: proxyInfo.User, password: proxyInfo.Password);
      }

      return proxy;
    }
	}
}
