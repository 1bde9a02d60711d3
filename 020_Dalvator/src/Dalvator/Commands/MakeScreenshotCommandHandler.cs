/*
 * Base class shared by the screenshot handlers: it takes a finished editing result and sends its
 * image to OCR, to a chosen file, to the configured save folder, to the clipboard or to a cloud
 * upload. PerformScreenshotEditingAction is the entry point. It builds the local and remote names
 * first, then calls the private save, clipboard and upload helpers in that order, so an upload can
 * reuse the file already written to the save folder. Settings are taken from the settings manager
 * once, at construction, and read on every call. Failures in the directory, clipboard and upload
 * steps end in a log entry and a notification instead of an exception.
 */
using AudioVideoCore;
using Common;
using Dalvator.BackgroundServices;
using Dalvator.Common;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Dalvator.Commands;

public abstract class MakeScreenshotCommandHandler
{
    protected readonly ScreenshotCapturer screenshotCapturer;
    protected readonly SettingsManager settingsManager;
    /// <summary>
    /// Captured once in the constructor, so every call reads this object rather than asking the
    /// manager again.
    /// </summary>
    protected readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    protected readonly IForegroundWindowInfoProvider foregroundWindowInfoProvider;
    protected readonly NotificationService notificationService;
    private readonly ClipboardService clipboardService;
    protected readonly AudioPlayer audioPlayer;
    protected readonly OperationStateService operationStateService;
    private readonly TemplateFileNameResolver templateFileNameResolver;
    private readonly ScreenshotFileFormatsProvider screenshotFileFormatsProvider;
    private readonly IMediator mediator;
    private readonly CloudFileUploadService cloudFileUploadService;
    protected readonly ILogger logger;

    public MakeScreenshotCommandHandler(
        ScreenshotCapturer screenshotCapturer,
        SettingsManager settingsManager,
        AppInfoProvider appInfoProvider,
        IForegroundWindowInfoProvider foregroundWindowInfoProvider,
        NotificationService notificationService,
        ClipboardService clipboardService,
        AudioPlayer audioPlayer,
        OperationStateService operationStateService,
        TemplateFileNameResolver templateFileNameResolver,
        ScreenshotFileFormatsProvider screenshotFileFormatsProvider,
        IMediator mediator,
        CloudFileUploadService cloudFileUploadService,
        ILogger logger)
    {
        this.screenshotCapturer = screenshotCapturer;
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.appInfoProvider = appInfoProvider;
        this.foregroundWindowInfoProvider = foregroundWindowInfoProvider;
        this.notificationService = notificationService;
        this.clipboardService = clipboardService;
        this.audioPlayer = audioPlayer;
        this.operationStateService = operationStateService;
        this.templateFileNameResolver = templateFileNameResolver;
        this.screenshotFileFormatsProvider = screenshotFileFormatsProvider;
        this.mediator = mediator;
        this.cloudFileUploadService = cloudFileUploadService;
        this.logger = logger;
    }

