// Stand-in for the space-data web service (https://spacedata.example: login, refresh, space-weather
// status, TLE catalogue) and the connectivity hosts (connectivity-check.example, generate_204).
// Reads users.json, spwx.json and tle/<type>.txt from its working folder on every request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Logging;

string state = Environment.GetEnvironmentVariable("SPACEDATA_STATE") ?? "/var/lib/pelbera-stubs";
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    k.ConfigureEndpointDefaults(o => o.Protocols = HttpProtocols.Http1); // keeps the reason phrase
    k.ListenAnyIP(80);
    k.ListenAnyIP(5000);
    k.ListenAnyIP(443, o => o.UseHttps(X509Certificate2.CreateFromPemFile(state + "/server.crt", state + "/server.key")));
});
var app = builder.Build();
string dir = app.Environment.ContentRootPath;
string keyFile = state + "/token.key";
if (!File.Exists(keyFile)) File.WriteAllBytes(keyFile, RandomNumberGenerator.GetBytes(32));
byte[] key = File.ReadAllBytes(keyFile);
TimeSpan accessLife = TimeSpan.FromMinutes(15), refreshLife = TimeSpan.FromDays(30);
string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

JsonArray Users() => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "users.json"))).AsArray();
JsonNode FindUser(string name) => Users().FirstOrDefault(u => (string)u["username"] == name);
string Hex(byte[] b) => Convert.ToHexStringLower(b);
string Sign(string s) => Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(s)));
// Token: kind.base64(user).expiry(unix s).nonce.hmac — stateless, so it outlives a restart.
string Issue(string kind, string user, TimeSpan life)
{
    string body = kind + "." + Convert.ToBase64String(Encoding.UTF8.GetBytes(user)) + "." +
        DateTimeOffset.UtcNow.Add(life).ToUnixTimeSeconds() + "." + Hex(RandomNumberGenerator.GetBytes(12));
    return body + "." + Sign(body);
}
string Bearer(HttpContext c, string kind) // the token's user, or null
{
    string h = c.Request.Headers.Authorization;
    if (h == null || !h.StartsWith("Bearer ")) return null;
    string[] p = h.Substring(7).Trim().Split('.');
    if (p.Length != 5 || p[0] != kind || p[4] != Sign(string.Join('.', p, 0, 4))) return null;
    if (long.Parse(p[2]) < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
    string user = Encoding.UTF8.GetString(Convert.FromBase64String(p[1]));
    return FindUser(user) == null ? null : user;
}
IResult Deny(HttpContext c, string msg)
{
    c.Features.Get<IHttpResponseFeature>().ReasonPhrase = "UNAUTHORIZED";
    return Results.Json(new { msg }, statusCode: 401);
}
IResult Authorized(HttpContext c, Func<IResult> answer) =>
    Bearer(c, "access") == null ? Deny(c, "Missing, invalid or expired access token") : answer();

string TleFile(string type) => Path.Combine(dir, "tle", type.Replace(' ', '_') + ".txt");
List<JsonObject> Tles(string type)
{
    string[] l = File.ReadAllLines(TleFile(type)).Where(x => x.Trim().Length > 0).ToArray();
    var list = new List<JsonObject>();
    for (int i = 0; i + 2 < l.Length; i += 3)
    {
        string l1 = l[i + 1].TrimEnd(), yy = l1.Substring(18, 2);
        DateTime epoch = new DateTime(int.Parse(yy) < 57 ? 2000 + int.Parse(yy) : 1900 + int.Parse(yy), 1, 1)
            .AddDays(double.Parse(l1.Substring(20, 12), CultureInfo.InvariantCulture) - 1);
        list.Add(new JsonObject
        {
            ["last_updated"] = epoch.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            ["norad_cat_id"] = int.Parse(l1.Substring(2, 5)),
            ["object_type"] = type.ToUpperInvariant(),
            ["tle_line_0"] = l[i].StartsWith("0 ") ? l[i].TrimEnd() : "0 " + l[i].Trim(),
            ["tle_line_1"] = l1,
            ["tle_line_2"] = l[i + 2].TrimEnd(),
        });
    }
    return list.OrderBy(t => (int)t["norad_cat_id"]).ToList();
}

app.MapPost("/login", async (HttpContext c) =>
{
    var form = await c.Request.ReadFormAsync();
    string user = form["username"], password = form["password"];
    JsonNode u = FindUser(user);
    string hash = u == null ? null : Hex(SHA256.HashData(Encoding.UTF8.GetBytes((string)u["salt"] + password)));
    if (u == null || hash != (string)u["hash"]) return Deny(c, "Bad username or password");
    return Results.Json(new JsonObject
    {
        ["msg"] = "Logged in as " + user,
        ["access_token"] = Issue("access", user, accessLife),
        ["refresh_token"] = Issue("refresh", user, refreshLife),
        ["active_subscription"] = u["active_subscription"]?.DeepClone() ?? new JsonArray(),
    });
});

app.MapGet("/refresh", (HttpContext c) =>
{
    string user = Bearer(c, "refresh");
    return user == null ? Deny(c, "Missing, invalid or expired refresh token")
        : Results.Json(new { access_token = Issue("access", user, accessLife) });
});

app.MapGet("/spwx/status", (HttpContext c) => Authorized(c, () =>
{
    JsonObject s = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "spwx.json"))).AsObject();
    s["retrieved_at"] = Now();
    return Results.Json(new JsonObject { ["status"] = s });
}));

app.MapGet("/tle", (HttpContext c, string type, string time, int? page, int? page_size) => Authorized(c, () =>
{
    int p = page ?? 1, size = page_size ?? 100;
    if (!File.Exists(TleFile(type)))
        return Results.Json(new { msg = "Unknown type" }, statusCode: 400);
    List<JsonObject> all = Tles(type);
    bool timed = DateTime.TryParseExact(time, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t);
    return Results.Json(new JsonObject
    {
        ["page"] = p,
        ["request_time"] = timed ? t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Now(),
        ["retrieval_time"] = Now(),
        ["tle_results"] = new JsonArray(all.Skip((p - 1) * size).Take(size).ToArray<JsonNode>()),
        ["total_pages"] = (all.Count + size - 1) / size,
    });
}));

app.MapGet("/tle/{id:int}", (HttpContext c, int id) => Authorized(c, () =>
{
    JsonObject hit = Directory.GetFiles(Path.Combine(dir, "tle"), "*.txt")
        .SelectMany(f => Tles(Path.GetFileNameWithoutExtension(f).Replace('_', ' ')))
        .FirstOrDefault(t => (int)t["norad_cat_id"] == id);
    return hit == null ? Results.Json(new { msg = "No element set for " + id }, statusCode: 404) : Results.Json(hit);
}));

app.MapGet("/", (HttpContext c) => Results.Text(c.Request.Host.Host + " reachable at " + Now() + " UTC\n"))
    .RequireHost("connectivity-check.example");
app.MapGet("/generate_204", () => Results.StatusCode(204));

app.Run();
