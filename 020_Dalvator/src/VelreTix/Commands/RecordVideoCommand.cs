/*
 * Runs one screen recording from area selection to delivery. Handle claims the shared video
 * operation slot and Execute does the work. Execute derives names and a save path, asks the window
 * manager for a recording area and checks free disk space. It then starts the video module
 * recording while a disk monitor watches the drive. When cloud saving is on, a real-time uploader
 * streams the growing file during recording, and after a successful stop the link is copied to the
 * clipboard; otherwise the saved file goes to SaveFileUseCase. Cleanup restores the tray icon and
 * operation state and, for cloud saves, deletes the local file.
 */
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using Common;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using ScreenRecorderCommon;
using VelreTix.BackgroundServices;
using VelreTix.Common;
using VelreTix.Properties;
using VelreTix.Services.Progress;
using VelreTix.SkrApi.RealTimeFileUpload;
using VelreTix.SkrChildApp;
using VelreTix.SkrSlaveApp;
using VelreTix.UseCases;

namespace VelreTix.Commands;

public class RecordVideoCommand : IRequest<Unit>;

public class RecordVideoCommandHandler : IRequestHandler<RecordVideoCommand, Unit>
{
    /// <summary>
    /// Three limits work together: at or below 100 MiB free a recording is not started; while
    /// recording, falling to 300 MiB shows the low-space window, and falling further to 90 MiB
    /// stops the recording automatically.
    /// </summary>
    private const ulong StopRecordingDiskSpaceThreshold = 90UL * 1024 * 1024;       // 90 MiB
    private const ulong DoNotStartRecordingDiskSpaceThreshold = 100UL * 1024 * 1024; // 100 MiB
    private const ulong ShowWindowDiskSpaceThreshold = 300UL * 1024 * 1024;         // 300 MiB

    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    private readonly IForegroundWindowInfoProvider foregroundWindowInfoProvider;
    private readonly ILicenseStatusProvider licenseStatusProvider;
    private readonly IProgressWindowService progressWindowService;
    private readonly NotificationService notificationService;
    private readonly ClipboardService clipboardService;
    private readonly VideoModuleAppProxy videoModule;
    private readonly VideoRecordingWindowManager videoRecordingWindowManager;
    private readonly OperationStateService operationStateService;
    private readonly TemplateFileNameResolver templateFileNameResolver;
    private readonly IMediator mediator;
    private readonly TrayIconService trayIconService;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly ILogger logger;

    /// <summary>
    /// Set only when a progress window is shown for the post-recording upload; ProgressHandler
    /// reads it from the uploader's progress callback to report percentages.
    /// </summary>
    private IProgressSession? uploadProgressSession;

    /// <summary>
    /// lockObject guards uploadedBytes, which holds the latest byte count from the uploader;
    /// fileSize is taken from the uploader after Complete and is the divisor for the upload
    /// percentage.
    /// </summary>
    private readonly object lockObject = new();
    private long uploadedBytes;
    private long fileSize;

    public RecordVideoCommandHandler(
        SettingsManager settingsManager,
        AppInfoProvider appInfoProvider,
        IForegroundWindowInfoProvider foregroundWindowInfoProvider,
        ILicenseStatusProvider licenseStatusProvider,
        IProgressWindowService progressWindowService,
        NotificationService notificationService,
        ClipboardService clipboardService,
        VideoModuleAppProxy videoModule,
        VideoRecordingWindowManager videoRecordingWindowManager,
        OperationStateService operationStateService,
        TemplateFileNameResolver templateFileNameResolver,
        IMediator mediator,
        TrayIconService trayIconService,
        IHttpClientFactory httpClientFactory,
        ILogger<RecordVideoCommandHandler> logger)
    {
        this.settingsManager = settingsManager;
        this.settings = settingsManager.Settings;
        this.appInfoProvider = appInfoProvider;
        this.foregroundWindowInfoProvider = foregroundWindowInfoProvider;
        this.licenseStatusProvider = licenseStatusProvider;
        this.progressWindowService = progressWindowService;
        this.notificationService = notificationService;
        this.clipboardService = clipboardService;
        this.videoModule = videoModule;
        this.videoRecordingWindowManager = videoRecordingWindowManager;
        this.operationStateService = operationStateService;
        this.templateFileNameResolver = templateFileNameResolver;
        this.mediator = mediator;
        this.trayIconService = trayIconService;
        this.httpClientFactory = httpClientFactory;
        this.logger = logger;
    }