    /// <summary>
    /// The result is disposed when this method returns on any path, so every use of its image must
    /// happen inside this block. DoOcr and SaveToFile finish early; for other actions the file,
    /// clipboard and cloud steps each test their own condition. Example: a Default action with the
    /// File and Cloud flags set saves into ScreenshotSavePath, skips the clipboard, and uploads
    /// that same file, which is kept afterwards.
    /// </summary>
    protected async Task PerformScreenshotEditingAction(ScreenshotEditingResult result, string windowTitle, bool isScrollingCapture = false)
    {
        using (result)
        {
            var remoteBaseFileName = GetRemoteBaseFileName();
            var localFileName = GetLocalFileName(windowTitle);
            // Taken from the local name so that a temporary upload file gets the same format
            // extension that SaveScreenshotToFile dispatches on.
            var fileExtension = Path.GetExtension(localFileName);

            string path = null;

            if (settings.PlaySound && !settings.SilentMode)
            {
                // Don't wait to finish.
                audioPlayer.PlayAsync(ProductResources.ShutterClick);
            }

            if (result.Action == ScreenshotEditingAction.DoOcr)
            {
                // OCR always works from a PNG temp file, whatever format is configured, and the
                // temp file is disposed only after the OCR command has been awaited.
                using var tempFile = new TempFile(".png");
                SaveScreenshotToFile(result.Image, tempFile.Path);
                await mediator.Send(new DoOcrCommand(tempFile.Path));
                return;
            }
            else if(result.Action == ScreenshotEditingAction.SaveToFile)
            {
                // Saving to an explicit path skips the save folder, clipboard and cloud steps
                // entirely.
                SaveScreenshotToFile(result.Image, result.Path);
                return;
            }

            // Writing to the save folder needs the File flag, and only these three actions
            // qualify; the saved path is kept for the upload step below.
            if (settings.ScreenshotSaveType.HasFlag(ScreenshotSaveType.File) && result.Action.In(
                ScreenshotEditingAction.Default, 
                ScreenshotEditingAction.CopyToClipboard, 
                ScreenshotEditingAction.UploadToCloud))
            {
                var dir = settings.ScreenshotSavePath;
                path = Path.Combine(dir, localFileName);

                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to create directory \"{dir}\" for saving screenshot", dir);
                    // The message shows only the drive root, with its trailing backslash trimmed;
                    // returning here also skips the clipboard and upload steps.
                    notificationService.ShowError(string.Format(Resources.Notify_ScreenshotPathNotAccessible, Path.GetPathRoot(path).TrimEnd('\\')));
                    return;
                }

                SaveScreenshotToFile(result.Image, path);
            }

            if (result.Action == ScreenshotEditingAction.CopyToClipboard || 
                (result.Action == ScreenshotEditingAction.Default && settings.ScreenshotSaveType.HasFlag(ScreenshotSaveType.Clipboard)))
            {
                CopyScreenshotToClipboard(result.Image);
            }

