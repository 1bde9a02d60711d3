/*
 * Hosted service that turns drop shadows for editor visual objects and text on or off by swapping
 * application-wide resources to match DrawObjectShadows. It applies once at start and again
 * whenever that setting changes.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalvator.BackgroundServices;
using Microsoft.Extensions.Hosting;

namespace Dalvator.BackgroundServices;

public sealed class VisualObjectsShadowEffectController : IHostedService
{
    /// <summary>
    /// Each pair has a Default key holding the effect and a live key that receives either that
    /// effect or null.
    /// </summary>
    private const string VisualDefaultKey = "ScreenshotEditingVisualObjectsDropShadowEffectDefault";
    private const string VisualKey = "ScreenshotEditingVisualObjectsDropShadowEffect";

    private const string TextDefaultKey = "ScreenshotEditingTextDropShadowEffectDefault";
    private const string TextKey = "ScreenshotEditingTextDropShadowEffect";

    private readonly SettingsManager settingsManager;
    private readonly Dispatcher dispatcher;

    public VisualObjectsShadowEffectController(SettingsManager settingsManager, Dispatcher dispatcher)
    {
        this.settingsManager = settingsManager;
        this.dispatcher = dispatcher;
    }

    public Task StartAsync(CancellationToken cancellationToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;

        Apply();

        return Task.CompletedTask;
    });

    public Task StopAsync(CancellationToken cancellationToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        settingsManager.SettingsChanged -= SettingsManager_SettingsChanged;

        return Task.CompletedTask;
    });

    private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
    {
        // Only DrawObjectShadows changes trigger Apply.
        if (e.New.DrawObjectShadows != e.Old.DrawObjectShadows)
        {
            Apply();
        }
    }

    private void Apply()
    {
        var enabled = settingsManager.Settings.DrawObjectShadows;
        var resources = System.Windows.Application.Current.Resources;

        // Example: DrawObjectShadows false sets both live keys to null, which keeps the keys
        // present but with no effect.
        resources[VisualKey] = enabled ? resources[VisualDefaultKey] : null;
        resources[TextKey] = enabled ? resources[TextDefaultKey] : null;
    }
}
