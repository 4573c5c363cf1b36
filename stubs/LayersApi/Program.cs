// Stand-in for the app's "Layers" web service (not to be had here): the start. Runs Kestrel on the
// loopback address of the app's ServiceBaseUrl (http://127.0.0.1:5080/ unless the first argument or
// --urls names another), loads seed.json and maps the routes of ISpacetimeService. Tests start it
// in-process with Server.Start(url, seedPath) and dispose the WebApplication it returns.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LayersDTO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace LayersApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = Server.DefaultUrl;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
                else if (args[i].StartsWith("--urls=")) url = args[i].Substring(7);
                else if (i == 0 && !args[i].StartsWith("--")) url = args[i];
            }
            using var app = Server.Start(url);
            Console.WriteLine("LayersApi listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }

    public static class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080/";

        /// <summary>Starts the service on <paramref name="url"/>, seeded from <paramref name="seedPath"/> (default: seed.json beside the assembly).</summary>
        public static WebApplication Start(string url = DefaultUrl, string seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var state = new State();

            // A body that is not the JSON the route reads answers 400 with the message the app shows.
            app.Use(async (c, next) =>
            {
                try { await next(c); }
                catch (JsonException e)
                {
                    c.Response.StatusCode = 400;
                    c.Response.ContentType = "application/json";
                    await c.Response.WriteAsync(JsonConvert.SerializeObject(new BadResponseMessage("Invalid request", e.Message)));
                }
            });

            AccountRoutes.Map(app, state);
            LayerRoutes.Map(app, state);
            PersonalRoutes.Map(app, state);
            GameRoutes.Map(app, state);
            FileRoutes.Map(app, state);

            lock (state)
            {
                app.Start();
                seedPath ??= new[] { Path.Combine(AppContext.BaseDirectory, "seed.json"), Path.Combine("stubs", "LayersApi", "seed.json") }.FirstOrDefault(File.Exists);
                state.Load(seedPath, app.Urls.FirstOrDefault() ?? url);
            }
            app.Lifetime.ApplicationStopped.Register(() => { try { Directory.Delete(state.FilesDir, true); } catch (IOException) { } });
            return app;
        }
    }

    /// <summary>Reading requests and writing answers with Newtonsoft, as the app's Refit client does.</summary>
    public static class Http
    {
        public static IResult Json(object value, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        public static IResult Ok<T>(T result, string title = null, string message = null) where T : class =>
            Json(new ResponseMessage<T>(result, title, message));

        public static IResult Error(int status, string title, string message) =>
            Json(new BadResponseMessage(title, message), status);

        public static IResult NotLoggedIn() => Error(401, "Not logged in", "Log in to your account first.");

        public static async Task<T> Body<T>(HttpContext c)
        {
            using var reader = new StreamReader(c.Request.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text);
        }

        public static string Query(HttpContext c, string name) => c.Request.Query[name].FirstOrDefault();

        public static bool QueryBool(HttpContext c, string name) => bool.TryParse(Query(c, name), out var b) && b;

        public static string Language(HttpContext c) => State.Language(c.Request.Headers.AcceptLanguage.FirstOrDefault());

        public static Account User(State s, HttpContext c) => s.AccountOfAuthorization(c.Request.Headers.Authorization.FirstOrDefault());
    }
}
