/*
 * Runs an OAuth authorization-code login with PKCE. It creates random state, nonce and
 * code-verifier values and builds the authorization URL for the given provider, with a loopback
 * redirect on a free port. It then shows that URL in a web login dialog. The code the dialog
 * returns is exchanged at the token URL by a form POST behind a waiting indicator, and the result
 * goes to CanvasAccessUtil.LoginWithOIDC. The other helpers listen once on a local prefix for the
 * callback, find a free loopback port, and produce the random, hashed and base64url values the
 * flow uses.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using RenveLor.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace RenveLor.Core.Utils
{
  public static class OAuthUtil
  {
    public async static Task<bool> OAuthLogin(string provider, bool isSaveInfo)
    {
      // 32 random bytes encode to 43 base64url characters, within the 43–128 length PKCE allows
      // for a verifier.
      var state = RandomDataBase64Url(32);
      var code_verifier = RandomDataBase64Url(32);
      // The challenge is base64url(SHA-256(verifier)). The verifier itself is sent only in the
      // later token request.
      var code_challenge = Base64UrlEncodeNoPadding(Sha256(code_verifier));

      var port = GetRandomUnusedPort();
      string localhostUrl = $"http://localhost:{port}/";
      string redirectUri = localhostUrl + "oauth/callback";

      var indicator = CDI.Resolve<IIndicatorDialogService>();
      var dialog = CDI.Resolve<IMessageDialogService>();
      var appService = CDI.Resolve<IApplicationEnvironmentService>();

      var authorizeUrl = URLUtil.GetAuthorizationUrl();
      var codeUrl = URLUtil.GetOidcTokenUrl();
      var clientID = appService.GetCliendId();
      var clientSecret = appService.GetCliendSecret();

      // URLの作成
      var builder = new UriBuilder(authorizeUrl + provider);
      var query = HttpUtility.ParseQueryString(builder.Query);

      var queryData = new NameValueCollection
          {
              { "client_id", clientID },
              { "redirect_uri", redirectUri },
              { "state", state },
              { "nonce", RandomDataBase64Url(32) },
              { "code_challenge", code_challenge }
          };

      // Parameters already in the provider URL's query are kept, and these are appended.
      query.Add(queryData);
      builder.Query = query.ToString();

      var codeUrlWithParam = builder.ToString();
      var webViewDialog = CDI.Resolve<IWebViewDialogService>();
      var model = new WebLoginViewModel(webViewDialog, codeUrlWithParam, localhostUrl);
      var code = webViewDialog.ShowWebLoginDialog(model);

      // Without a code, the login fails without contacting the token URL.
      if (string.IsNullOrEmpty(code))
      {
        return false;
      }

      // The redirect_uri here must equal the one in the authorization request. The form also
      // carries the client secret, the stored device UUID and the verifier matching the earlier
      // challenge.
      return await CanvasAccessUtil.LoginWithOIDC(
      indicator.Show<Tuple<HttpErrorKind, string>>(Resources.Strings.Resources.MESSAGE_WAITING_AUTH,
        async () => await HttpClientService.Instance.PostFormContent(
          codeUrl,
          new Dictionary<string, string>
          {
            { "client_id", clientID },
            { "client_secret", clientSecret },
            { "grant_type", "authorization_code" },
            { "redirect_uri", redirectUri },
            { "device_uuid", DeviceUUIDSettingManager.Instance.Setting.DeviceUUID },
            { "code_verifier", code_verifier },
            { "code", code }
          }, HttpClientService.DEFAULT_TIMEOUT)), isSaveInfo);
    }

    /// <summary>
    /// Waits for one request on url and replies 200 with an empty body. It returns the code
    /// parameter only when state matches, or null if code is absent. A state mismatch shows E00001
    /// and returns an empty string, as does any exception.
    /// </summary>
    public async static Task<string> StartHttpListen(string url, string state)
    {
      try
      {
        using (var listener = CreateHttpListener(url))
        {
          var context = await listener.GetContextAsync();
          var request = context.Request;

          using (var response = context.Response)
          {
            response.StatusCode = 200;

            var queryParams = HttpUtility.ParseQueryString(request.Url.Query);

            if (queryParams["state"] != state)
            {
              //エラー対応
              CDI.Resolve<IMessageDialogService>().ShowError(ErrorCode.E00001);
              return "";
            }

            return queryParams["code"];
          }
        }
      }
      catch (Exception)
      {
        return "";
      }
    }

    public static HttpListener CreateHttpListener(string url)
    {
      // HttpListener requires each prefix to end with "/", as the localhost URL built in
      // OAuthLogin does.
      var listener = new System.Net.HttpListener()
      {
        Prefixes =
        {
                    url,
                },
      };
      listener.Start();

      return listener;
    }

    public static int GetRandomUnusedPort()
    {
      // Binding to port 0 lets the OS assign a free loopback port, which is read back and then
      // released for the caller to use.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    public static string RandomDataBase64Url(int length)
    {
      var bytes = RandomNumberGenerator.GetBytes(length);
      return Base64UrlEncodeNoPadding(bytes);
    }

    public static byte[] Sha256(string inputString)
    {
      // ASCII is enough here because the verifier contains only base64url characters.
      return SHA256.HashData(Encoding.ASCII.GetBytes(inputString));
    }

    public static string Base64UrlEncodeNoPadding(byte[] buffer)
    {
      var b64 = Convert.ToBase64String(buffer);
      // Converts base64 to the URL-safe alphabet and strips padding. For example, the bytes FB FF
      // give "+/8=", which becomes "-_8".
      return b64.Replace("+", "-").Replace("/", "_").Replace("=", "");
    }
  }
}
