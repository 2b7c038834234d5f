// Stand-in for the remote servers the WPF app calls (update/content service, content delivery, contact form), because the real ones are not reachable here: one ASP.NET Core program on 127.0.0.1 answering from its own data files under serverdata/.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace UpdateServers
{
    /// <summary>
    /// Routes: GET api/software/update?currentVersion=v, GET api/firmware/{pid}?currentVersion=n,
    /// GET api/metadata?pids=a,b, GET api/metadata/{pid}/version, GET content/{path} (a folder is
    /// served zipped when its name plus ".zip" is asked for), POST and GET
    /// device/altevex/email/contact/en.
    /// Settings (command line "--Name value" or environment): urls (default http://127.0.0.1:5080),
    /// UpdateData (default serverdata/updates.json), ContentFolder (default serverdata/content),
    /// MetadataFolder (default serverdata/metadata), ContactLog (a file each accepted contact message
    /// is appended to as a JSON line), ApiKey (when set, api/ requests need it in the X-Api-Key
    /// header), ContactAuthorization (when set, contact messages need it as Authorization header).
    /// </summary>
    public static class UpdateServersProgram
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string ApiKeyHeader = "X-Api-Key";
        public const string ContactFormPath = "/device/altevex/email/contact/en";

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var baseDirectory = AppContext.BaseDirectory;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = baseDirectory });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }

            var app = builder.Build();
            var configuration = app.Configuration;
            var releases = new ReleaseData(configuration["UpdateData"] ?? Path.Combine(baseDirectory, "serverdata", "updates.json"));
            var content = new ContentFiles(configuration["ContentFolder"] ?? Path.Combine(baseDirectory, "serverdata", "content"));
            var metadata = new MetadataFiles(configuration["MetadataFolder"] ?? Path.Combine(baseDirectory, "serverdata", "metadata"));
            var inbox = new ContactFormInbox(configuration["ContactLog"]);

            app.Use((context, next) => Authorize(context, next, configuration));

            app.MapGet("/api/software/update", (string currentVersion, HttpRequest request) =>
                releases.SoftwareUpdate(currentVersion, BaseUri(request)));
            app.MapGet("/api/firmware/{pid}", (string pid, HttpRequest request) => releases.Firmware(pid, BaseUri(request)));
            app.MapGet("/api/metadata", (string pids) => metadata.Latest(pids.Split(',', StringSplitOptions.RemoveEmptyEntries)));
            app.MapGet("/api/metadata/{pid}/version", (string pid) => metadata.LatestVersion(pid));
            app.MapGet("/content/{**path}", (string path) => content.Serve(path));
            app.MapPost(ContactFormPath, async (HttpRequest request) =>
            {
                if (!request.HasFormContentType)
                {
                    return Results.BadRequest("Expected application/x-www-form-urlencoded.");
                }

                var form = await request.ReadFormAsync();
                return Results.Json(inbox.Receive(form["name"], form["email"], form["title"], form["text"]));
            });
            app.MapGet(ContactFormPath, () => Results.Json(inbox.Messages));

            return app;
        }

        /// <summary>
        /// The address relative locations in the data are made absolute against, e.g.
        /// http://127.0.0.1:5080/.
        /// </summary>
        private static Uri BaseUri(HttpRequest request)
        {
            return new Uri($"{request.Scheme}://{request.Host}{request.PathBase}/");
        }

        private static Task Authorize(HttpContext context, RequestDelegate next, IConfiguration configuration)
        {
            var apiKey = configuration["ApiKey"];
            var contactAuthorization = configuration["ContactAuthorization"];
            var request = context.Request;

            var refused = (!string.IsNullOrEmpty(apiKey) && request.Path.StartsWithSegments("/api")
                              && request.Headers[ApiKeyHeader].ToString() != apiKey)
                          || (!string.IsNullOrEmpty(contactAuthorization) && HttpMethods.IsPost(request.Method)
                              && request.Path.Equals(ContactFormPath, StringComparison.OrdinalIgnoreCase)
                              && request.Headers.Authorization.ToString() != contactAuthorization);
            if (refused)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return Task.CompletedTask;
            }

            return next(context);
        }
    }
}
