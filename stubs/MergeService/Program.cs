// Stand-in for the app's merge web service (the "Micro" service behind Constants.ServiceUrl),
// run on this machine. The app reaches it through the HTTP proxy setting (HTTP_PROXY or
// HttpClient.DefaultProxy = http://127.0.0.1:PORT); Kestrel routes proxy-form requests by path.
// Settings: --urls (default http://127.0.0.1:5080), --store DIR (default TEMP/merge-store).
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;

namespace MergeService
{
    public static class MergeServiceHost
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        // Builds the service (not started). args as on the command line, e.g.
        // new[] { "--urls", "http://127.0.0.1:5099", "--store", "/tmp/x" }.
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(MergeServiceHost).Assembly.GetName().Name,
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.None);
            builder.Configuration["AllowedHosts"] = "*";
            var urls = builder.Configuration["urls"];
            builder.WebHost.UseUrls(string.IsNullOrEmpty(urls) ? DefaultUrl : urls);

            var store = builder.Configuration["store"];
            if (string.IsNullOrEmpty(store))
                store = Path.Combine(Path.GetTempPath(), "merge-store");
            store = Path.GetFullPath(store);
            Directory.CreateDirectory(store);

            var app = builder.Build();
            var purchaseLock = new object();

            app.Lifetime.ApplicationStarted.Register(() =>
                Console.WriteLine($"MergeService listening on {string.Join(", ", app.Urls)} (store {store})"));

            app.MapPost("/Micro/UploadFile", async (HttpRequest request) =>
            {
                if (!request.HasFormContentType) return Answer("");
                var form = await request.ReadFormAsync();
                var file = form.Files.Count > 0 ? form.Files[0] : null;
                if (file == null) return Answer("");
                var buffer = new MemoryStream();
                await file.CopyToAsync(buffer);
                if (!IsPdf(buffer)) return Answer("");
                var name = NewName();
                await File.WriteAllBytesAsync(Path.Combine(store, name), buffer.ToArray());
                return Answer(name);
            });

            app.MapGet("/Micro/MergePdf", (string files) =>
            {
                var names = (files ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries);
                if (names.Length == 0 || names.Any(n => StoredPath(store, n) == null)) return Answer("");
                var name = NewName();
                try
                {
                    using var output = new PdfDocument();
                    foreach (var n in names)
                    {
                        using var input = PdfReader.Open(StoredPath(store, n), PdfDocumentOpenMode.Import);
                        foreach (var page in input.Pages) output.AddPage(page);
                    }
                    output.Save(Path.Combine(store, name));
                }
                catch (Exception)
                {
                    File.Delete(Path.Combine(store, name));
                    return Answer("");
                }
                return Answer(name);
            });

            app.MapGet("/Micro/DownloadFile", (string fileName) =>
            {
                var path = StoredPath(store, fileName);
                return path == null ? Results.NotFound() : Results.File(File.ReadAllBytes(path), "application/pdf", fileName);
            });

            app.MapGet("/Micro/InsertPurchase", (string platform, string deviceId, string model, string version,
                string appName, string appVersion, string item, string status) =>
            {
                var fields = new[] { DateTime.UtcNow.ToString("o"), platform, deviceId, model, version, appName, appVersion, item, status }
                    .Select(f => (f ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '));
                var purchases = Path.Combine(store, "purchases.txt");
                int number;
                lock (purchaseLock)
                {
                    File.AppendAllText(purchases, string.Join("\t", fields) + "\n");
                    number = File.ReadAllLines(purchases).Length;
                }
                return Answer(number.ToString());
            });

            return app;
        }

        // A JSON string body, as MicroService reads it with JsonConvert.DeserializeObject<string>.
        static IResult Answer(string value) =>
            Results.Content(JsonSerializer.Serialize(value), "application/json");

        static string NewName() => Guid.NewGuid().ToString("N") + ".pdf";

        // Full path of a stored PDF, or null when the name is not a plain existing .pdf file name in the store.
        static string StoredPath(string store, string name)
        {
            if (string.IsNullOrEmpty(name) || Path.GetFileName(name) != name
                || !name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) return null;
            var path = Path.Combine(store, name);
            return File.Exists(path) ? path : null;
        }

        static bool IsPdf(MemoryStream buffer)
        {
            try
            {
                buffer.Position = 0;
                using (PdfReader.Open(buffer, PdfDocumentOpenMode.Import)) { }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args) => MergeServiceHost.Build(args).Run();
    }
}
