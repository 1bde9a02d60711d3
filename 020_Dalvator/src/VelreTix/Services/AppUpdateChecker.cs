/*
 * Runs as a hosted service that fetches the latest published version and shows a tray notification
 * when that version is newer than the running app. When update checks are enabled, StartAsync arms
 * a one-shot timer for 10 seconds. Each tick starts a check and re-arms the timer for one to two
 * days later. One lock guards the start, stop and tick state. Stopping cancels a running check and
 * disposes its token source only after that check finishes. The notification carries an action
 * that opens the update-check window.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using VelreTix.UseCases;

namespace VelreTix.Services;

public class AppUpdateChecker : IHostedService
{
    private readonly ILogger logger;
    private readonly AppInfo appInfo;
    private readonly Settings settings;
    private readonly NotificationManager notificationManager;
    private readonly HttpClient httpClient;
    /// <summary>
    /// Guards isStarted, timer, cts and checkForUpdatesTask, because the timer callback and the
    /// hosted-service calls use them from different threads.
    /// </summary>
    private readonly object lockObject = new();

    private Timer timer;
    private bool isStarted;
    private Task checkForUpdatesTask;
    private CancellationTokenSource cts;

    public AppUpdateChecker(
        AppInfo appInfo,
        Settings settings,
        NotificationManager notificationManager,
        HttpClients httpClients,
        ILogger<AppUpdateChecker> logger)
    {
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
        this.appInfo = appInfo;
        this.settings = settings;
        this.notificationManager = notificationManager;
        httpClient = httpClients.AppUpdateCheckerHttpClient;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        lock (lockObject)
        {
            // CheckForUpdates is read only here, so a change to it takes effect at the next start.
            if (isStarted || !settings.CheckForUpdates)
            {
                return Task.CompletedTask;
            }

            isStarted = true;
            // With an infinite period the timer fires once, and TimerCallback re-arms it.
            timer = new Timer(TimerCallback, null, TimeSpan.FromSeconds(10), Timeout.InfiniteTimeSpan);
            cts = new CancellationTokenSource();
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        lock (lockObject)
        {
            if (!isStarted)
            {
                return Task.CompletedTask;
            }

            isStarted = false;
            timer.Dispose();
            cts.Cancel();

            if (checkForUpdatesTask != null)
            {
                // The running check still holds cts.Token, so disposal waits until that check has
                // finished.
                var oldCts = cts;
                checkForUpdatesTask.ContinueWith(_ => oldCts.Dispose());
                checkForUpdatesTask = null;
            }
            else
            {
                cts.Dispose();
            }
        }

        return Task.CompletedTask;
    }

    private void TimerCallback(object state)
    {
        lock (lockObject)
        {
            // A tick that was already queued when StopAsync ran sees isStarted false and does
            // nothing.
            if (!isStarted)
            {
                return;
            }

            checkForUpdatesTask = CheckForUpdatesAsync(cts.Token);

            // Adds a random 0 to 86399 seconds to one day. For example, a draw of 3600 schedules
            // the next check 25 hours later.
            var delay = TimeSpan.FromDays(1) + TimeSpan.FromSeconds(new Random().Next((int)TimeSpan.FromDays(1).TotalSeconds));
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }
    }

    private async Task CheckForUpdatesAsync(CancellationToken cancellationToken)
    {
        // Cancellation from StopAsync ends the check silently. Any other failure is logged, and
        // the next tick tries again.
        try
        {
            var latestVersion = await GetLatestVersionAsync(cancellationToken).ConfigureAwait(false);
            if (appInfo.Version < latestVersion)
            {
                logger.LogInformation("New app version is available: {latestVersion}", latestVersion);
                notificationManager.ShowMessage(Properties.Resources.BalloonInfoAppUpdateAvailable, x => x.WithAction(() => new ShowAppUpdateCheckWindowUseCase().Execute()));
            }
            else
            {
                logger.LogInformation("No new app versions are available");
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error checking for updates");
        }
    }

    private async Task<Version> GetLatestVersionAsync(CancellationToken cancellationToken)
    {
        var rnd = DateTime.UtcNow.Ticks.ToString();
        // Use rnd paramater in URL to avoid caching
        using var request = new HttpRequestMessage(HttpMethod.Get, $"windows/latest_version.json?rnd={rnd}");
        using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();

        var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Because of JsonRequired, deserialization throws when the Version property is missing.
        var dto = JsonConvert.DeserializeObject<VersionResponseDto>(responseJson);
        return Version.Parse(dto.Version);
    }

    private class VersionResponseDto
    {
        [JsonRequired]
        public string Version { get; set; }
    }
}
