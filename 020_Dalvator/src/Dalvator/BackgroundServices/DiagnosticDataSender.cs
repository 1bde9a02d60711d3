/*
 * Uploads the app's archived logs to a diagnostics endpoint at most once a day. An hourly timer,
 * first firing a minute after start, launches at most one upload task at a time. The task zips the
 * logs for every day from the day after the last one sent up to yesterday, posts the archive with
 * the app version and license status, then records yesterday as sent in the saved settings. After
 * a success it waits 24 hours before trying again; a failure leaves that time unchanged, so the
 * next hourly tick retries. lockObject guards the started flag, timer, cancellation source and
 * running task.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using System.Net.Http;
using System.Threading;
using System.Timers;
using System.IO;
using System;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Dalvator.Common;
using Dalvator.SkrApi;
using Dalvator.Commands;

using Timer = System.Threading.Timer;
using Task = System.Threading.Tasks.Task;
using System.Net;

namespace Dalvator.BackgroundServices;

public class DiagnosticDataSender : IHostedService
{
    private readonly ILogger logger;
    private readonly AppInfoProvider appInfoProvider;
    private readonly ILicenseStatusProvider licenseStatusProvider;
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly LogArchiver logArchiver;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly Dispatcher dispatcher;

    private Timer timer = null!;
    private bool isStarted;
    private Task sendDiagnosticDataTask = null!;
    private CancellationTokenSource cts = null!;
    /// <summary>
    /// Held in memory only. Its default value is earlier than any current time, so the first
    /// attempt after start is never held back.
    /// </summary>
    private DateTimeOffset nextAttemptTime;
    private readonly object lockObject = new();

    public DiagnosticDataSender(AppInfoProvider appInfoProvider, ILicenseStatusProvider licenseStatusProvider, SettingsManager settingsManager, LogArchiver logArchiver, IHttpClientFactory httpClientFactory, Dispatcher dispatcher, ILogger<DiagnosticDataSender> logger)
    {
        this.logger = logger;
        this.appInfoProvider = appInfoProvider;
        this.licenseStatusProvider = licenseStatusProvider;
        this.settingsManager = settingsManager;
        this.logArchiver = logArchiver;
        this.httpClientFactory = httpClientFactory;

        settings = settingsManager.Settings;
        
        this.dispatcher = dispatcher;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        lock (lockObject)
        {
            if (isStarted)
                return Task.CompletedTask;

            isStarted = true;

            // First tick after one minute, then every hour while the timer lives.
            timer = new Timer(TimerCallback, null, TimeSpan.FromMinutes(1), TimeSpan.FromHours(1));
            cts = new CancellationTokenSource();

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

            // The running upload may still use the token, so the old source is disposed only after
            // that upload ends.
            if (sendDiagnosticDataTask != null)
            {
                var oldCts = cts;
                sendDiagnosticDataTask.ContinueWith(_ => oldCts.Dispose());

                sendDiagnosticDataTask = null!;
            }
            else
                cts.Dispose();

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
                    return;

                // Hourly ticks are skipped while an upload is still running, so uploads never
                // overlap.
                if (sendDiagnosticDataTask != null && !sendDiagnosticDataTask.IsCompleted)
                    return;

                // Task.Run moves the work off the timer thread and lets the callback leave the
                // lock before any I/O starts.
                sendDiagnosticDataTask = Task.Run(() => SendDiagnosticDataAsync(cts.Token));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in timer callback");
            }
        }
    }

    private async Task SendDiagnosticDataAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Limits uploads to one success per 24 hours even though the timer fires hourly.
            if (DateTimeOffset.UtcNow < nextAttemptTime)
                return;

            // DateTime.Today is the local date, so the day range below is in local calendar days.
            var yesterday = DateTime.Today.AddDays(-1);

            var lastDiagnosticDataSentDay = dispatcher.InvokeIfRequired(() => settings.LastDiagnosticDataSentDay);

            // To avoid situation when we can have days with diagnostic data before installation  date, we limit the first day to the next day after the last sent day.
            if (yesterday <= lastDiagnosticDataSentDay)
                return;

            // For example, if the last sent day was three days ago, the range runs from two days
            // ago to yesterday, two days in all; if it was yesterday, the method has already
            // returned.
            var firstDay = lastDiagnosticDataSentDay.AddDays(1);

            var tempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A fresh GUID-named folder for each run keeps archives from separate runs apart.
            Directory.CreateDirectory(tempFolderPath);

            try
            {
                var zipFilePath = Path.Combine(tempFolderPath, appInfoProvider.AppId + ".zip");

                logArchiver.CreateArchive(zipFilePath, firstDay, yesterday);

                var zipFileSize = new FileInfo(zipFilePath).Length;

                // Sent with the file as extra form fields; the license flag is read on the UI
                // thread through the dispatcher.
                var extraFormData = new Dictionary<string, string>
                {
                    ["appVersion"] = appInfoProvider.Version.ToString(),
                    ["isPro"] = dispatcher.InvokeIfRequired(() => licenseStatusProvider.IsPro.ToString())
                };

                using var httpClient = httpClientFactory.CreateClient("DiagnosticDataSender");

                using var response = await httpClient.PostFileAsync("/add", "logsPack", zipFilePath, extraFormData, cancellationToken: cancellationToken);

                // A 413 reply is not treated as an error. The range is still marked as sent, so
                // the same oversized archive is not built and rejected again every hour.
                var isTooLarge = response.StatusCode == HttpStatusCode.RequestEntityTooLarge;
                if (!isTooLarge)
                    response.EnsureSuccessStatusCode();

                // Settings are changed and saved on the UI thread, and only after the server has
                // accepted the upload or rejected it as too large.
                dispatcher.InvokeIfRequired(() =>
                {
                    settings.LastDiagnosticDataSentDay = yesterday;

                    settingsManager.SaveSettings();
                });

                nextAttemptTime = DateTimeOffset.UtcNow + TimeSpan.FromHours(24);

                // Invariant year-month-day form: a single date when the range is one day,
                // otherwise first..last.
                var period = firstDay == yesterday ? FormattableString.Invariant($"{yesterday:yyyy-MM-dd}") : FormattableString.Invariant($"{firstDay:yyyy-MM-dd}..{yesterday:yyyy-MM-dd}");

                if (isTooLarge)
                    logger.LogWarning("Diagnostic data for {period} ({size} bytes) rejected as too large, skipped", period, zipFileSize);
                else
                    logger.LogInformation("Diagnostic data for {period} ({size} bytes) sent successfully", period, zipFileSize);
            }
            finally
            {
                try
                {
                    // A cleanup failure is logged but does not turn a finished upload into a
                    // failure.
                    Directory.Delete(tempFolderPath, recursive: true);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to delete temp folder: {tempFolderPath}", tempFolderPath);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Ignore.
        }
        catch (Exception ex)
        {
            // Logged as a warning with only the aggregated messages. nextAttemptTime stays
            // unchanged, so the next hourly tick tries again.
            logger.LogWarning("Failed to send diagnostic data: {reason}", ex.AggregateMessages());
        }
    }
}
