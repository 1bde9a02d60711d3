/*
 * Schedules a one-shot timer that first fires ten seconds after start and then every 24 to 48
 * hours. Each run downloads a JSON document holding the latest version, compares it with the
 * running version, and shows a notification with a command when a newer one exists. The checker is
 * started and stopped according to the CheckForUpdates setting, both when the host starts it and
 * whenever the settings-changed event reports that the flag flipped. One lock guards the started
 * flag, the timer, the cancellation source and the running check task, so start, stop and the
 * timer callback never interleave.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using VelreTix.Commands;
using VelreTix.Properties;

namespace VelreTix.BackgroundServices;

// Периодически проверяет наличие новой версии программы
public class AppUpdateChecker : IHostedService
{
    private readonly ILogger logger;
    private readonly AppInfoProvider appInfoProvider;
    private readonly Settings settings;
    private readonly NotificationService notificationService;
    private readonly IHttpClientFactory httpClientFactory;

    /// <summary>
    /// Used only to read settings.CheckForUpdates on the dispatcher's thread.
    /// </summary>
    private readonly System.Windows.Threading.Dispatcher dispatcher;

    // Guarded by lock
    private readonly object lockObject = new();

    private Timer? timer;
    private bool isStarted;
    /// <summary>
    /// Holds the most recently started check, so StopAsync can delay disposing its token source
    /// until that check ends.
    /// </summary>
    private Task? checkForUpdatesTask;
    /// <summary>
    /// Created on each start and cancelled on each stop; a running check observes its token.
    /// </summary>
    private CancellationTokenSource? cts;

    public AppUpdateChecker(
        AppInfoProvider appInfoProvider,
        SettingsManager settingsManager,
        NotificationService notificationService,
        IHttpClientFactory httpClientFactory,
        System.Windows.Threading.Dispatcher dispatcher,
        ILogger<AppUpdateChecker>? logger)
    {
        // A missing logger falls back to the no-op logger, so later logging calls need no null
        // checks.
        this.logger = (ILogger?)logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
        this.appInfoProvider = appInfoProvider;
        settings = settingsManager.Settings;
        this.notificationService = notificationService;
        this.httpClientFactory = httpClientFactory;
        this.dispatcher = dispatcher;

        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
    }

    /// <summary>
    /// Only a real change of the flag matters; other settings changes leave the checker alone.
    /// </summary>
    private async void SettingsManager_SettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        if (e.Old.CheckForUpdates != e.New.CheckForUpdates)
        {
            if (e.New.CheckForUpdates)
            {
                await StartAsync(CancellationToken.None);
            }
            else
            {
                await StopAsync(CancellationToken.None);
            }
        }
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        lock (lockObject)
        {
            // A repeated start is a no-op, and so is a start while the setting is off.
            if (isStarted
                || dispatcher.InvokeIfRequired(() => !settings.CheckForUpdates))
            {
                return Task.CompletedTask;
            }

            isStarted = true;

            // Рекомендуется использовать single-thread таймер, это поможет избежать проблемы реентранта
            timer = new Timer(TimerCallback, state: null, dueTime: TimeSpan.FromSeconds(10), period: Timeout.InfiniteTimeSpan);

            // A fresh source is needed because StopAsync cancels and disposes the previous one.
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
            {
                return Task.CompletedTask;
            }

            isStarted = false;

            // Disposing the timer schedules no further callbacks; a callback already waiting on
            // the lock sees isStarted false and returns.
            timer!.Dispose();
            cts!.Cancel();

            if (checkForUpdatesTask != null)
            {
                // The reference is copied so the continuation disposes this source, not one
                // created by a later StartAsync.
                var oldCts = cts;
                // The source is disposed only after the check finishes, so its token stays usable
                // while the task may still read it.
                checkForUpdatesTask.ContinueWith(_ => oldCts!.Dispose());

                checkForUpdatesTask = null;
            }
            else
            {
                // No check ever started, so nothing else holds the token and it can be disposed at
                // once.
                cts.Dispose();
            }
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
                if (!isStarted)
                {
                    return;
                }

                // The check is not awaited; the lock is only held while the task is started and
                // the timer is rescheduled.
                checkForUpdatesTask = CheckForUpdatesAsync(cts!.Token);

                // Устанавливаем следующий запуск через 24-48 часов
                TimeSpan nextRunPeriod = TimeSpan.FromDays(1) + TimeSpan.FromSeconds(new Random().Next((int)TimeSpan.FromDays(1).TotalSeconds));
                // The timer has no period, so each run must schedule the next one here.
                // Random.Next returns 0 to 86399 seconds; for example, 43200 gives 1 day plus 12
                // hours, which is 36 hours.
                timer!.Change(nextRunPeriod, Timeout.InfiniteTimeSpan);
            }
            catch (Exception exc)
            {
                // Catches everything so that no exception escapes the timer callback.
                logger.LogError(exc, "Error in timer callback");
            }
        }
    }

    /// <summary>
    /// Cancellation is swallowed silently and any other failure is logged, so the returned task
    /// never faults.
    /// </summary>
    private async Task CheckForUpdatesAsync(CancellationToken cancellationToken)
    {
        try
        {
            var latestVersion = await GetLatestVersionAsync(cancellationToken).ConfigureAwait(false);
            // Version compares component by component, so 1.2.10 counts as newer than 1.2.9.
            if (appInfoProvider.Version < latestVersion)
            {
                logger.LogInformation("New app version is available: {latestVersion}", latestVersion);

                notificationService.ShowMessage(Resources.Notify_AppUpdateAvailable, options =>
                    options.WithCommand(new ShowAppUpdateCheckWindowCommand()));
            }
            else
            {
                logger.LogInformation("No new app versions are available");
            }
        }
        catch (OperationCanceledException)
        {
            // Do nothing
        }
        catch (Exception exc)
        {
            logger.LogError(exc, "Failed to check for updates");
        }
    }

    /// <summary>
    /// The request path is relative, so it only resolves if the "AppUpdateChecker" named client has
    /// a base address.
    /// </summary>
    private async Task<Version> GetLatestVersionAsync(CancellationToken cancellationToken)
    {
        // Добавляем в запрос случайное число, чтобы обойти кэширование на уровне сервера и агента пользователя
        var rnd = DateTime.UtcNow.Ticks.ToString();

        using var httpClient = httpClientFactory.CreateClient("AppUpdateChecker");
        using var request = new HttpRequestMessage(HttpMethod.Get, $"windows/latest_version.json?rnd={rnd}");
        using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // A non-success status throws here, and CheckForUpdatesAsync logs the exception.
        response.EnsureSuccessStatusCode();

        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        var responseDto = JsonConvert.DeserializeObject<VersionResponseDto>(responseContent)!;
        // A malformed string throws FormatException, which the caller logs; "1.4.2" parses to
        // version 1.4.2.
        return Version.Parse(responseDto.Version);
    }

    private class VersionResponseDto
    {
        /// <summary>
        /// Deserialization throws if the property is missing or null, so Version.Parse never
        /// receives null.
        /// </summary>
        [JsonRequired]
        public string Version { get; set; } = null!;
    }
}
