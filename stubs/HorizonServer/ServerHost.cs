// Part of the stand-in for the Horizon server (stubs/HorizonServer): the HTTP endpoints the app's
// RESTUrls builds, answered from ServerStore with the app's contracts and the ServiceStack.Text JSON
// serializer. Paths under /test/ are for tests only (billing approval, reset to the seed).
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using ServiceStack.Text;

namespace HorizonServer
{
    public static class ServerHost
    {
        public const string SEED_FILENAME = "seed.json";

        /// <summary>
        /// Builds the server (not started) with the seed beside the assembly; args as for
        /// WebApplication, e.g. --urls http://127.0.0.1:5080.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var store = new ServerStore(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, SEED_FILENAME)));

            app.MapGet("/api/warmup", () => Results.Text("OK"));

            app.MapGet("/api/login", (HttpRequest request) =>
                Json(store.Login(request.Query["username"], request.Query["password"])));

            app.MapGet("/api/users/{userID:guid}/inspections", (Guid userID) =>
                store.FindUser(userID) == null ? Results.NotFound() : Json(store.GetInspections(userID)));

            app.MapGet("/api/users/{userID:guid}/categories", (Guid userID) =>
                store.FindUser(userID) == null ? Results.NotFound() : Json(store.GetCategories(store.FindUser(userID))));

            app.MapGet("/api/users/{userID:guid}/attributes", (Guid userID) =>
                store.FindUser(userID) == null ? Results.NotFound() : Json(store.GetUserAttributes(store.FindUser(userID))));

            app.MapPost("/api/sync/{mode}", async (string mode, HttpRequest request) =>
            {
                SyncMode syncMode;
                if (!Enum.TryParse(mode, true, out syncMode))
                {
                    return Results.NotFound();
                }
                var upload = JsonSerializer.DeserializeFromString<JSONSyncPackage>(await ReadText(request));
                if (upload == null)
                {
                    return Results.BadRequest("No sync package");
                }
                var answer = store.Sync(upload, syncMode);
                return answer == null ? Results.Text("Unknown user", statusCode: StatusCodes.Status401Unauthorized) : Json(answer);
            });

            app.MapGet("/api/users/{userID:guid}/templates", (Guid userID) =>
                store.FindUser(userID) == null ? Results.NotFound() : Json(store.GetTemplates(userID)));

            app.MapPost("/api/users/{userID:guid}/inspections/{inspectionID:int}/templates/{templateID:int}/apply", (Guid userID, int inspectionID, int templateID) =>
            {
                var added = store.ApplyTemplate(userID, inspectionID, templateID);
                return added == null ? Results.NotFound() : Json(added.Value);
            });

            app.MapGet("/api/users/{userID:guid}/inspections/{inspectionID:int}/invoice", (Guid userID, int inspectionID, HttpRequest request) =>
            {
                var inspection = store.FindInspection(inspectionID);
                if (inspection == null || inspection.UserID != userID || !store.IsInspector(request.Headers.Authorization, inspection))
                {
                    return Results.Unauthorized();
                }
                var info = store.GetInvoiceInfo(inspectionID);
                return info == null ? Results.NotFound() : Json(info);
            });

            app.MapPost("/api/inspections/{inspectionID:int}/invoice/pay", (int inspectionID, HttpRequest request) =>
            {
                if (!store.IsInspector(request.Headers.Authorization, store.FindInspection(inspectionID)))
                {
                    return Results.Text("Not authorized to pay this invoice.", statusCode: StatusCodes.Status401Unauthorized);
                }
                var result = store.PayInvoice(inspectionID, request.Query["cc"]);
                return result == null ? Results.Text("No invoice for this inspection.", statusCode: StatusCodes.Status404NotFound) : Results.Text(result);
            });

            app.MapPost("/api/inspections/{inspectionID:int}/titlepagephoto", async (int inspectionID, HttpRequest request) =>
            {
                if (store.FindInspection(inspectionID) == null)
                {
                    return Results.NotFound();
                }
                var photo = await ReadBytes(request);
                if (photo.Length == 0)
                {
                    return Results.BadRequest("No photo");
                }
                store.SetTitlePagePhoto(inspectionID, photo);
                return Results.Ok();
            });

            app.MapGet("/api/inspections/{inspectionID:int}/titlepagephoto", (int inspectionID) =>
            {
                var photo = store.GetTitlePagePhoto(inspectionID);
                return photo == null ? Results.NotFound() : Results.Bytes(photo, "image/jpeg");
            });

            app.MapPost("/api/inspections/{inspectionID:int}/htmllog", async (int inspectionID, HttpRequest request) =>
            {
                if (store.FindInspection(inspectionID) == null)
                {
                    return Results.NotFound();
                }
                var compressed = await ReadBytes(request);
                using (var html = (MemoryStream)new CompressionToMemoryUtil().DecompressToStream(new MemoryStream(compressed)))
                {
                    store.SetHtmlLog(inspectionID, System.Text.Encoding.UTF8.GetString(html.ToArray()));
                }
                return Results.Ok();
            });

            app.MapGet("/api/inspections/{inspectionID:int}/htmllog", (int inspectionID) =>
            {
                var html = store.GetHtmlLog(inspectionID);
                return html == null ? Results.NotFound() : Results.Text(html, "text/html");
            });

            app.MapPost("/test/billing", (HttpRequest request) =>
            {
                store.SetPaymentApproval(string.Equals(request.Query["approve"], "true", StringComparison.OrdinalIgnoreCase));
                return Results.Ok();
            });

            app.MapPost("/test/reset", () =>
            {
                store.Reset();
                return Results.Ok();
            });

            return app;
        }

        private static IResult Json(object value)
        {
            return Results.Text(JsonSerializer.SerializeToString(value), "application/json");
        }

        private static async Task<string> ReadText(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private static async Task<byte[]> ReadBytes(HttpRequest request)
        {
            using (var stream = new MemoryStream())
            {
                await request.Body.CopyToAsync(stream);
                return stream.ToArray();
            }
        }
    }
}
