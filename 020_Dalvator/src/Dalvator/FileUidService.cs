/*
 * Hands out server-issued file UIDs from a stock kept in persisted settings and refills the stock
 * in the background when it runs low. A single replenish task is shared, so overlapping requests
 * trigger only one server call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Dalvator.SkrApi;
using Microsoft.Extensions.Logging;

namespace Dalvator;

[UIThread]
public sealed class FileUidService
{
    private const int MinimumStock = 3;

    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly FileUidApiClient fileUidApiClient;
    private readonly ILogger logger;
    private Task replenishTask;

    public FileUidService(SettingsManager settingsManager, FileUidApiClient fileUidApiClient, ILogger<FileUidService> logger)
    {
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.fileUidApiClient = fileUidApiClient;
        this.logger = logger;
    }

    public async Task<string> TakeAsync(CancellationToken cancellationToken)
    {
        // With an empty stock, the caller waits for the shared refill. Cancelling only abandons
        // this wait and does not stop the refill.
        if (settings.FileUids.Count == 0) await GetOrStartReplenish().WaitAsync(Timeout.InfiniteTimeSpan, cancellationToken);

        // The refill logs and swallows its own errors, so an empty stock here is the only sign
        // that it failed.
        if (settings.FileUids.Count == 0) throw new InvalidOperationException("Failed to receive file UIDs from the server.");

        var fileUid = settings.FileUids[0];
        settings.FileUids.RemoveAt(0);
        settingsManager.SaveSettings();

        // Refills ahead of need. Taking from a stock of 3 leaves 2, which is below MinimumStock,
        // so a refill starts without being awaited.
        if (settings.FileUids.Count < MinimumStock) GetOrStartReplenish();

        return fileUid;
    }

    private Task GetOrStartReplenish()
    {
        if (replenishTask == null || replenishTask.IsCompleted)
        {
            replenishTask = ReplenishAsync();
        }

        return replenishTask;
    }

    private async Task ReplenishAsync()
    {
        try
        {
            var uids = await fileUidApiClient.GetFileUids(CancellationToken.None);

            logger.LogInformation("File UIDs received from server [count={count}]", uids.Count);

            settings.FileUids.AddRange(uids);
            settingsManager.SaveSettings();
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to receive file UIDs from server");
        }
    }
}
