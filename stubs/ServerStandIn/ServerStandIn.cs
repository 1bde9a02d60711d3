// ServerStandIn: a local stand-in of the program's server (the real one can't be had), for trying the
// cloud jobs and for the tests. Not the real service: it keeps uploads under a data folder and serves
// them back at /s/<id>, hands out unique file ids, joins chunked video uploads and answers their MD5,
// counts the bytes it holds against a quota limit (507 past it), serves the update and licence-info
// files from <data>/windows (filled from the samples beside it), always refuses licence keys, knows no
// signed-in user, keeps posted diagnostic logs under <data>/logs, and reads the text of posted images with
// RapidOcrNet (its bundled PP-OCRv5 latin models).
// Start: ServerStandIn [port = 5080] [data folder = ServerStandInData] [quota limit in bytes = 1 GiB]
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using RapidOcrNet;
using SkiaSharp;

namespace ServerStandIn;

public sealed class StandInServer : IAsyncDisposable
{
    private readonly WebApplication app;
    private readonly string data, files, chunks, cdn;
    private readonly long quotaLimit;
    private readonly ConcurrentDictionary<string, Session> sessions = new();
    private readonly Lazy<RapidOcr> ocr = new(LoadOcr);

    /// <summary>The address it listens on, e.g. http://127.0.0.1:5080 (port 0 at start picks a free one).</summary>
    public Uri BaseAddress => new(app.Urls.First());

    public static async Task Main(string[] args)
    {
        await using var server = await StartAsync(args is [var port, ..] ? int.Parse(port) : 5080,
            args is [_, var folder, ..] ? folder : "ServerStandInData", args is [_, _, var limit, ..] ? long.Parse(limit) : 1L << 30);
        Console.WriteLine($"Server stand-in at {server.BaseAddress}, data in {server.data}; Ctrl+C stops it.");
        await server.app.WaitForShutdownAsync();
    }

    public static async Task<StandInServer> StartAsync(int port, string dataFolder, long quotaLimit)
    {
        var server = new StandInServer(port, Path.GetFullPath(dataFolder), quotaLimit);
        await server.app.StartAsync();
        return server;
    }

