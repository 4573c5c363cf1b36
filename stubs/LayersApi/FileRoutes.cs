// Stand-in for the app's "Layers" web service (not to be had here): file upload (a PostedContent
// JSON body with base64 bytes, as the app sends it, or a multipart form), the uploaded files served
// back under /files/, the placeholder media under /media/, and each route layer's route as a
// Google-Directions-style JSON under /routes/{layerId}.json.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LayersApi
{
    public static class FileRoutes
    {
        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/api/mobile/FileUpload", async (HttpContext c) =>
            {
                var upload = await ReadUpload(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    if (upload?.Content == null || upload.Content.Length == 0) return Http.Error(400, "No file", "The upload holds no file.");
                    return Http.Ok(new FileUrl { UrlString = s.SaveUpload(upload.Content, upload.Name ?? upload.Field + ".png") });
                }
            });

            app.MapPost("/api/mobile/FileUpload/UploadAssignmentImage", async (HttpContext c) =>
            {
                var upload = await ReadUpload(c);
                lock (s)
                {
                    var me = Http.User(s, c);
                    if (me == null) return Http.NotLoggedIn();
                    if (upload?.Content == null || upload.Content.Length == 0) return Http.Error(400, "No photo", "The upload holds no photo.");
                    var game = string.Concat((Http.Query(c, "gameId") ?? "game").Where(char.IsLetterOrDigit));
                    return Http.Json(new FileUrl { UrlString = s.SaveUpload(upload.Content, game + "-" + (upload.Name ?? "answer.png")) });
                }
            });

            app.MapGet("/files/{name}", (string name) =>
            {
                var path = Path.Combine(s.FilesDir, Path.GetFileName(name));
                if (!File.Exists(path)) return Results.NotFound();
                return Results.Bytes(File.ReadAllBytes(path), ContentType(name));
            });

            app.MapGet("/media/{name}", (string name) =>
            {
                var media = Media.Placeholder(name);
                return media == null ? Results.NotFound() : Results.Bytes(media.Value.bytes, media.Value.type);
            });

            app.MapGet("/routes/{name}", (string name) =>
            {
                lock (s)
                {
                    var layer = s.FindLayer(Path.GetFileNameWithoutExtension(name));
                    if (layer == null) return Results.NotFound();
                    var points = State.RoutePoints(layer);
                    var distance = (int)State.PathLength(points);
                    return Http.Json(new
                    {
                        status = "OK",
                        routes = new[]
                        {
                            new
                            {
                                summary = layer.Name,
                                overview_polyline = new { points = State.EncodePolyline(points) },
                                legs = new[] { new { distance = new { value = distance, text = $"{distance / 1000.0:0.0} km" } } }
                            }
                        }
                    });
                }
            });
        }

        /// <summary>The uploaded file: a PostedContent JSON body (bytes as base64) or the first file of a multipart form.</summary>
        public static async Task<PostedContent> ReadUpload(HttpContext c)
        {
            if (!c.Request.HasFormContentType) return await Http.Body<PostedContent>(c);
            var form = await c.Request.ReadFormAsync();
            var file = form.Files.FirstOrDefault();
            if (file == null) return null;
            using var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            return new PostedContent
            {
                Content = ms.ToArray(), Name = file.FileName,
                Field = Enum.TryParse<TemplateField>(form["Field"].FirstOrDefault(), true, out var f) ? f : TemplateField.Image
            };
        }

        static string ContentType(string name) => Path.GetExtension(name).ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".mp3" => "audio/mpeg",
            ".mp4" => "video/mp4",
            ".json" => "application/json",
            _ => "application/octet-stream"
        };
    }
}