            if (result.Action == ScreenshotEditingAction.UploadToCloud || 
                (result.Action == ScreenshotEditingAction.Default && settings.ScreenshotSaveType.HasFlag(ScreenshotSaveType.Cloud)))
            {
                var isFileInTempFolder = false;

                try
                {
                    if (path == null)
                    {
                        // No saved copy exists, so the image goes to a GUID-named file in the temp
                        // folder, and the flag marks it to be moved or deleted later.
                        path = Path.GetTempPath() + Guid.NewGuid() + fileExtension;
                        isFileInTempFolder = true;

                        SaveScreenshotToFile(result.Image, path);
                    }

                    try
                    {
                        // A cancelled upload is ignored silently; any other failure is logged, and
                        // the user is told where the image ended up.
                        await UploadScreenshotToCloudAsync(path, remoteBaseFileName, windowTitle, isScrollingCapture);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to upload screenshot to cloud");

                        if (isFileInTempFolder)
                        {
                            // The desktop copy takes the configured local file name, not the GUID
                            // temp name.
                            var desktopFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), localFileName);

                            try
                            {
                                // After a successful move, the finally block's delete targets a
                                // path that no longer exists, which File.Delete treats as a no-op.
                                File.Move(path, desktopFilePath);

                                logger.LogInformation("Screenshot successfully moved to desktop: {path}", desktopFilePath);

                                notificationService.ShowError(
                                    Resources.Notify_FailedToUploadScreenshotAndStoredOnDesktop,
                                    x => x.WithCommand(new OpenFolderWithFileSelectedCommand(desktopFilePath)));
                            }
                            catch (Exception ex2)
                            {
                                logger.LogError(ex2, "Failed to move screenshot to desktop");

                                notificationService.ShowError(Resources.Notify_FailedToUploadScreenshot);
                            }
                        }
                        else
                        {
                            // The image is already in the user's save folder, so the notice links
                            // to that file and nothing is moved.
                            notificationService.ShowError(
                                Resources.Notify_FailedToUploadScreenshotAndStoredInUserFolder,
                                x => x.WithCommand(new OpenFolderWithFileSelectedCommand(path)));
                        }
                    }
                }
                finally
                {
                    // Runs after success, cancellation or failure; only temp-folder files are
                    // removed, and a failed delete is ignored.
                    if (isFileInTempFolder)
                    {
                        try
                        {
                            // If everything is done, we no longer need this file.
                            File.Delete(path);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }

    protected string GetLocalFileName(string windowTitle)
    {
        // The configured format decides the extension passed to the template resolver, together
        // with the save folder, the current local time and the window title.
        var fileExtension = screenshotFileFormatsProvider.GetFileExtension(settings.ScreenshotFileFormat);

        return templateFileNameResolver.Resolve(
            settings.ScreenshotFileNameTemplate,
            settings.ScreenshotSavePath,
            fileExtension,
            new FileNameTemplateArgs(DateTime.Now, windowTitle));
    }

    protected string GetRemoteBaseFileName()
    {
        // Invariant culture keeps the day-month-year and HHmmss digits fixed whatever the user's
        // locale; the result fills the product's base-name format.
        return string.Format(ProductResources.ScreenshotBaseFileName, DateTime.Now.ToString("dd-MM-yyyy HHmmss", CultureInfo.InvariantCulture));
    }

    private void SaveScreenshotToFile(RawImage image, string path)
    {
        var startTimestamp = Stopwatch.GetTimestamp();

        unsafe
        {
            // Only the first plane and its stride are used. The pin must outlive the bitmap, and
            // because using declarations are disposed in reverse order, the pin is released after
            // the bitmap.
            using var imageDataHandle = image.Data[0].Pin();

            // This Bitmap constructor wraps the pinned pixels in place as 32-bit ARGB and does not
            // copy them.
            using var bmp = new System.Drawing.Bitmap(
                image.Format.Width,
                image.Format.Height,
                image.Stride[0],
                System.Drawing.Imaging.PixelFormat.Format32bppArgb,
                new IntPtr(imageDataHandle.Pointer));

            // Lowercased so that an upper-case extension still matches; any format other than .png
            // or .jpg throws, and this class does not catch that exception.
            var format = Path.GetExtension(path).ToLowerInvariant();

            switch (format)
            {
                case ".png":
                    bmp.SaveAsPng(path);
                    break;

                case ".jpg":
                    bmp.SaveAsJpeg(path, settings.JpegQualityLevel);
                    break;

                default:
                    throw new InvalidOperationException($"Unsupported screenshot file format: {format}.");
            }

            logger.LogInformation("Screenshot saved to file \"{path}\" [time={time}ms]", path, startTimestamp.GetDurationInWholeMillisecondsSince());
        }
    }

    private void CopyScreenshotToClipboard(RawImage image)
    {
        // Only ClipboardException is handled here; any other exception propagates to the caller of
        // PerformScreenshotEditingAction.
        try
        {
            var startTimestamp = Stopwatch.GetTimestamp();

            clipboardService.SetImage(image);

            logger.LogInformation("Screenshot copied to clipboard [time={time}ms]", startTimestamp.GetDurationInWholeMillisecondsSince());
        }
        catch (ClipboardException ex)
        {
            logger.LogError(ex, "");

            notificationService.ShowError(
                Resources.Notify_FailedToCopyScreenshotToClipboard + " " +
                string.Format(Resources.Notify_FailedToCopyToClipboardExplanation, ProductResources.AppNameGenitive, ProductResources.AppName));
        }
    }

    private async Task UploadScreenshotToCloudAsync(string path, string friendlyBaseFileName, string windowTitle, bool isScrollingCapture)
    {
        var startTimestamp = Stopwatch.GetTimestamp();

        // When title upload is turned off, an empty string is sent in place of the real title.
        if (!settings.UploadWindowTitle)
        {
            windowTitle = "";
        }

        var url = await cloudFileUploadService.UploadFile(
            path,
            CloudFileUploadType.Screenshot,
            friendlyBaseFileName,
            Path.GetExtension(path),
            windowTitle,
            isScrollingCapture,
            true);

        // The timing covers only the upload; opening the browser below is not included.
        logger.LogInformation("Screenshot uploaded to cloud [time={time}ms]", startTimestamp.GetDurationInWholeMillisecondsSince());

        // Silent mode stops the returned URL from opening even when the setting asks for it.
        if (settings.OpenScreenshotInBrowser && !settings.SilentMode)
        {
            await mediator.Send(new OpenUrlInBrowserCommand(url));
        }
    }
}
