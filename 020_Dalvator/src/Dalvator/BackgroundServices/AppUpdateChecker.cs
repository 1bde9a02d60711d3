/*
 * Checks a web endpoint for a newer app version and shows a notification when one exists, but only
 * while the CheckForUpdates setting is on. Starting arms a one-shot timer for ten seconds later.
 * Each timer callback launches a check and re-arms the timer for a random delay of one to two
 * days. Changing the setting starts or stops the checker. lockObject guards the started flag,
 * timer, cancellation source and current check task across the settings handler, the host and the
 * timer thread.
 */
using System.Windows.Threading;
using System.Net.Http;
using System.Threading;
using System.Timers;
using System.Linq;

using Newtonsoft.Json;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Dalvator.Commands;
using Dalvator.Properties;

using Timer = System.Threading.Timer;
using Task = System.Threading.Tasks.Task;

namespace Dalvator.BackgroundServices;

public class AppUpdateChecker : IHostedService
{
    private readonly ILogger logger;
    private readonly AppInfoProvider appInfoProvider;
    private readonly Settings settings;
    private readonly NotificationService notificationService;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly Dispatcher dispatcher;

    private Timer timer = null!;
    private bool isStarted;
    private Task checkForUpdatesTask = null!;
    private CancellationTokenSource cts = null!;
    private readonly object lockObject = new();
    
    public AppUpdateChecker(AppInfoProvider appInfoProvider, SettingsManager settingsManager, NotificationService notificationService, IHttpClientFactory httpClientFactory, Dispatcher dispatcher, ILogger<AppUpdateChecker>? logger)
    {
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
        this.appInfoProvider = appInfoProvider;
        this.settings = settingsManager.Settings;
        this.notificationService = notificationService;
        this.httpClientFactory = httpClientFactory;
        this.dispatcher = dispatcher;

        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
    }

    /// <summary>
    /// Only a change in the CheckForUpdates value matters; other setting changes leave the checker
    /// as it is.
    /// </summary>
    private async void SettingsManager_SettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        if (e.Old.CheckForUpdates != e.New.CheckForUpdates)
        {
            if (e.New.CheckForUpdates)
                await StartAsync(default);
            else
                await StopAsync(default);
        }
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        lock (lockObject)
        {
            // The setting is read through the dispatcher, so a call from another thread still
            // reads it on the UI thread. When the setting is off, starting does nothing.
            if (isStarted || !dispatcher.InvokeIfRequired(() => settings.CheckForUpdates))
                return Task.CompletedTask;

            isStarted = true;

            // An infinite period makes the timer fire once; TimerCallback sets the next due time
            // itself.
            timer = new Timer(TimerCallback, null, TimeSpan.FromSeconds(10), Timeout.InfiniteTimeSpan);
            cts = new CancellationTokenSource();

            logger.LogInformation("App update checker started");

            return Task.CompletedTask;
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        lock (lockObject)
        {
            if (!isStarted)
                return Task.CompletedTask;

            isStarted = false;

            timer.Dispose();

            cts.Cancel();

            // A check still in flight may be using the token, so the old source is disposed only
            // after that task ends. If no check ever started, it is disposed at once.
            if (checkForUpdatesTask != null)
            {
                var oldCts = cts;
                checkForUpdatesTask.ContinueWith(_ => oldCts.Dispose());

                checkForUpdatesTask = null!;
            }
            else
                cts.Dispose();

            logger.LogInformation("App update checker stopped");

            return Task.CompletedTask;
        }
    }

    private void TimerCallback(object? state)
    {
        lock (lockObject)
        {
            try
            {
                // Covers a callback that was already queued when StopAsync ran.
                if (!isStarted)
                    return;

                // Called directly inside the lock, so the check runs synchronously up to its first
                // real await before the timer is re-armed.
                checkForUpdatesTask = CheckForUpdatesAsync(cts.Token);

                // One day plus a random whole number of seconds below a day, giving 24 to just
                // under 48 hours; for example, Next returning 3600 yields 25 hours.
                var timerSpan = TimeSpan.FromDays(1) + TimeSpan.FromSeconds(new Random().Next((int)TimeSpan.FromDays(1).TotalSeconds));

                timer.Change(timerSpan, Timeout.InfiniteTimeSpan);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in timer callback");
            }
        }
    }

    private async Task CheckForUpdatesAsync(CancellationToken cancellationToken)
    {
        try
        {
            var latestVersion = await GetLatestVersionAsync(cancellationToken).ConfigureAwait(false);

            // Version compares component by component, so a current 1.2.9 against a latest 1.10.0
            // counts as older and triggers the notification.
            if (appInfoProvider.Version < latestVersion)
            {
                logger.LogInformation("New app version is available: {latestVersion}", latestVersion);

                notificationService.ShowMessage(string.Format(Resources.Notify_AppUpdateAvailable, ProductResources.AppNameGenitive), x =>
                    x.WithCommand(new ShowAppUpdateCheckWindowCommand())
                        .WithRespectSilentMode(true));

                return;
            }

            logger.LogInformation("No new app versions are available");
        }
        catch (OperationCanceledException)
        {
            // Ignore.
        }
        catch (Exception ex)
        {
            // Every other failure, including HTTP errors and unparsable versions, is only logged,
            // so the check task never ends faulted.
            logger.LogError(ex, "Failed to check for updates");
        }
    }

    private async Task<Version> GetLatestVersionAsync(CancellationToken cancellationToken)
    {
        // The tick count changes on every call, so the query string differs each time and
        // intermediaries cannot serve a stored copy.
        var now = DateTime.UtcNow.Ticks.ToString(); // Protect from caching

        using var httpClient = httpClientFactory.CreateClient("AppUpdateChecker");

        // A relative address, resolved against the base address of the client registered under
        // this name.
        using var request = new HttpRequestMessage(HttpMethod.Get, $"windows/latest_version.json?rnd={now}");
        using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();

        // JsonRequired makes deserialization throw when the Version property is absent, and
        // Version.Parse throws on text that is not a version string.
        var versionResponse = JsonConvert.DeserializeObject<VersionResponseDto>(await response.Content.ReadAsStringAsync().ConfigureAwait(false))!;

        return Version.Parse(versionResponse.Version);
    }

    private class VersionResponseDto
    {
        [JsonRequired]
        public string Version { get; set; }
    }
}
