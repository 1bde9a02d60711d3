/*
 * Uploads a local file to cloud storage and returns its share link. A file UID is taken from
 * FileUidService and turned into a short URL, which goes to the clipboard before the transfer
 * starts; a dated form of the UID names the upload on the server. After the transfer, a separate
 * API call verifies it, and a clipboard failure is reported only once the upload is verified. A
 * quota-exceeded error shows a notification that matches the license, and the user's quota is
 * refreshed whatever the outcome.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Dalvator.BackgroundServices;
using Dalvator.Commands;
using Dalvator.Properties;
using Dalvator.Services.Progress;
using Dalvator.SkrApi;
using Microsoft.Extensions.Logging;

namespace Dalvator;

public class CloudFileUploadService
{
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    private readonly NotificationService notificationService;
    private readonly ClipboardService clipboardService;
    private readonly IProgressWindowService progressWindowService;
    private readonly LicenseInfoVM licenseInfoVM;
    private readonly UserQuotaService userQuotaService;
    private readonly FileUidService fileUidService;
    private readonly ILogger logger;

    public CloudFileUploadService(SettingsManager settingsManager, AppInfoProvider appInfoProvider, NotificationService notificationService, ClipboardService clipboardService, IProgressWindowService progressWindowService, LicenseInfoVM licenseInfoVM, UserQuotaService userQuotaService, FileUidService fileUidService, ILogger<CloudFileUploadService> logger)
    {
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.appInfoProvider = appInfoProvider;
        this.notificationService = notificationService;
        this.clipboardService = clipboardService;
        this.progressWindowService = progressWindowService;
        this.licenseInfoVM = licenseInfoVM;
        this.userQuotaService = userQuotaService;
        this.fileUidService = fileUidService;
        this.logger = logger;
    }

    public async Task<string> UploadFile(string filePath, CloudFileUploadType fileType, string baseFileName, string fileExtension, string windowTitle, bool isScrollingCapture = false, bool respectSilentMode = true)
    {
        // The session shows UI unless silent mode applies. Its token cancels both the wait for a
        // UID and the upload.
        using var progressSession = progressWindowService.TryShow(Resources.Progress_UploadingFileToCloud, showUi: !respectSilentMode || !settings.SilentMode);

        var fileUid = await fileUidService.TakeAsync(progressSession.Token);
        // Prefixes the UID with the current local date as ddMMyy and a slash, so UID abc becomes
        // six date digits, then '/', then abc.
        var fileUidWithDate = GetDatedUID(fileUid);
        var url = GetFileSaveShortUrl(fileUid, fileType);

        // The client gets the URL without the scroll-capture query added below. Only the clipboard
        // text and the return value carry that query.
        var apiClient = new SkrApiFileUpload(appInfoProvider.AppId, baseFileName, filePath, fileUidWithDate, (int)fileType, url, fileExtension, windowTitle, isScrollingCapture);

        try
        {
            apiClient.OnProgress += (_, percentages) => progressSession.Progress.Report(percentages);

            if (isScrollingCapture) url += "?scroll_capture=1";

            // A clipboard failure does not stop the upload. It is remembered and shown only after
            // verification succeeds, so the error is reported only for a link that works.
            var clipboardError = false;
            try
            {
                clipboardService.SetText(url);
                progressSession?.UpdateMessage(Resources.Progress_LinkToFileAlreadyInClipboard);
            }
            catch (ClipboardException e)
            {
                clipboardError = true;
                logger.LogError(e, "");
            }

            await apiClient.StartAsync(progressSession.Token);

            var apiVerifyUploadClient = new SkrApiCheckCloudFileUploadedOk(fileUidWithDate);
            var uploadCheckedOk = await apiVerifyUploadClient.StartAsync();
            // A finished transfer is not trusted on its own. A false answer from the check fails
            // the whole upload with this exception.
            if (!uploadCheckedOk) throw new Exception($"Upload verification for id {fileUidWithDate} has been failed.");

            if (clipboardError)
                notificationService.ShowError($"{Resources.Notify_FailedToCopyFileLinkToClipboard} {string.Format(Resources.Notify_FailedToCopyToClipboardExplanation, Properties.ProductResources.AppNameGenitive, Properties.ProductResources.AppName)}");
        }
        catch (OperationCanceledException)
        {
            logger.LogInformation("File upload to cloud canceled");
            throw;
        }
        catch (CloudStorageQuotaExceededException)
        {
            // Free users are pointed to buying Pro, Pro users who can still buy are pointed to an
            // upgrade, and the rest are only pointed to deleting files through history. The
            // exception is rethrown in each case.
            if (!licenseInfoVM.IsPro)
            {
                notificationService.ShowError(Resources.Notify_CloudStorageQuotaExceeded_DeleteOrBuyPro, x => x.WithCommand(new ShowSettingsWindowCommand(switchToBuyProTab: true)));
            }
            else if (licenseInfoVM.CanBuy)
            {
                notificationService.ShowError(Resources.Notify_CloudStorageQuotaExceeded_DeleteOrUpgrade, x => x.WithCommand(new ShowSettingsWindowCommand(switchToBuyProTab: true)));
            }
            else
            {
                notificationService.ShowError(Resources.Notify_CloudStorageQuotaExceeded_DeleteOnly, x => x.WithCommand(new OpenHistoryCommand()));
            }

            throw;
        }
        finally
        {
            // Runs on success, cancellation and failure alike, so the shown quota is refreshed
            // after every attempt.
            userQuotaService.Update();
        }

        return url;
    }

    private string GetDatedUID(string fileUID)
    {
        var dateStr = DateTime.Now.ToString("ddMMyy", CultureInfo.InvariantCulture);
        return dateStr + '/' + fileUID;
    }

    private string GetFileSaveShortUrl(string uid, CloudFileUploadType fileType)
    {
        return new SkrShortUrl(uid, fileType, settings).Generate();
    }
}
