/*
 * Hosted service that rewrites settings to fit the current license status, once at start and again
 * on every IsPro change. Enforce applies the Pro or the free rules to settingsManager.Settings and
 * then saves, whether or not anything changed. Start and stop both run on the dispatcher thread;
 * stop only unsubscribes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalvator.BackgroundServices;
using Microsoft.Extensions.Hosting;

namespace Dalvator.BackgroundServices;

public sealed class ProSettingsEnforcer : IHostedService
{
    private readonly ILicenseStatusProvider licenseStatusProvider;
    private readonly SettingsManager settingsManager;
    private readonly Dispatcher dispatcher;
    private readonly JpegQualityLevelsProvider jpegQualityLevelsProvider;
    private readonly VideoQualityLevelsProvider videoQualityLevelsProvider;

    public ProSettingsEnforcer(
        ILicenseStatusProvider licenseStatusProvider,
        SettingsManager settingsManager,
        Dispatcher dispatcher,
        JpegQualityLevelsProvider jpegQualityLevelsProvider,
        VideoQualityLevelsProvider videoQualityLevelsProvider)
    {
        this.licenseStatusProvider = licenseStatusProvider;
        this.settingsManager = settingsManager;
        this.dispatcher = dispatcher;
        this.jpegQualityLevelsProvider = jpegQualityLevelsProvider;
        this.videoQualityLevelsProvider = videoQualityLevelsProvider;
    }

    public Task StartAsync(CancellationToken cancellationToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        licenseStatusProvider.IsProChanged += LicenseStatusProvider_IsProChanged;

        Enforce();

        return Task.CompletedTask;
    });

    public Task StopAsync(CancellationToken cancellationToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        licenseStatusProvider.IsProChanged -= LicenseStatusProvider_IsProChanged;

        return Task.CompletedTask;
    });

    private void LicenseStatusProvider_IsProChanged(object sender, EventArgs e)
    {
        Enforce();
    }

    private void Enforce()
    {
        if (licenseStatusProvider.IsPro)
        {
            ApplyForPro(settingsManager.Settings);
        }
        else
        {
            ApplyForFree(settingsManager.Settings);
        }

        settingsManager.SaveSettings();
    }

    private void ApplyForPro(Settings settings)
    {
        // Only JPEG at exactly 80 is raised to 90; for example, JPEG at 75 or PNG at 80 stays as
        // it is.
        if (settings is { ScreenshotFileFormat: ScreenshotFileFormat.Jpeg, JpegQualityLevel: 80 })
        {
            settings.JpegQualityLevel = 90;
        }
    }

    private void ApplyForFree(Settings settings)
    {
        // Levels the provider rejects fall back to JPEG 80 and video HD; accepted levels are kept.
        if (!jpegQualityLevelsProvider.IsAccessible(settings.JpegQualityLevel))
        {
            settings.JpegQualityLevel = 80;
        }

        if (!videoQualityLevelsProvider.IsAccessible(settings.VideoQualityLevel))
        {
            settings.VideoQualityLevel = VideoQualityLevel.HD;
        }

        // The free plan always turns direct links off and saves video to the cloud, whatever was
        // set before.
        settings.UseDirectLinkForScreenshot = false;
        settings.UseDirectLinkForVideo = false;
        settings.VideoSaveType = VideoSaveType.Cloud;
    }
}