    private StandInServer(int port, string data, long quotaLimit)
    {
        this.data = data;
        this.quotaLimit = quotaLimit;
        files = Directory.CreateDirectory(Path.Combine(data, "files")).FullName;
        chunks = Directory.CreateDirectory(Path.Combine(data, "chunks")).FullName;
        cdn = Directory.CreateDirectory(Path.Combine(data, "windows")).FullName;
        foreach (var sample in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "windows")))
        {
            var target = Path.Combine(cdn, Path.GetFileName(sample));
            if (!File.Exists(target)) File.Copy(sample, target);
        }

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseKestrel(o =>
        {
            o.Listen(IPAddress.Loopback, port);
            o.Limits.MaxRequestBodySize = null;
        });
        builder.Services.Configure<Microsoft.AspNetCore.Http.Features.FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);
        app = builder.Build();

        // Licence keys are always refused (400, which the key check reads as an invalid key); no user is signed in.
        foreach (var action in new[] { "activate", "check", "deactivate" })
            app.MapPost($"/api/app/v1/{action}-license", () => Results.BadRequest());
        app.MapGet("/api/app/v1/user", () => Results.NoContent());
        app.MapPost("/api/app/v1/quota", () => Results.Json(new { used = Used(), limit = quotaLimit, plan = "" }));
        app.MapGet("/api/app/v1/uids.php", () => Results.Json(new { uids = Enumerable.Range(0, 10).Select(_ => NewId()).ToList() }));

        // A screenshot or file: kept under its dated id ("ddMMyy/uid"), served at /s/<uid>.
        app.MapPost("/post_file2", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files["userfile"];
            var id = form["screenshotId"].ToString();
            if (file == null || id.Length == 0 || id.Contains("..")) return Results.BadRequest();
            if (Used() + file.Length > quotaLimit) return Results.StatusCode(507);
            var folder = Directory.CreateDirectory(Path.Combine(files, id)).FullName;
            await using (var stream = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName))))
                await file.CopyToAsync(stream);
            return Results.Json(new { status = 0 });
        });
        app.MapGet("/api/app/v1/check-file-uploaded-ok", (string fileId) =>
            Directory.Exists(Path.Combine(files, fileId)) && Directory.EnumerateFiles(Path.Combine(files, fileId)).Any() ? Results.Ok() : Results.NotFound());
        // Also at /s/<uid>.<extension>, the direct link.
        app.MapGet("/s/{uid}", (string uid) =>
            Send(Directory.EnumerateDirectories(files, Path.GetFileNameWithoutExtension(uid), SearchOption.AllDirectories).SelectMany(Directory.EnumerateFiles).FirstOrDefault()));

        // A video uploaded while it is recorded: chunks by index, joined in order at finish.
        app.MapGet("/api/video-uploader/start", (HttpRequest request) =>
        {
            if (Used() >= quotaLimit) return Results.StatusCode(507);
            var uid = NewId();
            var name = Path.GetFileName(Uri.UnescapeDataString(request.Headers["filename"].ToString()));
            var sessionId = NewId();
            sessions[sessionId] = new Session(Path.Combine(files, DateTime.Now.ToString("ddMMyy", CultureInfo.InvariantCulture), uid),
                name.Length > 0 ? name : uid, Path.Combine(chunks, sessionId));
            return Results.Json(new { SessionID = sessionId, Link = $"{request.Scheme}://{request.Host}/s/{uid}" });
        });
        app.MapPost("/api/video-uploader/chunks", async (HttpRequest request) =>
        {
            if (!sessions.TryGetValue(request.Headers["session-id"].ToString(), out var session) ||
                !int.TryParse(request.Headers["chunk-id"], out var index) || index < 0) return Results.NotFound();
            Directory.CreateDirectory(session.Chunks);
            await using (var stream = File.Create(Path.Combine(session.Chunks, index.ToString(CultureInfo.InvariantCulture))))
                await request.Body.CopyToAsync(stream);
            return Results.Json(new { status = "received" });
        });
        app.MapGet("/api/video-uploader/finish", async (HttpRequest request) =>
        {
            if (!sessions.TryGetValue(request.Headers["session-id"].ToString(), out var session)) return Results.NotFound();
            var path = Path.Combine(Directory.CreateDirectory(session.Folder).FullName, session.FileName);
            await using (var joined = File.Create(path))
                foreach (var part in Directory.CreateDirectory(session.Chunks).GetFiles().OrderBy(f => int.Parse(f.Name, CultureInfo.InvariantCulture)))
                    await using (var stream = part.OpenRead())
                        await stream.CopyToAsync(joined);
            Directory.Delete(session.Chunks, true);
            session.Finished = true;
            await using var result = File.OpenRead(path);
            return Results.Json(new { Md5Sum = Convert.ToHexStringLower(await MD5.HashDataAsync(result)) });
        });
        app.MapGet("/api/video-uploader/destroy", (HttpRequest request) =>
        {
            if (!sessions.TryRemove(request.Headers["session-id"].ToString(), out var session)) return Results.NotFound();
            foreach (var folder in new[] { session.Chunks, session.Folder })
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            return Results.Json(new { Status = session.Finished ? "file destroyed" : "session destroyed" });
        });

        // The CDN's update and licence-info files.
        app.MapGet("/windows/{name}", (string name) => Send(Path.Combine(cdn, name)));

        // Statistics and diagnostic logs: a posted logsPack is kept as <data>/logs/<time>-<name>.
        app.MapPost("/add", async (HttpRequest request) =>
        {
            if (request.HasFormContentType && (await request.ReadFormAsync()).Files["logsPack"] is { } pack)
            {
                var logs = Directory.CreateDirectory(Path.Combine(data, "logs")).FullName;
                await using var stream = File.Create(Path.Combine(logs, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Path.GetFileName(pack.FileName)}"));
                await pack.CopyToAsync(stream);
            }
            else await request.Body.CopyToAsync(Stream.Null);
            return Results.Ok();
        });

        // Text recognition: the lines read from the posted image, as plain text.
        app.MapPost("/text_recognition", async (HttpRequest request) =>
        {
            var file = (await request.ReadFormAsync()).Files["file"];
            if (file == null) return Results.BadRequest();
            await using var stream = file.OpenReadStream();
            using var image = SKBitmap.Decode(stream);
            if (image == null) return Results.BadRequest();
            lock (ocr) return Results.Text(ocr.Value.Detect(image, RapidOcrOptions.Default).StrRes);
        });
    }

    /// <summary>The bundled models, by absolute paths: the parameterless InitModels looks them up from the working folder.</summary>
    private static RapidOcr LoadOcr()
    {
        var models = Path.Combine(AppContext.BaseDirectory, "models", "v5");
        var ocr = new RapidOcr();
        ocr.InitModels(Path.Combine(models, "ch_PP-OCRv5_mobile_det.onnx"), Path.Combine(models, "ch_PP-LCNet_x0_25_textline_ori_cls_mobile.onnx"),
            Path.Combine(models, "latin_PP-OCRv5_rec_mobile_infer.onnx"), Path.Combine(models, "ppocrv5_latin_dict.txt"));
        return ocr;
    }

    private static string NewId() => Guid.NewGuid().ToString("N");

    /// <summary>The bytes held: stored files and the chunks of unfinished uploads.</summary>
    private long Used() =>
        new[] { files, chunks }.SelectMany(f => new DirectoryInfo(f).EnumerateFiles("*", SearchOption.AllDirectories)).Sum(f => f.Length);

    private static IResult Send(string? path) =>
        path != null && File.Exists(path)
            ? Results.File(path, new FileExtensionContentTypeProvider().TryGetContentType(path, out var type) ? type : "application/octet-stream")
            : Results.NotFound();

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
        if (ocr.IsValueCreated) ocr.Value.Dispose();
    }

    private sealed record Session(string Folder, string FileName, string Chunks)
    {
        public bool Finished { get; set; }
    }
}