    public async Task<Unit> Handle(RecordVideoCommand request, CancellationToken cancellationToken)
    {
        // A false result means another operation holds the slot, so the request returns without
        // recording; the slot is released in finally only when it was taken here.
        if (operationStateService.TryStartOperation(OperationType.Video))
        {
            try
            {
                await Execute();
            }
            finally
            {
                operationStateService.StopOperation();
            }
        }

        return Unit.Value;
    }

    private async Task Execute()
    {
        try
        {
            // The foreground window title is read before the selection UI appears and is reused
            // for the file name template, the uploader and SaveFileUseCase.
            string windowTitle = foregroundWindowInfoProvider.Title;
            string remoteFileName = GetRemoteFileName();
            string localFileName = GetLocalFileName(windowTitle);
            string savePath = GetVideoFileSavePath(localFileName);

            // The monitor is bound to the drive that holds savePath, so every check below measures
            // the drive the video is written to.
            var diskSpaceMonitor = new DiskSpaceMonitor(savePath);

            // Select area to record
            VideoRecordingAreaSelection? selection = await videoRecordingWindowManager.SelectVideoRecordingArea(diskSpaceMonitor.DiskName, GetMaxFps(), notificationService, videoModule);

            // Cancelling the selection leaves nothing to clean up except the window hide in the
            // outer finally.
            if (selection is null)
            {
                logger.LogInformation("Video recording has been canceled on region selection");
                return;
            }

            // Check disk space
            try
            {
                // Uses <=, so exactly 100 MiB free is already refused. If reading free space
                // throws, the user is told the video path is not accessible instead of getting a
                // low-space error.
                if (diskSpaceMonitor.GetFreeSpace() <= DoNotStartRecordingDiskSpaceThreshold)
                {
                    logger.LogError("Cannot start video recording due to low space on disk {diskName}", diskSpaceMonitor.DiskName);
                    notificationService.ShowError(string.Format(Resources.Notify_LowDiskSpace, diskSpaceMonitor.DiskName.TrimEnd('\\')));
                    return;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to check free space on disk {diskName}", diskSpaceMonitor.DiskName);
                notificationService.ShowError(string.Format(Resources.Notify_VideoPathNotAccessible, diskSpaceMonitor.DiskName.TrimEnd('\\')));
                return;
            }

            // Removes any existing file at savePath before the recorder writes to it.
            FileHelpers.DeleteFile(savePath);

            // Start recording
            using CancellationTokenSource cts = new();

            // cts cancels the upload; the outer finally cancels it only if the upload is still
            // running, and its token also backs the URL wait and the progress window.
            RealTimeVideoFileUploader? videoFileUploader = null;
            Task? videoFileUploaderTask = null;

            // Set when the cloud upload fails after a successful recording; the finally block then
            // moves the local file to the desktop instead of deleting it.
            bool isMoveFileToDesktopRequired = false;

            try
            {
                // Upload file to cloud while recording
                if (settings.VideoSaveType != VideoSaveType.File)
                {
                    // Started before recording so uploading runs alongside recording on the same
                    // savePath; byte counts arrive through ProgressHandler.
                    videoFileUploader = new RealTimeVideoFileUploader(Program.Services.GetRequiredService<ILoggerFactory>(), httpClientFactory, savePath, remoteFileName, windowTitle, appInfoProvider.AppId, new SynchronousProgress<long>(ProgressHandler));
                    videoFileUploaderTask = videoFileUploader.UploadAsync(cts.Token);
                }

                // An odd width or height is trimmed by one pixel before it reaches the recorder.
                Rectangle recordingArea = AdjustRegionToFactorOfTwo(selection.RecordingArea);

                bool ready = false;
                // Kept so the finally block can restore the tray icon whatever happens during
                // recording.
                Icon originalIcon = trayIconService.CurrentIcon;

                try
                {
                    ShowRecordingIcon();
                    operationStateService.TryStartRecording(); // It does not matter if this operation is canceled. The key point is that recording has been actually started

                    using CancellationTokenSource recordCts = new();

                    var startRecordVideoCommand = new StartRecordVideoSlaveAppCommand(
                        videoModule,
                        GetScreenCaptureApi(),
                        selection.MonitorName,
                        recordingArea,
                        GetMaxResolution(),
                        GetMaxFps(),
                        savePath,
                        settings.CaptureInputAudioDeviceId,
                        settings.CaptureOutputAudioDeviceId,
                        GetMaxRecordTimeInMinutes(),
                        settings.CaptureCursorVideo,
                        settings.HighlightMousePointer,
                        settings.HighlightMouseClicks
                    );
                    // True means a video is ready to deliver; false is treated as a cancelled
                    // recording further down.
                    Task<bool> recordVideoTask = startRecordVideoCommand.Execute();
                    // The first disk wait fires when free space falls to 300 MiB; recordCts ends
                    // the wait once recording finishes.
                    Task diskSpaceMonitorTask = diskSpaceMonitor.WaitForLowDiskSpaceAsync(ShowWindowDiskSpaceThreshold, recordCts.Token);

                    // The loop runs at most twice: the first disk event shows the warning window
                    // and re-arms the wait at 90 MiB, and the next disk event stops the recording.
                    var waitingForStopRecordingDiskSpaceThreshold = false;
                    while (true)
                    {
                        var task = await Task.WhenAny(recordVideoTask, diskSpaceMonitorTask);
                        if (task == recordVideoTask)
                        {
                            // Record video finished normally
                            recordCts.Cancel();
                            // Awaiting WhenAny over the single monitor task waits for it to end
                            // after cancellation without rethrowing its cancellation exception.
                            await Task.WhenAny(diskSpaceMonitorTask);
                            ready = await recordVideoTask;
                            break;
                        }
                        else if (diskSpaceMonitorTask.Status == TaskStatus.RanToCompletion && !waitingForStopRecordingDiskSpaceThreshold && diskSpaceMonitor.GetFreeSpace() > StopRecordingDiskSpaceThreshold)
                        {
                            // Reached only for the first disk event while more than 90 MiB is
                            // still free. If free space is already at or below 90 MiB, or the
                            // monitor task faulted or was cancelled, the else branch stops
                            // recording at once.
                            logger.LogWarning("Detected low space on disk {diskName}", diskSpaceMonitor.DiskName);
                            videoRecordingWindowManager.ShowLowDiskSpaceWindow();

                            // Re-arms the monitor at the lower threshold; the flag sends the next
                            // disk event to the stop branch.
                            diskSpaceMonitorTask = diskSpaceMonitor.WaitForLowDiskSpaceAsync(StopRecordingDiskSpaceThreshold, recordCts.Token);
                            waitingForStopRecordingDiskSpaceThreshold = true;
                        }
                        else
                        {
                            // Race condition between diskSpaceMonitorTask and recordVideoTask cancellation
                            await mediator.Send(new StopVideoRecordingCommand());

                            // ready comes from the recorder after the stop, so what was recorded
                            // so far can still be delivered when it reports success.
                            ready = await recordVideoTask;
                            await diskSpaceMonitorTask;

                            logger.LogWarning("Video recording has been automatically stopped due to low space on disk {diskName}", diskSpaceMonitor.DiskName);
                            notificationService.ShowError(string.Format(Resources.Notify_VideoRecordingStoppedDueToLowDiskSpace, diskSpaceMonitor.DiskName));
                            break;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit from the recording phase, including exceptions: it clears
                    // the recording state, restores the saved icon and hides the recording window.
                    operationStateService.StopRecording();
                    trayIconService.ChangeIcon(originalIcon);
                    videoRecordingWindowManager.Hide();
                }

                if (ready)
                {
                    if (videoFileUploader is not null)
                    {
                        try
                        {
                            // Called once recording has ended; fileSize is read only after it, so
                            // ProgressHandler divides by the final size.
                            videoFileUploader.Complete();

                            fileSize = videoFileUploader.FileSize;

                            Uri? fileUrl;

                            try
                            {
                                long startTime = Stopwatch.GetTimestamp();
                                // A progress window appears only if the upload is still running
                                // when recording ends and silent mode is off; ProgressHandler then
                                // reports percentages to it.
                                if (!videoFileUploaderTask!.IsCompleted && !settings.SilentMode)
                                {
                                    uploadProgressSession = progressWindowService.TryShow(Resources.Progress_UploadingVideoToCloud, isInfinite: true, cancellationToken: cts.Token);
                                }

                                // Uses the progress session's token when a session exists, so
                                // cancelling the session cancels the wait; otherwise it uses cts.
                                fileUrl = await videoFileUploader.GetFileUrlAsync((uploadProgressSession?.Token) ?? cts.Token);

                                if (settings.UseDirectLinkForVideo)
                                {
                                    // Appends .mp4 to the returned link, so a link ending in /abc
                                    // becomes /abc.mp4.
                                    fileUrl = new Uri(fileUrl.ToString() + ".mp4");
                                }

                                // The link reaches the clipboard before the upload has finished;
                                // the updated message tells the user it is already there while the
                                // rest uploads.
                                clipboardService.SetText(fileUrl.ToString());
                                uploadProgressSession?.UpdateMessage(Resources.Progress_LinkToVideoAlreadyInClipboard);

                                // Waits for the whole upload with the session token, or with no
                                // token when no window was shown.
                                await videoFileUploaderTask.WaitAsync(uploadProgressSession?.Token ?? CancellationToken.None);
                                logger.LogInformation("Duration of video uploading after recording is finished: {time} ms", StopwatchHelper.GetDurationInWholeMillisecondsSince(startTime));
                            }
                            finally
                            {
                                uploadProgressSession?.Dispose();
                            }

                            if (fileUrl is not null && settings.OpenVideoInBrowser && !settings.SilentMode)
                            {
                                await mediator.Send(new OpenUrlInBrowserCommand(fileUrl));
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation skips the desktop fallback and ends in the outer catch,
                            // which ignores it.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // Any other upload failure keeps the recording by flagging it for the
                            // move to the desktop in finally.
                            logger.LogError(ex, "Failed to upload video to cloud");
                            isMoveFileToDesktopRequired = true;
                        }
                    }
                    else
                    {
                        // For a local save the file is described with Type 2 and the remote-style
                        // name without its extension, then handed to SaveFileUseCase.
                        SkrFileInfo fileInfo = new()
                        {
                            Name = Path.GetFileNameWithoutExtension(remoteFileName),
                            Ext = ".mp4",
                            Type = 2,
                            Path = savePath
                        };
                        SaveFileUseCase useCase = new(settingsManager, appInfoProvider, notificationService, clipboardService, mediator, fileInfo, windowTitle);
                        await useCase.Execute();
                    }
                }
                else
                {
                    logger.LogInformation("Video recording has been canceled");
                }
            }
            finally
            {
                // The upload can still be running here after an error, a cancellation or a
                // cancelled recording. It is then cancelled and awaited through WhenAny, so its
                // cancellation exception is not rethrown before Dispose.
                if (videoFileUploaderTask is not null && !videoFileUploaderTask.IsCompleted)
                {
                    cts.Cancel();
                    await Task.WhenAny(videoFileUploaderTask);
                }

                videoFileUploader?.Dispose();

                // The move to the desktop runs before the deletion below, and the error
                // notification lets the user open the folder with the moved file selected.
                if (isMoveFileToDesktopRequired)
                {
                    string targetPath = SendFileUseCase.MoveFileToDesktop(savePath, localFileName);
                    notificationService.ShowError(Resources.Notify_FailedToUploadVideo, x =>
                    {
                        x.WithCommand(new OpenFolderWithFileSelectedCommand(targetPath));
                    });
                }

                // For cloud saves the local copy is removed after the upload, whether or not the
                // upload succeeded.
                if (settings.VideoSaveType != VideoSaveType.File)
                {
                    FileHelpers.DeleteFile(savePath);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Do nothing
        }
        catch (ErrorCodeException ex) when (ex.ErrorCode == ErrorCode.MicrophoneAccessDenied)
        {
            // A microphone denial raised during recording gets its own message with a command that
            // opens the microphone settings.
            logger.LogError("Microphone access denied by Windows privacy settings");
            notificationService.ShowError(Resources.Notify_MicrophoneAccessDeniedError, (x) =>
            {
                x.WithCommand(new OpenMicrophoneSettingsCommand());
            });
        }
        catch (Exception ex)
        {
            // Every other failure is logged and reported with a support-page link, including an
            // undefined quality level thrown by GetMaxFps or GetMaxResolution.
            logger.LogError(ex, "Failed while running video recording");
            notificationService.ShowError(Resources.Notify_FailedToMakeVideo, x =>
            {
                x.WithCommand(new OpenSupportPageCommand());
            });
        }
        finally
        {
            // Hides the recording window on every path, including the early returns before
            // recording started.
            videoRecordingWindowManager.Hide();
        }
    }

    private ScreenCaptureApi GetScreenCaptureApi()
    {
        // Wgc is chosen when WgcSupportChecker reports mouse-hiding support, otherwise
        // DesktopDuplication.
        return !WgcSupportChecker.IsMouseHidingSupported() ? ScreenCaptureApi.DesktopDuplication : ScreenCaptureApi.Wgc;
    }

    private void ProgressHandler(long progress)
    {
        lock (lockObject)
        {
            uploadedBytes = progress;
        }

        // A percentage is reported only once a progress session exists and fileSize is positive.
        // For example, 50 MB uploaded of 200 MB gives 50*100/200 = 25. Multiplying before dividing
        // in long arithmetic keeps small ratios from truncating to zero.
        if (uploadProgressSession is not null && fileSize > 0)
        {
            uploadProgressSession.Progress.Report((int)(progress * 100 / fileSize));
        }
    }

    private void ShowRecordingIcon()
    {
        using Stream? iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"VelreTix.Assets.stop_video.ico");
        // A missing resource leaves the current icon in place and is only logged, so recording
        // still goes ahead.
        if (iconStream is not null)
        {
            trayIconService.ChangeIcon(new Icon(iconStream));
        }
        else
        {
            logger.LogError("Resource not found: \"VelreTix.Assets.stop_video.ico\"");
        }
    }

    /// <summary>
    /// Trims an odd width or height by one pixel and keeps X and Y, because H.264 encoding needs
    /// even dimensions; for example, 1281x721 becomes 1280x720. Rectangle is a struct, so the
    /// caller's value is not changed.
    /// </summary>
    private Rectangle AdjustRegionToFactorOfTwo(Rectangle region)
    {
        // https://trac.ffmpeg.org/wiki/Encode/H.264#BookmarkTheIssue
        if (region.Width % 2 != 0 || region.Height % 2 != 0)
        {
            if (region.Width % 2 != 0)
                region.Width -= 1;

            if (region.Height % 2 != 0)
                region.Height -= 1;
        }

        return region;
    }

    private int GetMaxRecordTimeInMinutes()
    {
        // Non-Pro licences are capped at 5 minutes; Pro gets 180 minutes for cloud saves and 600
        // minutes for file saves.
        if (!licenseStatusProvider.IsPro)
        {
            return 5;
        }

        return settings.VideoSaveType != VideoSaveType.File ? 3 * 60 : 10 * 60;
    }

    private string GetVideoFileSavePath(string localFileName)
    {
        // When VideoSaveType holds its enum default, the video goes to the temp folder under a
        // fresh GUID name with the local name's extension. Otherwise it is written under
        // VideoSavePath with the resolved local name.
        return settings.VideoSaveType == default ? Path.GetTempPath() + Guid.NewGuid().ToString() + Path.GetExtension(localFileName) : Path.Combine(settings.VideoSavePath, localFileName);
    }

    private string GetLocalFileName(string windowTitle)
    {
        // The template is resolved with the current local time and the captured window title, with
        // VideoSavePath as the folder and .mp4 as the extension.
        FileNameTemplateArgs templateArgs = new(DateTime.Now, windowTitle);
        return templateFileNameResolver.Resolve(settings.VideoFileNameTemplate, settings.VideoSavePath, ".mp4", templateArgs);
    }

    private string GetRemoteFileName()
    {
        // A fixed prefix is followed by day-month-year and the time to the second, formatted with
        // the invariant culture, and then .mp4.
        return $"Видео-" + DateTimeOffset.Now.ToString(@"dd-MM-yyyy HHmmss", CultureInfo.InvariantCulture) + ".mp4";
    }

    private int GetMaxFps()
    {
        // Maps each quality level to a frame rate, and UHD4K shares 30 fps with FullHD. Any other
        // level throws, which Execute reports as a failed recording.
        switch (settings.VideoQualityLevel)
        {
            case VideoQualityLevel.SD:
                return 15;
            case VideoQualityLevel.HD:
                return 25;
            case VideoQualityLevel.FullHD:
                return 30;
            case VideoQualityLevel.FullHD60fps:
                return 60;
            case VideoQualityLevel.UHD4K:
                return 30;
            default:
                throw new NotImplementedException($"FPS for video quality level {settings.VideoQualityLevel} is not defined ");
        }
    }

    private string GetMaxResolution()
    {
        // Gives the vertical resolution as a string for the recorder, and FullHD and FullHD60fps
        // both map to 1080.
        switch (settings.VideoQualityLevel)
        {
            case VideoQualityLevel.SD:
                return "480";
            case VideoQualityLevel.HD:
                return "720";
            case VideoQualityLevel.FullHD:
            case VideoQualityLevel.FullHD60fps:
                return "1080";
            case VideoQualityLevel.UHD4K:
                return "2160";
            default:
                throw new NotImplementedException($"Max resolution for video quality level {settings.VideoQualityLevel} is not defined ");
        }
    }
}
