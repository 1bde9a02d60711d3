using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using Dalvator;
using Dalvator.SkrApi;
using Dalvator.Properties;
using Dalvator.SkrApi.RealTimeFileUpload;
using SkiaSharp;
using Xunit;

namespace ServerStandIn.Tests;

/// <summary>
/// The program's own cloud clients against the stand-in, each test on its own free loopback port, but for those that
/// use the program's static clients, which share one (<see cref="ProgramServer"/>).
/// </summary>
public sealed class CloudTests(ProgramServer program) : IDisposable, IClassFixture<ProgramServer>
{
    private readonly string folder = Directory.CreateTempSubdirectory("standin-tests-").FullName;
    private readonly HttpClient browser = new();

    [Fact]
    public async Task ScreenshotIsHeldUnderTheIdTheClientGotAndServedAtItsShortLink()
    {
        var uid = (await new FileUidApiClient(new Clients(program.Server.BaseAddress)).GetFileUids(default))[0];
        var datedUid = DateTime.Now.ToString("ddMMyy") + "/" + uid;
        var bytes = RandomBytes(70_000);
        var path = Path.Combine(folder, "shot.png");
        File.WriteAllBytes(path, bytes);

        await new SkrApiFileUpload(SkrApiHttpClient.AppID, "shot", path, datedUid, (int)CloudFileUploadType.Screenshot, "", ".png", "", false).StartAsync(default);

        Assert.True(await new SkrApiCheckCloudFileUploadedOk(datedUid).StartAsync());
        // SkrShortUrl reads a Settings, which holds WPF types: the link is built as it builds a file's.
        var link = ProductUrl.Resolve(ProductResources.BaseUrl_ShortLink) + uid;
        Assert.Equal(new Uri(program.Server.BaseAddress, "s/" + uid), new Uri(link));
        Assert.Equal(bytes, await browser.GetByteArrayAsync(link));
    }

    [Fact]
    public async Task TextDrawnOnAnImageComesBackRecognised()
    {
        // A JPEG, as DoOcrCommandHandler sends it.
        var path = Path.Combine(folder, "text.jpg");
        using (var bitmap = new SKBitmap(600, 120))
        {
            using (var canvas = new SKCanvas(bitmap))
            using (var font = new SKFont(SKTypeface.Default, 40))
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            {
                canvas.Clear(SKColors.White);
                canvas.DrawText("Invoice number 4711", 20, 75, font, paint);
            }
            using var file = File.Create(path);
            bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
        }

        using var response = await SkrApiHttpClient.AskAiHttpClient.PostFileAsync(
            ProductUrl.Resolve(ProductResources.BaseUrl_OcrApi) + "/text_recognition", "file", path);

        response.EnsureSuccessStatusCode();
        Assert.Equal("Invoice number 4711", (await response.Content.ReadAsStringAsync()).Trim());
    }

    [Fact]
    public async Task VideoUploadedWhileWrittenIsJoinedInOrderAndItsMd5Matches()
    {
        await using var server = await Start();
        var source = RandomBytes(1_300_000);
        var path = Path.Combine(folder, "video.mp4");
        using var uploader = new RealTimeVideoFileUploader(null, new Clients(server.BaseAddress), path, "video.mp4", "", Guid.NewGuid().ToString("B"));

        var upload = uploader.UploadAsync();
        await using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
        {
            for (var offset = 0; offset < source.Length; offset += 100_000)
            {
                await file.WriteAsync(source.AsMemory(offset, Math.Min(100_000, source.Length - offset)));
                await file.FlushAsync();
                await Task.Delay(100);
            }
        }
        uploader.Complete();
        // Throws when the MD5 the stand-in answers differs from the local file's.
        await upload;

        Assert.Equal(source, await browser.GetByteArrayAsync(await uploader.GetFileUrlAsync()));
    }

    [Fact]
    public async Task PastTheQuotaLimitTheUploadReportsQuotaExceeded()
    {
        await using var server = await Start(quotaLimit: 1000);
        var clients = new Clients(server.BaseAddress);
        await UploadVideo(clients, 1200);

        var quota = await new QuotaApiClient(clients, AppInfo(new Version(1, 0))).GetQuota(default);
        Assert.Equal((1200, 1000), (quota.CloudStorageUsed, quota.CloudStorageTotal));
        await Assert.ThrowsAsync<CloudStorageQuotaExceededException>(() => UploadVideo(clients, 10));
    }

