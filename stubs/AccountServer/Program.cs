// Stand-in for the account and cloud server that the program signs in to and transfers through
// (URLUtil's endpoint and paths, and URLService's news page), written from their callers in
// RenveLor.Core and RenveLor.Wpf. It listens on 127.0.0.1 only, keeps everything in memory,
// knows one account, and never reports a paid accessory as activated.
//
// Options: --port N (5080), --app-version V (1.0.0, the newest app version reported),
// --min-version V (0.0.0), --user NAME (user), --terms-id ID (1), --privacy-id ID (1),
// --scan FILE (a PNG or BMP served as the machine's scan data), --scan-dpi N (300),
// --news ID (one news item, active from a day before start for 30 days),
// --firmware-version N (a firmware offered to every machine, numbered as the server reports it:
// the machine's version without its dot, e.g. 110 for 1.10; none by default).
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
var app = builder.Build();

const string Login = "/account/login/apis";
const string User = "/account/user/apis";
var port = config["port"] ?? "5080";
var userName = config["user"] ?? "user";
var appVersion = config["app-version"] ?? "1.0.0";
var minVersion = config["min-version"] ?? "0.0.0";
var termsId = config["terms-id"] ?? "1";
var privacyId = config["privacy-id"] ?? "1";
var scan = config["scan"] is string scanPath ? File.ReadAllBytes(scanPath) : null;
var scanDpi = int.Parse(config["scan-dpi"] ?? "300");
var newsId = config["news"];
var firmwareVersion = config["firmware-version"];
var started = DateTime.UtcNow;

// Everything below is guarded by this lock.
var state = new object();
var authCodes = new Dictionary<string, (string Challenge, string RedirectUri)>();
var accessCodes = new HashSet<string>();
string agreedTermsId = null, agreedPrivacyId = null;
byte[] fcmData = null;
string fcmFileName = null;

// The sign-in page: the one account signs in at once, and the browser goes back to the
// program's loopback address with a one-time code tied to the PKCE challenge.
app.MapGet(Login + "/oidc/authorize/{provider?}", (HttpRequest r) =>
{
    string redirectUri = r.Query["redirect_uri"], challenge = r.Query["code_challenge"];
    if (string.IsNullOrEmpty(redirectUri) || string.IsNullOrEmpty(challenge)) return Fail("E012");
    var code = NewCode();
    lock (state) authCodes[code] = (challenge, redirectUri);
    return Results.Redirect($"{redirectUri}?code={code}&state={Uri.EscapeDataString(r.Query["state"].ToString())}");
});

// The code is spent once; the verifier must hash to the challenge and the redirect must match.
app.MapPost(Login + "/oidc/token", async (HttpRequest r) =>
{
    var f = await Form(r);
    (string Challenge, string RedirectUri) issued;
    lock (state)
    {
        if (!authCodes.Remove(f["code"].ToString(), out issued)) return Fail("E002");
    }
    var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(f["code_verifier"].ToString())));
    if (f["grant_type"] != "authorization_code" || f["redirect_uri"] != issued.RedirectUri || challenge != issued.Challenge) return Fail("E002");
    var accessCode = NewCode();
    lock (state) accessCodes.Add(accessCode);
    return Ok(new { AccessCode = accessCode, CompletedSignup = true, UserName = userName });
});

// A one-time sign-in URL for a page of the account site (register, account preference).
app.MapPost(Login + "/auth/code", async (HttpRequest r) =>
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    if (string.IsNullOrEmpty(f["redirect_uri"])) return Fail("E012");
    return Ok(new { AuthUrl = $"{Root(r)}{f["redirect_uri"]}?code={NewCode()}" });
});

app.MapPost(Login + "/auth/by-access-code", async (HttpRequest r) =>
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    return string.IsNullOrEmpty(f["device_uuid"]) ? Fail("E012") : Ok(new { });
});

