/*
 * Background service that fetches the user's quota whenever signalled and raises Updated on the
 * dispatcher thread with the result. Update and plan-id changes set the signal, and each wake-up
 * performs one fetch. When AppInfoProvider.IsDalvator is true the loop never runs, so Updated is
 * never raised.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalvator.BackgroundServices;
using Dalvator.SkrApi;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;

namespace Dalvator.BackgroundServices;

public sealed class UserQuotaService : BackgroundService
{
    /// <summary>
    /// Created set, so the first iteration fetches immediately. Being auto-reset, several Set calls
    /// made before a wait collapse into a single fetch.
    /// </summary>
    private readonly AsyncAutoResetEvent updateSignal = new(true);
    private readonly QuotaApiClient quotaApiClient;
    private readonly Dispatcher dispatcher;
    private readonly ILogger logger;

    public event EventHandler<UserQuotaUpdatedEventArgs> Updated;

    public UserQuotaService(
        QuotaApiClient quotaApiClient,
        ILicenseStatusProvider licenseStatusProvider,
        Dispatcher dispatcher,
        ILogger<UserQuotaService> logger)
    {
        this.quotaApiClient = quotaApiClient;
        this.dispatcher = dispatcher;
        this.logger = logger;

        // Subscribed in the constructor and never removed.
        licenseStatusProvider.CurrentPlanIdChanged += LicenseStatusProvider_CurrentPlanIdChanged;
    }

    public void Update()
    {
        updateSignal.Set();
    }

    private void LicenseStatusProvider_CurrentPlanIdChanged(object sender, EventArgs e)
    {
        Update();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (AppInfoProvider.IsDalvator)
        {
            return;
        }

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await updateSignal.WaitAsync(stoppingToken).ConfigureAwait(false);

                var quota = await quotaApiClient.GetQuota(stoppingToken).ConfigureAwait(false);

                // The earlier awaits use ConfigureAwait(false) and continue off the UI thread, so
                // the event is marshalled back for its handlers.
                dispatcher.InvokeIfRequired(() =>
                {
                    Updated?.Invoke(this, new UserQuotaUpdatedEventArgs(quota));
                });
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception ex)
            {
                // A failed fetch is only logged, and nothing retries until the next signal.
                logger.LogError(ex, "Failed to update user quota");
            }
        }
    }
}

public sealed class UserQuotaUpdatedEventArgs(QuotaDto quota) : EventArgs
{
    public QuotaDto Quota { get; } = quota;
}
