/*
 * Background loop, run through the dispatcher, that asks LicenseManager whether the user's
 * subscription is active and decides when to ask again. delay carries the wait chosen by the
 * previous step, where zero means check now. An active subscription waits 24 hours and an inactive
 * one waits until woken. A failure retries after 3 hours. A change of activation type sets
 * wakeSignal and ends the current wait early.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalvator.BackgroundServices;
using Dalvator.Common;
using Microsoft.Extensions.Hosting;
using Nito.AsyncEx;

namespace Dalvator.BackgroundServices;

public sealed class UserSubscriptionChecker : BackgroundService
{
    private static readonly TimeSpan ActiveSubscriptionCheckInterval = TimeSpan.FromHours(24);
    private static readonly TimeSpan InactiveSubscriptionCheckInterval = Timeout.InfiniteTimeSpan;
    private static readonly TimeSpan FailedCheckInterval = TimeSpan.FromHours(3);

    /// <summary>
    /// Created unset, so the loop sleeps until a timeout or an activation-type change.
    /// </summary>
    private readonly AsyncAutoResetEvent wakeSignal = new(false);
    private readonly LicenseManager licenseManager;
    private readonly Settings settings;
    private readonly Dispatcher dispatcher;

    public UserSubscriptionChecker(LicenseManager licenseManager, Settings settings, Dispatcher dispatcher)
    {
        this.licenseManager = licenseManager;
        this.settings = settings;
        this.dispatcher = dispatcher;

        licenseManager.LicenseActivationTypeChanged += LicenseManager_LicenseActivationTypeChanged;
    }

    private void LicenseManager_LicenseActivationTypeChanged(object sender, EventArgs e)
    {
        wakeSignal.Set();
    }

    /// <summary>
    /// The loop starts on the dispatcher; its awaits have no ConfigureAwait(false), so they resume
    /// on the dispatcher's context.
    /// </summary>
    protected override Task ExecuteAsync(CancellationToken stoppingToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        return ExecuteOnUIAsync(stoppingToken);
    });

    private async Task ExecuteOnUIAsync(CancellationToken stoppingToken)
    {
        var firstRun = true;
        var delay = TimeSpan.Zero;

        while (!stoppingToken.IsCancellationRequested)
        {
            // The first pass always checks. Later passes with any activation type other than
            // Subscription wait until woken.
            if (licenseManager.LicenseActivationType != LicenseActivationType.Subscription && !firstRun)
            {
                delay = Timeout.InfiniteTimeSpan;
            }
            else
            {
                // No need to check subscription status if it is active and the last check was successful
                if (settings.User.SubscriptionActive && !firstRun)
                {
                    // Example: last success at 10:00 and now 15:00 with delay zero gives a delay
                    // of 19 hours. If now plus delay already passes that time, delay is kept.
                    var lastTimeCheckIsValidUntil = settings.User.LastSuccessfulCheckAt + ActiveSubscriptionCheckInterval;
                    var now = DateTimeOffset.UtcNow;

                    if (now + delay < lastTimeCheckIsValidUntil)
                    {
                        delay = lastTimeCheckIsValidUntil - now;
                    }
                }
            }

            if (delay != TimeSpan.Zero)
            {
                // Delay is reset to zero after the wait, so the next pass recomputes it before
                // checking.
                await wakeSignal.WaitAsync(delay, stoppingToken);
                delay = TimeSpan.Zero;
            }
            else
            {
                try
                {
                    var hasSubscription = await licenseManager.CheckUserSubscription(stoppingToken);
                    delay = hasSubscription ? ActiveSubscriptionCheckInterval : InactiveSubscriptionCheckInterval;
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    // Cancellation caused by stopping ends the loop.
                    break;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation not caused by stoppingToken retries on the next pass.
                    delay = TimeSpan.Zero;
                }
                catch
                {
                    // Any other failure retries after 3 hours.
                    delay = FailedCheckInterval;
                }

                // Cleared only after a check attempt, so a wait on the first pass is impossible.
                firstRun = false;
            }
        }
    }
}