// Signed out twice (or never signed in) is "already logged out".
app.MapPost(Login + "/auth/logout", (HttpRequest r) =>
{
    lock (state) return accessCodes.Remove(Bearer(r)) ? Ok(new { }) : Fail("E004");
});

// The current ids are the account's agreed ones; without a sign-in there are none.
app.MapGet(Login + "/srvcon/terms_id", (HttpRequest r) =>
{
    lock (state) return Ok(new { CurrentTermsId = SignedIn(r) ? agreedTermsId : null, LatestTermsId = termsId, Url = $"{Root(r)}/account/login/terms/{termsId}" });
});
app.MapGet(Login + "/srvcon/privacy_policy_id", (HttpRequest r) =>
{
    lock (state) return Ok(new { CurrentPrivacyPolicyId = SignedIn(r) ? agreedPrivacyId : null, LatestPrivacyPolicyId = privacyId, Url = $"{Root(r)}/account/login/privacy_policy/{privacyId}" });
});
app.MapPost(Login + "/srvcon/agree_terms", async (HttpRequest r) =>
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    if (f["terms_id"] != termsId) return Fail("E012");
    lock (state) agreedTermsId = termsId;
    return Ok(new { });
});
app.MapPost(Login + "/srvcon/agree_privacy_policy", async (HttpRequest r) =>
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    if (f["privacy_policy_id"] != privacyId) return Fail("E012");
    lock (state) agreedPrivacyId = privacyId;
    return Ok(new { });
});
app.MapGet("/account/login/{doc}/{id}", (string doc, string id) =>
    (doc == "terms" && id == termsId) || (doc == "privacy_policy" && id == privacyId) ? Page($"{doc} {id}") : Results.NotFound());

// No accessory of the account is activated: the list is empty.
app.MapPost(User + "/users/accessory-info", async (HttpRequest r) =>
{
    await Form(r);
    return SignedIn(r) ? Ok(Array.Empty<object>()) : Fail("E001");
});

// Both transfers keep the last file sent; download-fcm-data hands it back.
app.MapPost(User + "/transfer/data-transfer", Transfer);
app.MapPost(User + "/users/artspira-data/transfer", Transfer);
app.MapPost(User + "/transfer/download-fcm-data", async (HttpRequest r) =>
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    if (string.IsNullOrEmpty(f["device_uuid"])) return Fail("E012");
    lock (state)
    {
        if (fcmData == null) return Fail("E024");
        return Ok(new { Data = "data:application/octet-stream;base64," + Convert.ToBase64String(fcmData), FileName = fcmFileName, ContentType = "application/octet-stream" });
    }
});
app.MapPost(User + "/transfer/download-scan-data", async (HttpRequest r) =>
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    if (string.IsNullOrEmpty(f["device_uuid"])) return Fail("E012");
    if (scan == null) return Fail("E023");
    // BMP keeps its size little-endian at 18 and 22 (height negative when top-down); PNG big-endian at 16 and 20.
    var bmp = scan[0] == 'B' && scan[1] == 'M';
    var width = bmp ? BitConverter.ToInt32(scan, 18) : BinaryPrimitives.ReadInt32BigEndian(scan.AsSpan(16));
    var height = bmp ? Math.Abs(BitConverter.ToInt32(scan, 22)) : BinaryPrimitives.ReadInt32BigEndian(scan.AsSpan(20));
    var type = bmp ? "image/bmp" : "image/png";
    return Ok(new { ScanData = $"data:{type};base64,{Convert.ToBase64String(scan)}", Width = width, Height = height, Dpi = scanDpi, OffsetX = 0, OffsetY = 0 });
});

