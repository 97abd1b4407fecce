/*
 * Stand-in for WeChat's API (cgi-bin/token, sns/jscode2session, wxa/msg_sec_check,
 * wxa/img_sec_check, cgi-bin/getcallbackip) and for Aliyun's object storage (PUT, GET and DELETE
 * of /{bucket}/{key}, kept in the folder that the setting StoreFolder names). It issues its own
 * access tokens and refuses any other, answers the same openid for the same login code, refuses
 * text that holds a word of a short list and uploads that are not PNG, JPEG, GIF or BMP images.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var app = WebApplication.CreateBuilder(args).Build();
var store = Path.GetFullPath(app.Configuration["StoreFolder"] ?? "stand-in-store");
var tokens = new ConcurrentDictionary<string, DateTime>();
string[] refusedWords = { "赌博", "毒品", "色情", "gambling", "narcotics" };

object Error(int errcode, string errmsg) => new { errcode, errmsg };
var invalidToken = Results.Json(Error(40001, "invalid credential, access_token is invalid or not latest"));
bool Issued(string token) => token != null && tokens.TryGetValue(token, out var expires) && expires > DateTime.UtcNow;
string Hash(string text) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Replace('+', '-').Replace('/', '_');

app.MapGet("/cgi-bin/token", (string grant_type, string appid, string secret) =>
{
    if (grant_type != "client_credential") return Results.Json(Error(40002, "invalid grant_type"));
    if (string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(secret)) return Results.Json(Error(41002, "appid or secret missing"));
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    tokens[token] = DateTime.UtcNow.AddSeconds(7200);
    return Results.Json(new { access_token = token, expires_in = 7200 });
});

app.MapGet("/sns/jscode2session", (string appid, string secret, string js_code, string grant_type) =>
{
    if (string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(secret)) return Results.Json(Error(41002, "appid or secret missing"));
    if (grant_type != "authorization_code") return Results.Json(Error(40002, "invalid grant_type"));
    if (js_code == null || !Regex.IsMatch(js_code, "^[A-Za-z0-9_-]{1,128}$")) return Results.Json(Error(40029, "invalid code"));
    // The platform accepts each login code only once; here any well-formed code is accepted again
    // and gives the same openid, derived only from appid and code.
    return Results.Json(new { openid = "o" + Hash(appid + ":" + js_code).Substring(0, 27), session_key = Hash(secret + ":" + js_code).Substring(0, 24) });
});

app.MapPost("/wxa/msg_sec_check", async (HttpRequest request, string access_token) =>
{
    if (!Issued(access_token)) return invalidToken;
    string content;
    try
    {
        using var body = await JsonDocument.ParseAsync(request.Body);
        content = body.RootElement.GetProperty("content").GetString();
    }
    catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException || ex is System.Collections.Generic.KeyNotFoundException)
    {
        return Results.Json(Error(47001, "data format error"));
    }
    // The platform reviews the text itself; here only the listed words are refused, found anywhere
    // in the text regardless of case.
    if (refusedWords.Any(word => content != null && content.Contains(word, StringComparison.OrdinalIgnoreCase)))
        return Results.Json(Error(87014, "risky content"));
    return Results.Json(Error(0, "ok"));
});

app.MapPost("/wxa/img_sec_check", async (HttpRequest request, string access_token) =>
{
    if (!Issued(access_token)) return invalidToken;
    using var memory = new MemoryStream();
    // The platform takes the image as a multipart field named media; here the whole raw body is
    // read and only its leading bytes are tested.
    await request.Body.CopyToAsync(memory);
    var data = memory.ToArray();
    if (data.Length == 0) return Results.Json(Error(41005, "media data missing"));
    bool Starts(params byte[] magic) => data.Length >= magic.Length && data.Take(magic.Length).SequenceEqual(magic);
    var image = Starts(0x89, 0x50, 0x4E, 0x47) || Starts(0xFF, 0xD8, 0xFF) || Starts(0x47, 0x49, 0x46, 0x38) || Starts(0x42, 0x4D);
    return Results.Json(image ? Error(0, "ok") : Error(40113, "unsupported file type"));
});

app.MapGet("/cgi-bin/getcallbackip", (string access_token) =>
{
    if (!Issued(access_token)) return invalidToken;
    var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
    return Results.Json(new { ip_list = addresses.Select(address => new Uri(address).Host).Distinct().ToArray() });
});

string ObjectPath(string bucket, string key)
{
    var path = Path.GetFullPath(Path.Combine(store, bucket, key));
    return path.StartsWith(store + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
}

app.MapPut("/{bucket}/{**key}", async (HttpRequest request, string bucket, string key) =>
{
    var path = ObjectPath(bucket, key);
    if (path == null) return Results.BadRequest();
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    using (var file = File.Create(path))
    {
        await request.Body.CopyToAsync(file);
    }
    return Results.Ok();
});

app.MapGet("/{bucket}/{**key}", (string bucket, string key) =>
{
    var path = ObjectPath(bucket, key);
    return path != null && File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
});

app.MapDelete("/{bucket}/{**key}", (string bucket, string key) =>
{
    var path = ObjectPath(bucket, key);
    if (path == null) return Results.BadRequest();
    File.Delete(path);
    return Results.NoContent();
});

app.Run();
