/*
 * Takes the result of a screenshot edit and sends the image where the chosen action and the
 * save-type settings direct: to an AI or OCR command through a temporary PNG, to an explicit path,
 * or to the configured folder, the clipboard and the cloud. The folder save runs before the
 * clipboard and cloud steps, so an upload can reuse the saved file. Without a saved file, the
 * upload writes a temporary one and deletes it afterwards. If that upload fails, the handler tries
 * to move the temporary file to the desktop. Derived handlers reach the shared services through
 * the protected fields.
 */
using AudioVideoCore;
using Common;
using MediatR;
using Microsoft.Extensions.Logging;
using VelreTix.BackgroundServices;
using VelreTix.Common;
using VelreTix.SkrChildApp;
using System;
using System.Buffers;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace VelreTix.Commands
{
    public abstract class MakeScreenshotCommandHandler
    {
        protected readonly IIPCProxy videoModule;
        protected readonly SettingsManager settingsManager;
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
        protected readonly ILogger logger;

        public MakeScreenshotCommandHandler(VideoModuleAppProxy videoModule, SettingsManager settingsManager, AppInfoProvider appInfoProvider,
            IForegroundWindowInfoProvider foregroundWindowInfoProvider, NotificationService notificationService, ClipboardService clipboardService,
            AudioPlayer audioPlayer, OperationStateService operationStateService, TemplateFileNameResolver templateFileNameResolver,
            ScreenshotFileFormatsProvider screenshotFileFormatsProvider, IMediator mediator, ILogger logger)
        {
            this.videoModule = videoModule;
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
            this.logger = logger;
        }

        /// <summary>
        /// The using block disposes the result on every exit path, including each early return
        /// below. Every branch reads result.Image, so all image work must finish inside this block.
        /// </summary>
        protected async Task PerformScreenshotEditingAction(ScreenshotEditingResult result, string windowTitle)
        {
            using (result)
            {
                string remoteBaseFileName = GetRemoteBaseFileName();
                string localFileName = GetLocalFileName(windowTitle);
                // Holds only the extension of the local name, such as ".jpg". A temporary upload
                // file gets it appended, so that file is written in the same format as a folder
                // save.
                string fileName = Path.GetExtension(localFileName);
                string path = null;

                if (settings.PlaySound && !settings.SilentMode)
                {
                    // The call is not awaited, so the handler goes on at once.
                    audioPlayer.PlayAsync(Properties.Resources.ShutterClick);
                }

                if (result.Action == ScreenshotEditingAction.AskAi)
                {
                    // The image is written as PNG to a temporary path, and only that path is
                    // handed to the command. The handler returns right after the send, so no
                    // folder, clipboard or cloud step runs for this action.
                    using (var file = new TempFile(".png"))
                    {
                        SaveScreenshotToFile(result.Image, file.Path);
                        await mediator.Send(new AskAiCommand(file.Path));
                        return;
                    }
                }

                if (result.Action == ScreenshotEditingAction.DoOcr)
                {
                    using (var file = new TempFile(".png"))
                    {
                        SaveScreenshotToFile(result.Image, file.Path);
                        await mediator.Send(new DoOcrCommand(file.Path));
                        return;
                    }
                }

                // An explicit save uses the path from the editing result, and its extension picks
                // the encoder. No other destination is used.
                if (result.Action == ScreenshotEditingAction.SaveToFile)
                {
                    SaveScreenshotToFile(result.Image, result.Path);
                    return;
                }

                // The folder save runs only for the actions that go on to the clipboard or cloud
                // steps. Because it sets path, a later upload sends this file instead of writing a
                // temporary one.
                if (settings.ScreenshotSaveType.HasFlag(ScreenshotSaveType.File) &&
                    result.Action.In(ScreenshotEditingAction.Default, ScreenshotEditingAction.CopyToClipboard, ScreenshotEditingAction.UploadToCloud))
                {
                    var saveDir = settings.ScreenshotSavePath;
                    path = Path.Combine(saveDir, localFileName);

                    // If the folder can't be created, the handler returns here, so the clipboard
                    // and cloud steps are skipped too.
                    try
                    {
                        Directory.CreateDirectory(saveDir);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to create directory \"{dir}\" for saving screenshot", saveDir);
                        // The root is trimmed for display, so "D:\Shots\a.png" gives "D:\", which
                        // becomes "D:".
                        notificationService.ShowError(string.Format(Properties.Resources.Notify_ScreenshotPathNotAccessible,
                            Path.GetPathRoot(path).TrimEnd('\\'))); //Local file path may contain folders or filename that were inaccessible
                        return;
                    }

                    SaveScreenshotToFile(result.Image, path);
                }

                // Copies when the action asks for it explicitly, or when the action is Default and
                // the Clipboard flag is set.
                if (result.Action == ScreenshotEditingAction.CopyToClipboard ||
                    (result.Action == ScreenshotEditingAction.Default && settings.ScreenshotSaveType.HasFlag(ScreenshotSaveType.Clipboard)))
                {
                    CopyScreenshotToClipboard(result.Image);
                }

                if (result.Action == ScreenshotEditingAction.UploadToCloud ||
                    (result.Action == ScreenshotEditingAction.Default && settings.ScreenshotSaveType.HasFlag(ScreenshotSaveType.Cloud)))
                {
                    bool isFileInTempFolder = false;

                    try
                    {
                        // path is still null when no folder save happened, for example when the
                        // action is UploadToCloud but the File flag is off.
                        if (path == null)
                        {
                            // GetTempPath ends with a separator, so this gives "<temp>\<guid>.png"
                            // for PNG settings.
                            path = Path.GetTempPath() + Guid.NewGuid().ToString() + fileName;
                            isFileInTempFolder = true;
                            SaveScreenshotToFile(result.Image, path);
                        }

                        try
                        {
                            await UploadScreenshotToCloudAsync(path, remoteBaseFileName, windowTitle);
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled upload ends silently, and the finally block still
                            // removes the temporary file.
                            return;
                        }
                        catch (Exception)
                        {
                            if (isFileInTempFolder)
                            {
                                // The desktop copy keeps the template-based local name, not the
                                // GUID name of the temporary file.
                                var desktopFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), localFileName);

                                try
                                {
                                    File.Move(path, desktopFilePath);
                                    logger.LogInformation("Screenshot successfully moved to desktop: {path}", desktopFilePath);
                                    notificationService.ShowError(Properties.Resources.Notify_FailedToUploadScreenshotAndStoredOnDesktop,
                                        x => x.WithCommand(new OpenFolderWithFileSelectedCommand(desktopFilePath)));
                                    // After a successful move, the finally block's delete targets
                                    // a path that no longer exists. File.Delete does not report
                                    // that as an error.
                                    return;
                                }
                                catch (Exception ex)
                                {
                                    logger.LogError(ex, "Failed to move screenshot to desktop");
                                }

                                // Reached only when the move fails. The temporary file is then
                                // deleted in the finally block, and no copy is kept.
                                notificationService.ShowError(Properties.Resources.Notify_FailedToUploadScreenshot);
                                return;
                            }

                            // The file came from the folder save and is still there, so the notice
                            // points to it.
                            notificationService.ShowError(Properties.Resources.Notify_FailedToUploadScreenshotAndStoredInUserFolder,
                                x => x.WithCommand(new OpenFolderWithFileSelectedCommand(path)));
                            return;
                        }
                    }
                    finally
                    {
                        if (isFileInTempFolder)
                        {
                            try
                            {
                                // Delete errors are swallowed so that cleanup can't replace the
                                // outcome already reported.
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

        /// <summary>
        /// The extension comes from the format setting. The template is resolved against the save
        /// folder with the current local time and the window title.
        /// </summary>
        protected string GetLocalFileName(string windowTitle)
        {
            var fileExtension = screenshotFileFormatsProvider.GetFileExtension(settings.ScreenshotFileFormat);
            var fileName = templateFileNameResolver.Resolve(settings.ScreenshotFileNameTemplate, settings.ScreenshotSavePath, fileExtension,
                new FileNameTemplateArgs(DateTime.Now, windowTitle));
            return fileName;
        }

        /// <summary>
        /// The timestamp is day-month-year, then hours, minutes and seconds in 24-hour form,
        /// formatted with the invariant culture so the name does not depend on the user's locale.
        /// </summary>
        protected string GetRemoteBaseFileName()
        {
            var now = DateTime.Now;
            return string.Format(Properties.Resources.ScreenshotBaseFileName, now.ToString("dd-MM-yyyy HHmmss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The Bitmap wraps the pinned pixels of the first plane and assumes 32-bit ARGB rows of
        /// the given stride. Because the using blocks dispose in reverse order, the bitmap is
        /// disposed before the pin.
        /// </summary>
        private unsafe void SaveScreenshotToFile(RawImage image, string path)
        {
            var startTime = Stopwatch.GetTimestamp();
            using (var imagePin = image.Data[0].Pin())
            using (var bitmap = new Bitmap((int)image.Format.Width, (int)image.Format.Height, (int)image.Stride[0],
                PixelFormat.Format32bppArgb, (IntPtr)imagePin.Pointer))
            {
                // The encoder is chosen by the path's extension, compared in lowercase. Only
                // ".png" and ".jpg" are accepted, and any other extension throws.
                var ext = Path.GetExtension(path).ToLowerInvariant();
                switch (ext)
                {
                    case ".png":
                        bitmap.SaveAsPng(path);
                        break;

                    case ".jpg":
                        bitmap.SaveAsJpeg(path, settings.JpegQualityLevel);
                        break;

                    default:
                        throw new InvalidOperationException("Unsupported screenshot file format: " + ext + ".");
                }
            }
            logger.LogInformation("Screenshot saved to file \"{path}\" [time={time}ms]", path, StopwatchHelper.GetDurationInWholeMillisecondsSince(startTime));
        }

        /// <summary>
        /// The shared-memory image goes straight to the clipboard service, and the call is timed
        /// for the log.
        /// </summary>
        private void CopyScreenshotToClipboard(SharedMemoryRawImage image)
        {
            var startTime = Stopwatch.GetTimestamp();
            clipboardService.SetImage(image);
            logger.LogInformation("Screenshot copied to clipboard [time={time}ms]", StopwatchHelper.GetDurationInWholeMillisecondsSince(startTime));
        }

        /// <summary>
        /// The caller depends on the exception types thrown here. OperationCanceledException makes
        /// it return silently, and any other exception starts its failure path, including the move
        /// to the desktop.
        /// </summary>
        private async Task UploadScreenshotToCloudAsync(string path, string friendlyBaseFileName, string windowTitle)
        {
            var startTime = Stopwatch.GetTimestamp();
            var fileInfo = new SkrFileInfo()
            {
                Path = path,
                Name = friendlyBaseFileName,
                Ext = Path.GetExtension(path)
            };
            var useCase = new UseCases.SendFileUseCase(appInfoProvider.AppId, settingsManager, notificationService, clipboardService, fileInfo, windowTitle);
            var url = await useCase.Execute(true);

            if (useCase.IsCanceled)
            {
                throw new OperationCanceledException();
            }

            // A null URL without cancellation counts as a failure and is thrown as a plain
            // Exception.
            if (url == null)
            {
                throw new Exception("Upload failed.");
            }

            logger.LogInformation("Screenshot uploaded to cloud [time={time}ms]", StopwatchHelper.GetDurationInWholeMillisecondsSince(startTime));

            // The browser step runs only after a successful upload, and silent mode suppresses it.
            if (settings.OpenScreenshotInBrowser && !settings.SilentMode)
            {
                await mediator.Send(new OpenUrlInBrowserCommand(url));
            }
        }
    }
}
