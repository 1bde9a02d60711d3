/*
 * Works out whether the app runs in a paid mode, either from an online user subscription or from
 * an activated license key kept in settings, and raises change events when that result shifts.
 * Interactive key operations take the writer side of an async reader-writer lock and first cancel
 * any background checks. Background license key checks take the reader side, using a token linked
 * to the current checks source. Paths that change license settings save them and then call
 * UpdateProStatus. Buying or activating a subscription opens a browser page and then polls the
 * user endpoint for up to five minutes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Dalvator.Commands;
using Dalvator.Common;
using Dalvator.SkrApi;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Nito.AsyncEx;
using UrlHelper = Dalvator.Common.UrlHelper;

namespace Dalvator;

[UIThread]
public class LicenseManager : ILicenseStatusProvider
{
    /// <summary>
    /// Markers that surround the key inside pasted text; GetLicenseKeyFromText returns only the
    /// text between them.
    /// </summary>
    private const string LicenseKeyBeginSequence = "SkLkBs";
    private const string LicenseKeyEndSequence = "SkLkEs";

    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    private readonly UserApiClient userApiClient;
    private readonly LicenseKeyApiClient licenseKeyApiClient;
    private readonly NotificationService notificationService;
    private readonly IMediator mediator;
    private readonly ILogger logger;

    /// <summary>
    /// Readers are background license key checks, which may run together; writers are interactive
    /// activate and deactivate operations, which run alone.
    /// </summary>
    private readonly AsyncReaderWriterLock rwLock = new();
    /// <summary>
    /// Replaced by EnterInteractiveAsync; cancelling it aborts the license key checks that linked
    /// to it.
    /// </summary>
    private CancellationTokenSource checksCts = new();
    /// <summary>
    /// Plain flag, not synchronized: while a polling loop is running, another call to
    /// WaitForSubscriptionActivation returns at once.
    /// </summary>
    private bool isUserSubscriptionActivationInProgress;

    public event EventHandler? IsProChanged;
    public event EventHandler? CurrentPlanIdChanged;
    public event EventHandler? LicenseActivationTypeChanged;

    public bool IsPro { get; private set; }
    public string CurrentPlanId { get; private set; } = "";
    public LicenseActivationType LicenseActivationType { get; private set; }

    public LicenseManager(
        SettingsManager settingsManager, AppInfoProvider appInfoProvider, UserApiClient userApiClient,
        LicenseKeyApiClient licenseKeyApiClient, NotificationService notificationService, IMediator mediator,
        ILogger<LicenseManager>? logger)
    {
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.appInfoProvider = appInfoProvider;
        this.userApiClient = userApiClient;
        this.licenseKeyApiClient = licenseKeyApiClient;
        this.notificationService = notificationService;
        this.mediator = mediator;
        this.logger = (ILogger?)logger ?? NullLogger.Instance;

        // The properties start as Free with an empty plan, so persisted settings may change them
        // here; logAlways makes sure the starting state is logged even when it stays Free.
        UpdateProStatus(true);
    }

    // planId is the identifier of the selected subscription
    // If isYearly is null, then the page with all subscriptions will be opened
    public async Task BuySubscription(string? planId = null, bool? isYearly = null, string? utmTag = null,
        CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Buying user subscription: plan={planId}, isYearly={isYearly}", planId, isYearly);

        // With isYearly set, the plan-specific URL gets the app id, the plan id and 1 for yearly
        // or 0 otherwise; without it, the plans page gets only the app id.
        var url = isYearly is not null
            ? string.Format(
                ProductUrl.Resolve(Dalvator.Properties.ProductResources.Settings_BuyPro_BuySubscriptionUrl),
                appInfoProvider.AppId,
                planId,
                isYearly.Value ? 1 : 0)
            : string.Format(
                ProductUrl.Resolve(Dalvator.Properties.ProductResources.Settings_BuyPro_SubscriptionPlansUrl),
                appInfoProvider.AppId);
        url = url.AddQueryString(utmTag);

        await mediator.Send(new OpenUrlInBrowserCommand(url), cancellationToken);

        // Returns only after polling ends, whether by success, timeout, error or cancellation.
        await WaitForSubscriptionActivation(cancellationToken);
    }

    public async Task ActivateExistingSubscription(CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Activating existing user subscription");

        // Uses the buy URL with an empty plan id and the yearly flag set to 1.
        var url = string.Format(
            ProductUrl.Resolve(Dalvator.Properties.ProductResources.Settings_BuyPro_BuySubscriptionUrl),
            appInfoProvider.AppId,
            "",
            1
        );

        // No utm tag for an existing subscription

        await mediator.Send(new OpenUrlInBrowserCommand(url), cancellationToken);

        // Polling counts as success only when the plan id differs from the one stored before the
        // call, for example "" becoming a real plan.
        await WaitForSubscriptionActivation(cancellationToken);
    }

    public async Task<bool> CheckUserSubscription(CancellationToken cancellationToken)
    {
        try
        {
            return await CheckUserSubscriptionCore(true, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed to check user subscription");

            // Offline grace rule: the cached active subscription is dropped only if the last
            // success is more than 7 days old, or more than 2 hours in the future because the
            // clock moved back. Example: last success 8 days ago gives false here; 3 days ago
            // rethrows and keeps the cached state.
            var timeSinceLastMinute = DateTimeOffset.UtcNow - settings.User.LastSuccessfulCheckAt;
            if ((timeSinceLastMinute > TimeSpan.FromDays(7) || timeSinceLastMinute < -TimeSpan.FromHours(2)) &&
                settings.User.SubscriptionActive)
            {
                settings.User.SubscriptionActive = false;
                settingsManager.SaveSettings();

                logger.LogInformation(
                    "Unable to perform online user subscription check; treating the subscription as inactive.");

                UpdateProStatus();

                // The subscription is considered inactive from this point on
                return false;
            }
            else
            {
                throw;
            }
        }
    }

    public async Task<LicenseKeyStatusCode> ActivateLicenseKey(string key)
    {
        // Taking the writer lock cancels running key checks first, so activation does not overlap
        // a check that writes the same settings.
        using (await EnterInteractiveAsync())
        {
            var status = await ActivateLicenseKeyCore(key);

            switch (status)
            {
                case LicenseKeyStatusCode.Activated:
                    logger.LogInformation("License key activated ({plan}), valid until {expiresAt}",
                        settings.LicenseKey.PlanId,
                        settings.LicenseKey.ExpiresAt.ToString("u"));

                    // Status is recomputed only on success, because ActivateLicenseKeyCore saves
                    // settings only when the code is Activated.
                    UpdateProStatus();
                    break;
                default:
                    logger.LogError("Failed to activate license key: {code}", status);

                    break;
            }

            return status;
        }
    }

    public async Task<bool> CheckLicenseKey(CancellationToken cancellationToken)
    {
        // The check stops either when the caller cancels or when an interactive operation replaces
        // checksCts.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, checksCts.Token);
        using (await rwLock.ReaderLockAsync(cts.Token))
        {
            try
            {
                var response =
                    await licenseKeyApiClient.CheckLicenseKey(
                        settings.LicenseKey.Key, MachineId.Id, appInfoProvider.AppId, cts.Token);
                // A null response counts as invalid and clears the plan id.
                var valid = response?.Code == LicenseKeyStatusCode.Activated;
                settings.LicenseKey.Valid = valid;
                settings.LicenseKey.PlanId = response?.PlanId ?? "";

                // Records the time of any online answer, including an invalid one; the 7-day grace
                // window below is measured from it.
                settings.LicenseKey.LastSuccessfulCheckAt = DateTimeOffset.UtcNow;

                settingsManager.SaveSettings();

                logger.LogInformation("License key checked: {status}",
                    valid ? $"valid ({settings.LicenseKey.PlanId})" : "invalid");

                UpdateProStatus();

                return valid;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to check license key");

                // Same grace rule as the subscription check: mark the key invalid only when it was
                // valid and the last success is over 7 days old or over 2 hours in the future;
                // otherwise rethrow and keep the cached value.
                var timeSinceLastMinute = DateTimeOffset.UtcNow - settings.LicenseKey.LastSuccessfulCheckAt;
                if ((timeSinceLastMinute > TimeSpan.FromDays(7) || timeSinceLastMinute < -TimeSpan.FromHours(2)) &&
                    settings.LicenseKey.Valid)
                {
                    settings.LicenseKey.Valid = false;
                    settingsManager.SaveSettings();

                    logger.LogInformation(
                        "Unable to perform online license key check; treating the key as invalid.");

                    UpdateProStatus();

                    // Key is invalid from this point on
                    return false;
                }
                else
                {
                    throw;
                }
            }
        }
    }

    public async Task DeactivateLicenseKey()
    {
        using (await EnterInteractiveAsync())
        {
            try
            {
                // The local key is cleared only after the server call returns; if it throws,
                // settings stay unchanged and an error with a support-page command is shown.
                await licenseKeyApiClient.DeactivateLicenseKey(settings.LicenseKey.Key, MachineId.Id,
                    appInfoProvider.AppId);

                settings.LicenseKey = new LicenseKey();

                settingsManager.SaveSettings();

                logger.LogInformation("License key deactivated");

                UpdateProStatus();

                notificationService.ShowMessage(Dalvator.Properties.Resources.Notify_LicenseKeyDeactivated);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to deactivate license key");
                notificationService.ShowError(Dalvator.Properties.Resources.Notify_FailedToDeactivateLicenseKey,
                    x => { x.WithCommand(new OpenSupportPageCommand()); });
            }
        }
    }

    #region Helpers

    private async Task<LicenseKeyStatusCode> ActivateLicenseKeyCore(string key)
    {
        // Reduces pasted text to the encoded key between the markers; an empty result means the
        // markers or the payload were not accepted.
        key = GetLicenseKeyFromText(key);
        if (string.IsNullOrEmpty(key))
        {
            return LicenseKeyStatusCode.InvalidFormat;
        }

        try
        {
            var response = await licenseKeyApiClient.ActivateLicenseKey(key, MachineId.Id, appInfoProvider.AppId);
            if (response.Code == LicenseKeyStatusCode.Activated)
            {
                // Stores the extracted key, not the raw pasted text, with the end date and plan id
                // from the response.
                settings.LicenseKey = new LicenseKey(key, response.EndDate, default, true, response.PlanId);

                settingsManager.SaveSettings();
            }

            // Non-activated codes are returned without touching settings.
            return response.Code;
        }
        catch (NetworkException exception)
        {
            logger.LogError(exception, "Failed to activate license key");

            return LicenseKeyStatusCode.NetworkError;
        }
        catch (ServerResponseException exception)
        {
            logger.LogError(exception, "Failed to activate license key");

            return LicenseKeyStatusCode.InvalidResponse;
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed to activate license key");

            return LicenseKeyStatusCode.UnknownError;
        }
    }

    private static string GetLicenseKeyFromText(string text)
    {
        try
        {
            // Line breaks are removed so that a key wrapped across lines is joined before the
            // markers are searched.
            text = text.Replace("\r", "").Replace("\n", "");
            var start = text.IndexOf(LicenseKeyBeginSequence);
            if (start < 0)
                return "";

            start += LicenseKeyBeginSequence.Length;
            // The end marker is searched only after the begin marker, so an end marker that
            // appears earlier is ignored.
            var end = text.IndexOf(LicenseKeyEndSequence, start);
            if (end < 0)
                return "";

            var key = text.Substring(start, end - start);
            // Invalid base64 throws FormatException, which the empty catch turns into "". Example:
            // "fooSkLkBsQUJDSkLkEsbar" yields "QUJD", which decodes to three characters and is
            // accepted.
            var bytes = Convert.FromBase64String(key);
            var decoded = Encoding.UTF8.GetString(bytes);
            // A payload that decodes to zero or one character is rejected; the encoded key is what
            // gets returned.
            if (decoded.Length > 1)
                return key;
        }
        catch
        {
        }

        return "";
    }

    private async Task<bool> CheckUserSubscriptionCore(bool withRetry, CancellationToken cancellationToken)
    {
        // Polling passes withRetry false, so each attempt stays short and the loop does the
        // retrying.
        var user = await userApiClient.GetUser(withRetry, cancellationToken);
        // A null user replaces the stored user with a new default User, which drops earlier
        // subscription data.
        settings.User = user != null ? new User(user) : new User();
        // Set even when no user is found, since the check itself succeeded.
        settings.User.LastSuccessfulCheckAt = DateTimeOffset.UtcNow;
        settingsManager.SaveSettings();

        var subscriptionActive = settings.User.SubscriptionActive;
        logger.LogInformation("User subscription checked: {status}",
            user == null
                ? "not found"
                : subscriptionActive
                    ? $"active ({settings.User.PlanId})"
                    : "inactive");

        UpdateProStatus();

        return subscriptionActive;
    }

    // Acquires exclusive lock to allow the operation to proceed safely
    private async Task<IDisposable> EnterInteractiveAsync()
    {
        // The writer request is queued before the old source is cancelled. Cancelling makes
        // running checks give up and release their reader locks so the writer can proceed, and
        // later checks link to the new source.
        var writerLock = rwLock.WriterLockAsync();

        var oldChecksCts = checksCts;
        checksCts = new CancellationTokenSource();
        oldChecksCts.Cancel();
        oldChecksCts.Dispose();

        return await writerLock;
    }

    private void UpdateProStatus(bool logAlways = false)
    {
        var previousLicenseActivationType = LicenseActivationType;
        var previousIsPro = IsPro;
        var previousCurrentPlanId = CurrentPlanId;

        // A subscription wins over a license key. Example: subscription active and key valid gives
        // Subscription with the user's plan id.
        if (settings.User.SubscriptionActive)
        {
            LicenseActivationType = LicenseActivationType.Subscription;
            CurrentPlanId = settings.User.PlanId;
        }
        else if (settings.LicenseKey.Valid)
        {
            LicenseActivationType = LicenseActivationType.LicenseKey;
            CurrentPlanId = settings.LicenseKey.PlanId;
        }
        else
        {
            LicenseActivationType = LicenseActivationType.Free;
            CurrentPlanId = "";
        }

        IsPro = LicenseActivationType != LicenseActivationType.Free;

        // Logs on a change of type or plan, or when forced; an IsPro change always comes with a
        // type change.
        if (LicenseActivationType != previousLicenseActivationType ||
            CurrentPlanId != previousCurrentPlanId ||
            logAlways)
        {
            logger.LogInformation("License: {LicenseActivationType}{plan}",
                LicenseActivationType,
                LicenseActivationType == LicenseActivationType.Free ? "" : " (" + CurrentPlanId + ")");
        }

        // Events fire only after all three properties are updated, so handlers read a consistent
        // state.
        if (LicenseActivationType != previousLicenseActivationType)
        {
            LicenseActivationTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        if (IsPro != previousIsPro)
        {
            IsProChanged?.Invoke(this, EventArgs.Empty);
        }

        if (CurrentPlanId != previousCurrentPlanId)
        {
            CurrentPlanIdChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private async Task WaitForSubscriptionActivation(CancellationToken cancellationToken)
    {
        if (isUserSubscriptionActivationInProgress)
        {
            return;
        }

        // At most about 60 checks in five minutes, fewer because each request also takes time.
        var waitDuration = TimeSpan.FromMinutes(5);
        var waitInterval = TimeSpan.FromSeconds(5);
        isUserSubscriptionActivationInProgress = true;
        var planId = settings.User.PlanId;
        try
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed < waitDuration)
            {
                // An already active subscription with an unchanged plan id does not count, so the
                // loop keeps polling until timeout.
                if (await CheckUserSubscriptionCore(false, cancellationToken) &&
                    settings.User.PlanId != planId)
                {
                    notificationService.ShowMessage(Dalvator.Properties.Resources.Notify_ProActivated);

                    return;
                }

                // Cancellation during the delay throws and propagates to the caller.
                await Task.Delay(waitInterval, cancellationToken);
            }

            // The timeout is logged only when no subscription is active at the end.
            if (!settings.User.SubscriptionActive)
                logger.LogInformation(
                    "Failed to activate user subscription after {minutes} minutes",
                    waitDuration.TotalMinutes);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception exception)
        {
            // Other errors are logged and swallowed, so the calling method completes normally.
            logger.LogError(exception, "Failed to activate user subscription");
        }
        finally
        {
            // Cleared on every exit, so a later purchase can start a new polling loop.
            isUserSubscriptionActivationInProgress = false;
        }
    }

    #endregion
}