    [Fact]
    public async Task UpdateCheckTellsANewerVersionFromTheSameOne()
    {
        await using var server = await Start();
        // The program's own version, as AppInfoProvider reads it; the shipped sample history lists it.
        var version = Version.Parse(typeof(AppInfoProvider).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion);
        Assert.False(await UpdatesAvailable(server, version));

        var history = Path.Combine(folder, "data", "windows", "version_history.xml");
        File.WriteAllText(history, File.ReadAllText(history).Replace("<Section>",
            $"""<Section><Paragraph Tag="VersionNumber">{version.Major}.{version.Minor}.{version.Build + 1}</Paragraph></Section><Section>"""));
        Assert.True(await UpdatesAvailable(server, version));
    }

    [Fact]
    public async Task LicenceKeyIsRefusedAndNoUserIsSignedIn()
    {
        await using var server = await Start();
        var clients = new Clients(server.BaseAddress);
        var keys = new LicenseKeyApiClient(clients);

        // LicenseManager keeps no key on a failed activation, and a null check or user leaves the program free.
        await Assert.ThrowsAsync<ServerResponseException>(() => keys.ActivateLicenseKey("a2V5", "comp", "{app}"));
        Assert.Null(await keys.CheckLicenseKey("a2V5", "comp", "{app}", default));
        Assert.Null(await new UserApiClient(clients).GetUser(false, default));
    }

    private Task<StandInServer> Start(long quotaLimit = 1L << 30) => StandInServer.StartAsync(0, Path.Combine(folder, "data"), quotaLimit);

    private async Task UploadVideo(Clients clients, int size)
    {
        var path = Path.Combine(folder, Guid.NewGuid() + ".mp4");
        File.WriteAllBytes(path, RandomBytes(size));
        using var uploader = new RealTimeVideoFileUploader(null, clients, path, "video.mp4", "", Guid.NewGuid().ToString("B"));
        uploader.Complete();
        await uploader.UploadAsync();
    }

    /// <summary>
    /// AppUpdateCheckWindowVM's constructor takes a Settings, which holds WPF types: the view model is made without
    /// it and given the history its download asks for.
    /// </summary>
    private static async Task<bool> UpdatesAvailable(StandInServer server, Version version)
    {
        var vm = (AppUpdateCheckWindowVM)RuntimeHelpers.GetUninitializedObject(typeof(AppUpdateCheckWindowVM));
        vm.CurrentVersion = version.ToString();
        using var client = new Clients(server.BaseAddress).CreateClient("AppUpdateChecker");
        vm.SetFlowDocument(XDocument.Load(await client.GetStreamAsync($"windows/version_history.xml?rnd={DateTime.UtcNow.Ticks}")));
        return vm.UpdatesAvailable;
    }

    /// <summary>AppInfoProvider's constructor reads a Settings instance, which holds WPF types; only its version is set.</summary>
    private static AppInfoProvider AppInfo(Version version)
    {
        var appInfo = (AppInfoProvider)RuntimeHelpers.GetUninitializedObject(typeof(AppInfoProvider));
        typeof(AppInfoProvider).GetField("<Version>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(appInfo, version);
        return appInfo;
    }

    private static byte[] RandomBytes(int count)
    {
        var bytes = new byte[count];
        Random.Shared.NextBytes(bytes);
        return bytes;
    }

    public void Dispose()
    {
        browser.Dispose();
        Directory.Delete(folder, true);
    }

    private sealed class Clients(Uri baseAddress) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new() { BaseAddress = baseAddress };
    }
}

/// <summary>
/// The stand-in that SkrApiHttpClient and ProductUrl reach. They read App.config once per process, so one server serves
/// them, and the program's shipped App.config (built as this assembly's config) is used as it is, with only
/// ServerUrlReplacements pointed at this server.
/// </summary>
public sealed class ProgramServer : IAsyncLifetime
{
    private readonly string folder = Directory.CreateTempSubdirectory("standin-program-").FullName;

    public StandInServer Server { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Server = await StandInServer.StartAsync(0, Path.Combine(folder, "data"), 1L << 30);
        var config = XDocument.Load(typeof(ProgramServer).Assembly.Location + ".config");
        config.Descendants("add").Single(e => (string?)e.Attribute("key") == "ServerUrlReplacements")
            .SetAttributeValue("value", $"http://127.0.0.1:5080=>{Server.BaseAddress}");
        var path = Path.Combine(folder, "app.config");
        config.Save(path);
        AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);
        (SkrApiHttpClient.AppID, SkrApiHttpClient.AppName, SkrApiHttpClient.AppVersion) = (Guid.NewGuid().ToString("B"), "Dalvator", "1.0.0");
    }

    public async Task DisposeAsync()
    {
        await Server.DisposeAsync();
        Directory.Delete(folder, true);
    }
}