// Without --firmware-version no machine is offered an update; with it, every machine is offered
// that version, made for its machine number.
app.MapPost(User + "/update/check-firmware", async (HttpRequest r) =>
{
    var f = await Form(r);
    string machineNo = f["MachineNo"];
    if (string.IsNullOrEmpty(machineNo)) return Fail("E012");
    if (firmwareVersion == null) return Ok(new { });
    var size = Firmware(machineNo, firmwareVersion).Length.ToString();
    return Ok(new { Version = firmwareVersion, Href = $"{Root(r)}/download/firmware/{Uri.EscapeDataString(machineNo)}/firmware_{firmwareVersion}.bin", Size = size });
});
app.MapGet("/download/firmware/{machineNo}/firmware_{version}.bin", (string machineNo, string version) =>
    version == firmwareVersion ? Results.File(Firmware(machineNo, version), "application/octet-stream") : Results.NotFound());

// The newest app, one file per architecture.
app.MapPost(User + "/update/check-cws", async (HttpRequest r) =>
{
    var os = (await Form(r))["os"];
    var files = string.Concat(new[] { "x64", "x86" }.Select(a =>
        $"<appfile version=\"{appVersion}\" minversion=\"{minVersion}\" architecture=\"{a}\" href=\"{Root(r)}/download/{os}/{a}/setup_{appVersion}.exe\" />"));
    return Results.Content($"<?xml version=\"1.0\" encoding=\"utf-8\"?><appfiles>{files}</appfiles>", "application/xml");
});
// The installers announced above: a file naming the version, system and architecture it installs.
app.MapGet("/download/{os}/{arch}/setup_{version}.exe", (string os, string arch, string version) =>
    version == appVersion && (arch == "x64" || arch == "x86")
        ? Results.File(Encoding.UTF8.GetBytes($"RenveLor {version} setup for {os} {arch}"), "application/octet-stream")
        : Results.NotFound());

// The news site under /cwsinfo/: the list, each item's page and the release notes.
app.MapGet("/cwsinfo/news/news.json", () => Results.Json(new
{
    News = newsId == null ? Array.Empty<object>() : new object[]
    {
        new { Id = newsId, Start = started.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), End = started.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss") }
    }
}));
app.MapGet("/cwsinfo/news/{id}/{lang}.html", (string id, string lang) => id == newsId ? Page($"news {id} ({lang})") : Results.NotFound());
app.MapGet("/cwsinfo/releasenote/releasenote_{lang}.html", (string lang) => Page($"release notes {appVersion} ({lang})"));

app.Run($"http://127.0.0.1:{port}");

async Task<IResult> Transfer(HttpRequest r)
{
    var f = await Form(r);
    if (!SignedIn(r)) return Fail("E001");
    if (string.IsNullOrEmpty(f["device_uuid"])) return Fail("E012");
    var file = f.Files["UpFile"];
    if (file == null || file.Length == 0) return Fail("E021");
    using var data = new MemoryStream();
    await file.CopyToAsync(data);
    lock (state)
    {
        fcmData = data.ToArray();
        fcmFileName = file.FileName;
    }
    return Ok(new { UniqueCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString() });
}

string Bearer(HttpRequest r)
{
    var header = r.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") ? header[7..] : "";
}

bool SignedIn(HttpRequest r)
{
    lock (state) return accessCodes.Contains(Bearer(r));
}

static async Task<IFormCollection> Form(HttpRequest r) => r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;

static string Root(HttpRequest r) => $"{r.Scheme}://{r.Host}";

// A firmware image: a header naming the machine and version, then a body counted from both.
static byte[] Firmware(string machineNo, string version)
{
    var header = Encoding.ASCII.GetBytes($"FW {machineNo} {version}\n");
    var body = SHA256.HashData(header);
    return header.Concat(body).ToArray();
}

static string NewCode() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

static string Base64Url(byte[] data) => Convert.ToBase64String(data).Replace("+", "-").Replace("/", "_").Replace("=", "");

// Answers in the envelope CanvasAccessUtil.ParseResponseJson reads; errors still come with 200.
static IResult Ok(object data) => Results.Json(new { Success = true, Data = data });

static IResult Fail(string errorCode) => Results.Json(new { Success = false, Error = new { ErrorCode = errorCode } });

static IResult Page(string title) => Results.Content($"<!DOCTYPE html><html><body><h1>{title}</h1></body></html>", "text/html");
