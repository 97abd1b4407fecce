/*
 * The jobs that reach WeChat's API or object storage, here the stand-in that test.sh starts: the
 * image uploads, fetches and deletes, the login-code exchange, and the WeChat controller.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CrossCountryApplet.ViewModels;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace CrossCountryApplet.Tests
{
    /// <summary>
    /// Drives the running app through its HTTP client and checks the results on the server at
    /// AppFixture.StandIn, which the app's storage and WeChat calls reach. standIn is a plain
    /// client that reads and writes that server directly. Tests use it to put source images there
    /// and to confirm what the app stored or deleted. Upload posts multipart files to the bulk
    /// upload endpoint. Stored finds a returned URL's object by its last path segment under
    /// offroad/ApiTest_Image. The ID-card test checks files the app writes under wwwroot instead.
    /// </summary>
    [Collection("app")]
    public class StorageAndWeChatTests
    {
        private readonly AppFixture app;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own client, and that
        /// client skips the app.
        /// </summary>
        private readonly HttpClient standIn = new HttpClient();

        public StorageAndWeChatTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Every file goes under the same field name "files", so the endpoint receives them as one
        /// list.
        /// </summary>
        private static MultipartFormDataContent Files(params (string name, byte[] data)[] files)
        {
            var form = new MultipartFormDataContent();
            foreach (var (name, data) in files)
            {
                form.Add(new ByteArrayContent(data), "files", name);
            }
            return form;
        }

        private async Task<ResponseModel<List<string>>> Upload(params (string name, byte[] data)[] files)
        {
            var response = await app.Client.PostAsync("api/CrossCountry/UserImgSaveFeile", Files(files));
            return await response.Content.ReadFromJsonAsync<ResponseModel<List<string>>>();
        }

        /// <summary>
        /// Only the last segment of the returned URL is kept, so any host or prefix the app puts
        /// before the object name does not matter.
        /// </summary>
        private Task<HttpResponseMessage> Stored(string url)
        {
            return standIn.GetAsync(AppFixture.StandIn + "/offroad/ApiTest_Image/" + url.Split('/').Last());
        }

        [Fact]
        public async Task UploadedImagesAreStoredAndOtherFilesRefused()
        {
            var png = AppFixture.Image(20, 10, ImageFormat.Png);
            var reply = await Upload(("a.png", png), ("b.jpg", AppFixture.Image(10, 10, ImageFormat.Jpeg)));

            Assert.Equal(200, reply.Code);
            Assert.Equal(2, reply.Result.Count);
            // The first stored object must match the PNG byte for byte. For the JPEG, the check
            // only asks that the object exists.
            Assert.Equal(png, await (await Stored(reply.Result[0])).Content.ReadAsByteArrayAsync());
            Assert.Equal(HttpStatusCode.OK, (await Stored(reply.Result[1])).StatusCode);
            // A file whose extension is not an image is refused with code 409.
            Assert.Equal(409, (await Upload(("note.txt", "plain text"u8.ToArray()))).Code);
            // A form with no "files" field is refused with 401, not 409.
            var none = await app.Client.PostAsync("api/CrossCountry/UserImgSaveFeile", new MultipartFormDataContent { { new StringContent("x"), "other" } });
            Assert.Equal(401, (await none.Content.ReadFromJsonAsync<ResponseModel<List<string>>>()).Code);
        }

        [Fact]
        public async Task StoredImageIsDeleted()
        {
            var url = (await Upload(("gone.png", AppFixture.Image(5, 5, ImageFormat.Png)))).Result.Single();

            // Delete takes the bare object name, the same last segment that Stored uses.
            Assert.Equal(200, (await app.Post<List<string>>("UserImgDelFeile", new { fileName = url.Split('/').Last() })).Code);
            // Once deleted, the object must be gone from the server (404).
            Assert.Equal(HttpStatusCode.NotFound, (await Stored(url)).StatusCode);
            // An empty file name is refused with 401.
            Assert.Equal(401, (await app.Post<List<string>>("UserImgDelFeile", new { fileName = "" })).Code);
        }

        [Fact]
        public async Task ImagesAtUrlsAreFetchedIntoStorageUpToNine()
        {
            var sources = new List<string>();
            for (var i = 0; i < 2; i++)
            {
                var source = AppFixture.StandIn + "/offroad/sources/" + i + ".png";
                // The PUT stores two sources of width 8 and 9, so their bytes differ and a mix-up
                // would show.
                await standIn.PutAsync(source, new ByteArrayContent(AppFixture.Image(8 + i, 8, ImageFormat.Png)));
                sources.Add(source);
            }

            // This file is placed in ContentRoot/Images before the fetch, and the later
            // File.Exists check shows that the fetch leaves it alone.
            var other = Path.Combine(app.Services.GetRequiredService<IWebHostEnvironment>().ContentRootPath, "Images", "other-upload.png");
            Directory.CreateDirectory(Path.GetDirectoryName(other));
            File.WriteAllBytes(other, AppFixture.Image(4, 4, ImageFormat.Png));
            var reply = await app.Client.PostAsync("api/CrossCountry/UserImgSave?Url=" + string.Join(",", sources), null);
            // The result is a single string of comma-joined URLs, split here back into one URL per
            // source.
            var saved = (await reply.Content.ReadFromJsonAsync<ResponseModel<List<string>>>()).Result.Single().Split(',');
            // Two distinct names mean the two sources did not overwrite each other.
            Assert.Equal(2, saved.Distinct().Count());
            Assert.True(File.Exists(other));
            for (var i = 0; i < 2; i++)
            {
                // The stored copies must match their sources in order, byte for byte.
                Assert.Equal(await standIn.GetByteArrayAsync(sources[i]), await (await Stored(saved[i])).Content.ReadAsByteArrayAsync());
            }

            // Ten comma-joined URLs are refused with 401. The same URL repeated ten times still
            // counts as ten.
            var ten = await app.Client.PostAsync("api/CrossCountry/UserImgSave?Url=" + string.Join(",", Enumerable.Repeat(sources[0], 10)), null);
            Assert.Equal(401, (await ten.Content.ReadFromJsonAsync<ResponseModel<List<string>>>()).Code);
        }

        [Fact]
        public async Task LoginCodeGivesTheSameOpenidAndTellsWhetherTheUserExists()
        {
            var first = await app.Get<IsWxOpenid>("GetWxOpenid?code=code0001");
            // LogonStatus is the string "false" or "true", not a bool.
            Assert.Equal((200, "false"), (first.Code, first.Result.LogonStatus));

            // Saving a user with this openid should flip the status on the next exchange of the
            // same code.
            await app.Post<object>("AddOrModifyUserInfo", new { OpenId = first.Result.openid, Name = "Wu" });
            var again = await app.Get<IsWxOpenid>("GetWxOpenid?code=code0001");
            Assert.Equal((first.Result.openid, "true"), (again.Result.openid, again.Result.LogonStatus));
            // The same code gives back the same openid, and a different code gives a different
            // one.
            Assert.NotEqual(first.Result.openid, (await app.Get<IsWxOpenid>("GetWxOpenid?code=code0002")).Result.openid);
            // An empty code is refused with 401.
            Assert.Equal(401, (await app.Get<IsWxOpenid>("GetWxOpenid?code=")).Code);
        }

        [Fact]
        public async Task IdCardImagesAreSavedWithTypeAndSizeChecks()
        {
            var jpg = AppFixture.Image(10, 10, ImageFormat.Jpeg);
            // The two parts go in one form, but only one URL comes back, and it names the file
            // saved from back.jpg.
            var form = new MultipartFormDataContent { { new ByteArrayContent(jpg), "front", "front.jpg" }, { new ByteArrayContent(jpg), "back", "back.jpg" } };
            var reply = await (await app.Client.PostAsync("api/WeChat/PostImgIdCard", form)).Content.ReadFromJsonAsync<JsonElement>();

            // An empty mess means the save worked.
            Assert.Equal("", reply.GetProperty("mess").GetString());
            // The saved name is a 36-character GUID followed by the original file name.
            Assert.Matches("^/img/IdCard/[0-9a-f-]{36}\\.back\\.jpg$", reply.GetProperty("uRl").GetString());
            // The returned path is resolved against wwwroot under the process's current directory.
            string Saved(JsonElement answer) => Directory.GetCurrentDirectory() + "/wwwroot" + answer.GetProperty("uRl").GetString();
            Assert.Equal(jpg, File.ReadAllBytes(Saved(reply)));

            async Task<JsonElement> Single(string name, byte[] data)
            {
                var single = new MultipartFormDataContent { { new ByteArrayContent(data), "file", name } };
                return await (await app.Client.PostAsync("api/WeChat/PostImgIdCard", single)).Content.ReadFromJsonAsync<JsonElement>();
            }
            var other = AppFixture.Image(12, 12, ImageFormat.Jpeg);
            // Saving back.jpg again gets a new GUID, so the new file is written and the earlier
            // one (checked next) is unchanged.
            Assert.Equal(other, File.ReadAllBytes(Saved(await Single("back.jpg", other))));
            Assert.Equal(jpg, File.ReadAllBytes(Saved(reply)));
            // The .txt name is refused for its extension even though its bytes are a valid JPEG.
            var text = await Single("card.txt", jpg);
            // At 1,000,001 bytes the file is over the size limit.
            var large = await Single("large.jpg", new byte[1000001]);
            Assert.Equal(("上传文件扩展名是不允许的扩展名。", "上传文件大小超过限制。"), (text.GetProperty("mess").GetString(), large.GetProperty("mess").GetString()));
            // Neither refused upload leaves a file at the path its reply gives.
            Assert.False(File.Exists(Saved(text)) || File.Exists(Saved(large)));
        }

        [Fact]
        public async Task WeiXinTokenAndCallbackAddressesComeFromTheApi()
        {
            // The data field holds JSON as a string, so it is parsed a second time.
            var token = JsonDocument.Parse((await app.Client.GetFromJsonAsync<JsonElement>("api/WeChat/GetWeiXinToken")).GetProperty("data").GetString());
            var accessToken = token.RootElement.GetProperty("access_token").GetString();
            Assert.NotEmpty(accessToken);

            // The access token from the first call is passed on, and the returned ip_list must
            // include 127.0.0.1.
            var ip = await app.Client.GetFromJsonAsync<JsonElement>("api/WeChat/GetWeiXinIp?token=" + accessToken);
            var list = JsonDocument.Parse(ip.GetProperty("data").GetString()).RootElement.GetProperty("ip_list");
            Assert.Contains("127.0.0.1", list.EnumerateArray().Select(a => a.GetString()));
        }
    }
}
