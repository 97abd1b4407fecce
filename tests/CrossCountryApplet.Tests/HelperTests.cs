/*
 * UploadHelp, JwtHelper and OAuth's public calls, as the jobs use them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.Json;
using CrossCountryApplet.Data.Help;
using CrossCountryApplet.Data.Models;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace CrossCountryApplet.Tests
{
    /// <summary>
    /// Calls the upload, token and OAuth helpers directly, without going through HTTP. Every image
    /// is built in memory by AppFixture.Image at the given size and format. The "app" collection
    /// attribute makes xUnit run these tests one after another with the other classes in that
    /// collection, never in parallel with them.
    /// </summary>
    [Collection("app")]
    public class HelperTests
    {
        [Fact]
        public void ThumbnailFitsTheBoxAsJpeg()
        {
            using var stream = UploadHelp.GetPicThumbnail(AppFixture.Image(4000, 3000, ImageFormat.Png), 800, 800, 80);
            using var image = Image.FromStream(stream);

            // The 4000×3000 source must fit an 800×800 box and keep its 4:3 ratio; width is the
            // limit (800/4000 = 0.2), so the height is 3000 × 0.2 = 600.
            Assert.Equal((800, 600), (image.Width, image.Height));
            // RawFormat gives the format that was decoded, so a PNG in must come back as JPEG.
            Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
        }

        [Fact]
        public void UploadImageScalesEveryFileAndRefusesAnEmptyList()
        {
            // The local function wraps the bytes as an upload under the form field "files" with
            // the given file name.
            IFormFile File(string name, byte[] data) => new FormFile(new MemoryStream(data), 0, data.Length, "files", name);
            var files = new List<IFormFile> { File("a.png", AppFixture.Image(300, 200, ImageFormat.Png)), File("b.bmp", AppFixture.Image(700, 700, ImageFormat.Bmp)) };

            var images = new UploadHelp().UploadImage(files).Select(Image.FromStream).ToList();
            Assert.Equal((300, 200), (images[0].Width, images[0].Height));
            // The 300×200 file keeps its size, while the 700×700 one must shrink below 700 and
            // stay square.
            Assert.InRange(images[1].Width, 1, 699);
            Assert.Equal(images[1].Width, images[1].Height);
            // Assert.Throws needs exactly the base Exception type, so a derived exception would
            // fail this check.
            Assert.Throws<Exception>(() => new UploadHelp().UploadImage(new List<IFormFile>()));
        }

        [Fact]
        public void TokenCarriesItsCodeAndAnAlteredOneIsRefused()
        {
            var jwt = new JwtHelper();
            var token = jwt.CreateToken(7, "123413800138000");

            Assert.Equal("123413800138000", jwt.Decoder(token));
            Assert.Equal(7, jwt.Decoderkey(token).KeyId);
            Assert.True(JwtHelper.Check(token));
            var expires = JsonDocument.Parse(JwtHelper.DecodeJson(token)).RootElement.GetProperty("exp").GetInt64();
            // The 170–180 second window allows for the time the test takes and pins the token's
            // lifetime to about three minutes.
            Assert.InRange(expires - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 170, 180);
            // Swapping the last two characters for a different pair changes the token whatever it
            // ends with.
            var altered = token.Substring(0, token.Length - 2) + (token.EndsWith("AA") ? "BB" : "AA");
            // A token that fails the check decodes to an empty string instead of throwing.
            Assert.Equal("", jwt.Decoder(altered));
            Assert.False(JwtHelper.Check(altered));
        }

        [Fact]
        public void AuthorizeUrlEncodesTheRedirect()
        {
            var url = OAuth.GetAuthorizeUrl("app1", "https://example.com/back?a=1&b=2");

            // The redirect must be encoded with lowercase escapes such as %3a, so this prefix has
            // to match that case exactly.
            Assert.StartsWith("https://open.weixin.qq.com/connect/oauth2/authorize?appid=app1&redirect_uri=https%3a%2f%2fexample.com%2fback%3fa%3d1%26b%3d2&", url);
            // An empty redirect still gives the parameter, with no value.
            Assert.Contains("&redirect_uri=&", OAuth.GetAuthorizeUrl("app1", ""));
        }

        [Fact]
        public void SafetyDetectionChecksTheSampleWithANewToken()
        {
            Assert.Equal("ok", OAuth.GetSafetyDetection("app1", "secret1").errmsg);
            // Each call gets a new token. With an empty secret the reply has an error code, read
            // as a string, instead of "ok".
            Assert.Equal("41002", OAuth.GetSafetyDetection("app1", "").errcode);
        }
    }
}
