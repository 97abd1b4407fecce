/*
 * Runs the app as Program joins it, against MariaDB in a database of the tests' own
 * (offroad_test, made anew for each run), and the stand-in that test.sh starts.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CrossCountryApplet.ViewModels;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using OffRoadModel;
using Xunit;

namespace CrossCountryApplet.Tests
{
    public class AppFixture : WebApplicationFactory<Program>
    {
        public AppFixture()
        {
            // Set before Services is first read, because the host reads its configuration when it
            // is built; the double underscore maps to ConnectionStrings:OffRoadModel.
            Environment.SetEnvironmentVariable("ConnectionStrings__OffRoadModel",
                "Server=127.0.0.1;Port=3306;Database=offroad_test;User=offroad;Password=offroad");
            using var scope = Services.CreateScope();
            var database = scope.ServiceProvider.GetRequiredService<OffRoadModelContext>().Database;
            // Dropping and recreating the database gives each run an empty one, so rows from an
            // earlier run cannot change the counts the tests check.
            database.EnsureDeleted();
            database.EnsureCreated();
            Client = CreateClient();
        }

        public HttpClient Client { get; }

        /// <summary>
        /// This is the same setting that Program copies into OAuth.ApiHost.
        /// </summary>
        public static string StandIn => Environment.GetEnvironmentVariable("WeChatApiHost");

        /// <summary>
        /// GetFromJsonAsync throws on a non-success HTTP status, so the codes that tests read
        /// through it come from the reply body.
        /// </summary>
        public async Task<ResponseModel<T>> Get<T>(string path)
        {
            return await Client.GetFromJsonAsync<ResponseModel<T>>("api/CrossCountry/" + path);
        }

        public async Task<ResponseModel<T>> Post<T>(string path, object body)
        {
            var response = await Client.PostAsJsonAsync("api/CrossCountry/" + path, body);
            // Reads the body whatever the HTTP status is.
            return await response.Content.ReadFromJsonAsync<ResponseModel<T>>();
        }

        /// <summary>
        /// Encodes a blank bitmap of the given size in the given format.
        /// </summary>
        public static byte[] Image(int width, int height, ImageFormat format)
        {
            using var bitmap = new Bitmap(width, height);
            using var stream = new MemoryStream();
            bitmap.Save(stream, format);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// xUnit makes one AppFixture for all classes marked with the "app" collection and runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
