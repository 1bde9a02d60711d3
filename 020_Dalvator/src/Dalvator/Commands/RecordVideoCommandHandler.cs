/*
 * Runs one screen video recording from start to finish. It claims the shared operation state,
 * starts audio capture and level monitoring, and lets the user pick an area. It then checks free
 * disk space and records, optionally uploading the file to cloud storage at the same time. A loop
 * over Task.WhenAny watches the recording, the uploader and a disk space monitor together, and
 * stops the recording by sending StopVideoRecordingCommand through the mediator when disk space or
 * cloud quota runs out. Afterwards the link or file goes to the clipboard, and failures become
 * notifications, a desktop copy of the video, or cleanup of the local file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AudioDevices;
using CameraCapture;
using Common;
using Dalvator.BackgroundServices;
using Dalvator.Common;
using Dalvator.Properties;
using Dalvator.Services.Progress;
using Dalvator.SkrApi.RealTimeFileUpload;
using MediatR;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using VideoModuleContract;
using Task = System.Threading.Tasks.Task;

namespace Dalvator.Commands;

public class RecordVideoCommandHandler : IRequestHandler<RecordVideoCommand, Unit>
{
    /// <summary>
    /// Free-space limits in bytes: 100 MiB (104,857,600) or less refuses to start, 300 MiB
    /// (314,572,800) raises the warning window, and 90 MiB (94,371,840) stops a running recording.
    /// </summary>
    private const ulong StopRecordingDiskSpaceThreshold = 90 * 1024 * 1024;
    private const ulong DoNotStartRecordingDiskSpaceThreshold = 100 * 1024 * 1024;
    private const ulong ShowWindowDiskSpaceThreshold = 300 * 1024 * 1024;
    private readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    private readonly IForegroundWindowInfoProvider foregroundWindowInfoProvider;
    private readonly ILicenseStatusProvider licenseStatusProvider;
    private readonly IProgressWindowService progressWindowService;
    private readonly NotificationService notificationService;
    private readonly ClipboardService clipboardService;
    private readonly VideoModule videoModule;
    private readonly VideoRecordingWindowManager videoRecordingWindowManager;
    private readonly OperationStateService operationStateService;
    private readonly TemplateFileNameResolver templateFileNameResolver;
    private readonly IMediator mediator;
    private readonly TrayIconService trayIconService;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly LicenseInfoVM licenseInfoVM;
    private readonly UserQuotaService userQuotaService;
    private readonly Func<AudioCaptureSession> audioCaptureSessionFactory;
    private readonly ILoggerFactory loggerFactory;
    private readonly ILogger logger;
    /// <summary>
    /// Set only once recording has ended and the upload is still running; ProgressHandler reads it,
    /// so reports before then are dropped.
    /// </summary>
    private IProgressSession? uploadProgressSession;
    /// <summary>
    /// Zero until the uploader is completed, which keeps ProgressHandler from dividing by zero or
    /// reporting against an unknown size.
    /// </summary>
    private long fileSize;

    public RecordVideoCommandHandler(
        Settings settings,
        AppInfoProvider appInfoProvider,
        IForegroundWindowInfoProvider foregroundWindowInfoProvider,
        ILicenseStatusProvider licenseStatusProvider,
        IProgressWindowService progressWindowService,
        NotificationService notificationService,
        ClipboardService clipboardService,
        VideoModule videoModule,
        VideoRecordingWindowManager videoRecordingWindowManager,
        OperationStateService operationStateService,
        TemplateFileNameResolver templateFileNameResolver,
        IMediator mediator,
        TrayIconService trayIconService,
        IHttpClientFactory httpClientFactory,
        LicenseInfoVM licenseInfoVM,
        UserQuotaService userQuotaService,
        Func<AudioCaptureSession> audioCaptureSessionFactory,
        ILoggerFactory loggerFactory)
    {
        this.settings = settings;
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
        this.licenseInfoVM = licenseInfoVM;
        this.userQuotaService = userQuotaService;
        this.audioCaptureSessionFactory = audioCaptureSessionFactory;
        this.loggerFactory = loggerFactory;
        this.logger = loggerFactory.CreateLogger<RecordVideoCommandHandler>();
    }

    public async Task<Unit> Handle(RecordVideoCommand request, CancellationToken cancellationToken)
    {
        // If another operation already holds the state, nothing is recorded and Unit is returned
        // at once; the finally releases the state only when this call claimed it.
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
        // Tracks whether the outer finally must send the stop-monitoring command; it becomes true
        // once monitoring starts and false once RecordAsync has been started.
        bool audioLevelMonitoringStopRequired = false;

        try
        {
            string windowTitle = foregroundWindowInfoProvider.Title;
            string remoteFileName = GetRemoteFileName();
            string localFileName = GetLocalFileName(windowTitle);
            string savePath = GetVideoFileSavePath(localFileName);
            DiskSpaceMonitor diskSpaceMonitor = new(savePath);
            using AudioCaptureSession audioCaptureSession = audioCaptureSessionFactory();
            audioCaptureSession.Begin();
            // Fire-and-forget; SendAudioLevelMonitoringCommand logs and swallows every exception,
            // so the discarded task cannot fault unobserved.
            _ = SendAudioLevelMonitoringCommand(() =>
                    videoModule.StartAudioLevelMonitoringAsync(
                        audioCaptureSession.InputDeviceId, audioCaptureSession.IsInputMuted,
                        audioCaptureSession.OutputDeviceId, audioCaptureSession.IsOutputMuted));
            audioLevelMonitoringStopRequired = true;

            // Returns null when the user cancels selection; the disk name and frame rate are shown
            // to the user while selecting.
            VideoRecordingAreaSelection? recordingAreaSelection =
                await videoRecordingWindowManager.SelectVideoRecordingArea(diskSpaceMonitor.DiskName, GetMaxFps());
            if (recordingAreaSelection == null)
            {
                logger.LogInformation("Video recording has been canceled on region selection");
                return;
            }

            try
            {
                // An exception here means the save location cannot be queried, which gets its own
                // notification instead of the low-space one.
                if (diskSpaceMonitor.GetFreeSpace() <= DoNotStartRecordingDiskSpaceThreshold)
                {
                    logger.LogError(
                        "Cannot start video recording due to low space on disk {diskName}",
                        diskSpaceMonitor.DiskName);
                    notificationService.ShowError(
                        string.Format(Resources.Notify_LowDiskSpace,
                            diskSpaceMonitor.DiskName.TrimEnd('\\')));
                    return;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to check free space on disk {diskName}", diskSpaceMonitor.DiskName);
                notificationService.ShowError(string.Format(Resources.Notify_VideoPathNotAccessible,
                    diskSpaceMonitor.DiskName.TrimEnd('\\')));
                return;
            }

            // Clears any existing file at the save path before the recorder writes to it.
            FileHelpers.DeleteFile(savePath);

            using CancellationTokenSource cts = new();
            RealTimeVideoFileUploader? videoFileUploader = null;
            Task? videoFileUploaderTask = null;
            bool isMoveFileToDesktopRequired = false;

            try
            {
                // Any save type other than File uploads, and the upload task starts before
                // recording so both run at the same time.
                if (settings.VideoSaveType != VideoSaveType.File)
                {
                    string uploadWindowTitle = settings.UploadWindowTitle ? windowTitle : "";
                    videoFileUploader = new RealTimeVideoFileUploader(
                        loggerFactory,
                        httpClientFactory,
                        savePath,
                        remoteFileName,
                        uploadWindowTitle,
                        appInfoProvider.AppId,
                        new SynchronousProgress<long>(ProgressHandler));
                    videoFileUploaderTask = videoFileUploader.UploadAsync(cts.Token);
                }

                Rectangle recordingArea = recordingAreaSelection.RecordingArea;
                // Odd sides lose one pixel, for example 1281x721 becomes 1280x720.
                recordingArea = AdjustRegionToFactorOfTwo(recordingArea);
                
                bool ready = false;
                // Kept so the finally can restore the tray icon after it was switched to the stop
                // icon.
                Icon originalIcon = trayIconService.CurrentIcon;
                try
                {
                    trayIconService.ChangeIcon(ProductResources.StopVideo);
                    operationStateService.TryStartRecording();
                    using CancellationTokenSource recordCts = new();
                    Task<bool> recordVideoTask =
                        StartRecording(GetScreenCaptureApi(), recordingAreaSelection.MonitorName, recordingArea,
                            savePath, audioCaptureSession);
                    // From here the outer finally no longer sends StopAudioLevelMonitoringAsync.
                    audioLevelMonitoringStopRequired = false;
                    
                    // The first wait fires at the 300 MiB warning level; the loop later re-arms it
                    // at the 90 MiB stop level.
                    Task diskSpaceMonitorTask = diskSpaceMonitor.WaitForLowDiskSpaceAsync(ShowWindowDiskSpaceThreshold, recordCts.Token);
                    bool waitingForStopRecordingDiskSpaceThreshold = false;

                    List<Task> pendingTasks = new(2) { recordVideoTask, diskSpaceMonitorTask };
                    if (videoFileUploaderTask != null) pendingTasks.Add(videoFileUploaderTask);
                    
                    while (true)
                    {
                        // Each pass handles whichever watched task finished first; finished
                        // uploader and monitor tasks are removed or replaced, so the loop does not
                        // spin on them.
                        Task task = await Task.WhenAny(pendingTasks);
                        if (task == recordVideoTask)
                        {
                            // Recording ended without a low-disk stop, so the monitor is canceled;
                            // WhenAny waits for it to settle without rethrowing its cancellation.
                            recordCts.Cancel();
                            await Task.WhenAny(diskSpaceMonitorTask);
                            ready = await recordVideoTask;
                            break;
                        }

                        if (task == videoFileUploaderTask)
                        {
                            // A quota failure stops the recording and awaits the uploader task,
                            // which rethrows the quota exception to the outer catch; goto exit
                            // skips the low-disk stop block.
                            if (videoFileUploaderTask.Exception?.InnerException is CloudStorageQuotaExceededException)
                            {
                                await mediator.Send(new StopVideoRecordingCommand());
                                await Task.WhenAny(recordVideoTask);
                                recordCts.Cancel();
                                await Task.WhenAny(diskSpaceMonitorTask);
                                await videoFileUploaderTask;
                                goto exit;
                            }

                            // Any other uploader outcome is dropped from the watch list and
                            // handled after recording, through GetFileUrlAsync and WaitAsync.
                            pendingTasks.Remove(videoFileUploaderTask);
                            continue;
                        }
                        
                        // Reaching here means the monitor finished. The loop exits to stop
                        // recording if the monitor did not run to completion, if this is already
                        // the 90 MiB wait, or if free space is already at or below 90 MiB.
                        // Otherwise only the 300 MiB warning applies.
                        if (diskSpaceMonitorTask.Status != TaskStatus.RanToCompletion || waitingForStopRecordingDiskSpaceThreshold
                            || diskSpaceMonitor.GetFreeSpace() <= StopRecordingDiskSpaceThreshold)
                        {
                            break;
                        }
                        
                        // First crossing of 300 MiB with more than 90 MiB left: warn the user and
                        // swap in a monitor for the 90 MiB level.
                        logger.LogWarning("Detected low space on disk {diskName}", diskSpaceMonitor.DiskName);
                        videoRecordingWindowManager.ShowLowDiskSpaceWindow();
                        pendingTasks.Remove(diskSpaceMonitorTask);
                        diskSpaceMonitorTask = diskSpaceMonitor.WaitForLowDiskSpaceAsync(StopRecordingDiskSpaceThreshold, recordCts.Token);
                        pendingTasks.Add(diskSpaceMonitorTask);
                        waitingForStopRecordingDiskSpaceThreshold = true;
                    }

                    // A still-running recording means the loop left through the disk check, so
                    // this is an automatic stop.
                    if (!recordVideoTask.IsCompleted)
                    {
                        await mediator.Send(new StopVideoRecordingCommand());
                        ready = await recordVideoTask;
                        // Awaiting the monitor rethrows its exception if it faulted, and that
                        // exception skips the warning below and reaches the general catch.
                        await diskSpaceMonitorTask;

                        logger.LogWarning("Video recording has been automatically stopped due to low space on disk {diskName}", diskSpaceMonitor.DiskName);
                        notificationService.ShowError(string.Format(Resources.Notify_VideoRecordingStoppedDueToLowDiskSpace, diskSpaceMonitor.DiskName));
                    }
                    // Target of the quota path, which has already stopped the recording and
                    // awaited every task.
                    exit: ;
                }
                finally
                {
                    // Runs on every exit from the recording phase, so the recording state, tray
                    // icon and window are always restored.
                    operationStateService.StopRecording();
                    trayIconService.ChangeIcon(originalIcon);
                    videoRecordingWindowManager.Hide();
                }

                // False means RecordAsync reported cancellation; nothing is published, and the
                // finally cancels any upload and deletes a non-File recording.
                if (ready)
                {
                    if (videoFileUploader != null)
                    {
                        try
                        {
                            // Complete is called before FileSize is read and before the URL is
                            // requested.
                            videoFileUploader.Complete();
                            fileSize = videoFileUploader.FileSize;
                            Uri fileUrl;
                            try
                            {
                                long startTime = Stopwatch.GetTimestamp();
                                // The progress window appears only while upload work remains and
                                // silent mode is off; its token also follows cts.
                                if (!videoFileUploaderTask!.IsCompleted && !settings.SilentMode)
                                {
                                    uploadProgressSession = progressWindowService.TryShow(
                                        Resources.Progress_UploadingVideoToCloud,
                                        true, externalToken: cts.Token);
                                }
                                
                                // The progress session's token lets the user cancel from the
                                // window; without a window, only cts can cancel.
                                fileUrl = await videoFileUploader.GetFileUrlAsync(uploadProgressSession?.Token ?? cts.Token);
                                
                                if (settings.UseDirectLinkForVideo)
                                {
                                    // Direct links append the extension to the URL text, for
                                    // example a URL ending in abc becomes one ending in abc.mp4.
                                    fileUrl = new Uri(fileUrl + ".mp4");
                                }

                                bool failedToCopyToClipboard = false;
                                try
                                {
                                    clipboardService.SetText(fileUrl.ToString());
                                    uploadProgressSession?.UpdateMessage(Resources.Progress_LinkToVideoAlreadyInClipboard);
                                }
                                catch (ClipboardException ex)
                                {
                                    failedToCopyToClipboard = true;
                                    logger.LogError(ex, "");
                                }
                                
                                // Waits for the upload itself to finish; canceling the progress
                                // window throws OperationCanceledException here.
                                await videoFileUploaderTask!.WaitAsync(uploadProgressSession?.Token ?? CancellationToken.None);

                                if (failedToCopyToClipboard)
                                {
                                    notificationService.ShowError(Resources.Notify_FailedToCopyVideoLinkToClipboard + " " +
                                                                  string.Format(Resources.Notify_FailedToCopyToClipboardExplanation, ProductResources.AppNameGenitive, ProductResources.AppName));
                                }
                                
                                logger.LogInformation("Duration of video uploading after recording is finished: {time} ms",
                                    StopwatchHelper.GetDurationInWholeMillisecondsSince(startTime));
                            }
                            finally
                            {
                                uploadProgressSession?.Dispose();
                            }

                            if (fileUrl != null && settings.OpenVideoInBrowser && !settings.SilentMode)
                            {
                                await mediator.Send(new OpenUrlInBrowserCommand(fileUrl));
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation is rethrown so it reaches the silent outer catch
                            // instead of triggering the desktop fallback.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Failed to upload video to cloud");
                            // Any other upload failure keeps the video by moving it to the desktop
                            // in the finally.
                            isMoveFileToDesktopRequired = true;
                        }
                    }
                    else
                    {
                        // File mode: the saved file goes onto the clipboard instead of a link.
                        CopyVideoToClipboard(savePath);
                    }
                }
            }
            finally
            {
                // Cancels an unfinished upload, for example after a canceled recording or a
                // failure, and waits for it to end without rethrowing.
                if (videoFileUploaderTask != null && !videoFileUploaderTask.IsCompleted)
                {
                    cts.Cancel();
                    await Task.WhenAny(videoFileUploaderTask);
                }

                if (videoFileUploaderTask != null)
                {
                    // Refreshes the cloud quota whenever an upload was started, whatever its
                    // outcome.
                    userQuotaService.Update();
                }

                videoFileUploader?.Dispose();

                // The move must come before the deletion below, or the recording would be deleted
                // before it could be kept.
                if (isMoveFileToDesktopRequired)
                {
                    string desktopFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        localFileName);
                    try
                    {
                        File.Move(savePath, desktopFilePath);
                        logger.LogInformation("Video successfully moved to desktop: {path}", desktopFilePath);
                        notificationService.ShowError(Resources.Notify_FailedToUploadVideoAndStoredOnDesktop,
                            x => x.WithCommand(new OpenFolderWithFileSelectedCommand(desktopFilePath)));
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to move video to desktop");
                        notificationService.ShowError(Resources.Notify_FailedToUploadVideo);
                    }
                }

                // In every save type except File the local recording is removed once it has been
                // handled.
                if (settings.VideoSaveType != VideoSaveType.File)
                {
                    FileHelpers.DeleteFile(savePath);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (CloudStorageQuotaExceededException)
        {
            logger.LogError("Video recording has been automatically canceled due to insufficient cloud storage quota");
            if (!licenseInfoVM.IsPro)
            {
                notificationService.ShowError(Resources.Notify_CloudStorageQuotaExceeded_DeleteOrBuyPro,
                    x => x.WithCommand(new ShowSettingsWindowCommand(true)));
            }
            else if (licenseInfoVM.CanBuy)
            {
                notificationService.ShowError(Resources.Notify_CloudStorageQuotaExceeded_DeleteOrUpgrade,
                    x => x.WithCommand(new ShowSettingsWindowCommand(true)));
            }
            else
            {
                notificationService.ShowError(Resources.Notify_CloudStorageQuotaExceeded_DeleteOnly,
                    x => x.WithCommand(new OpenHistoryCommand()));
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed while running video recording");
            notificationService.ShowError(Resources.Notify_FailedToMakeVideo,
                x => x.WithCommand(new OpenSupportPageCommand()));
        }
        finally
        {
            // Sends the stop command only when monitoring was started here and recording never
            // took it over; the window is hidden on every path.
            if (audioLevelMonitoringStopRequired)
            {
                _ = SendAudioLevelMonitoringCommand(videoModule.StopAudioLevelMonitoringAsync);
            }
            videoRecordingWindowManager.Hide();
        }
    }

    /// <summary>
    /// Logs and swallows every failure from the command, so callers can discard the returned task.
    /// </summary>
    private async Task SendAudioLevelMonitoringCommand(Func<Task> sendCommand)
    {
        try
        {
            await sendCommand();
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to send audio level monitoring command");
        }
    }

    /// <summary>
    /// Quality settings supply the resolution limit and frame rate, the licence supplies the time
    /// limit, and cursor options come from settings; a false result means the module reported
    /// cancellation.
    /// </summary>
    private async Task<bool> StartRecording(ScreenCaptureApi screenCaptureApi, string monitorId, Rectangle recordingArea,
        string savePath, AudioCaptureSession audioCaptureSession)
    {
        bool ready = await videoModule.RecordAsync(screenCaptureApi,
            monitorId,
            recordingArea,
            GetMaxResolution(), 
            GetMaxFps(),
            savePath,
            audioCaptureSession.InputDeviceId, audioCaptureSession.IsInputMuted, audioCaptureSession.OutputDeviceId, audioCaptureSession.IsOutputMuted, 
            GetMaxRecordTimeInMinutes(), settings.DrawCursorOnVideo, settings.HighlightMousePointer, settings.HighlightMouseClicks);
        if (!ready)
        {
            logger.LogInformation("Video recording has been canceled");
        }

        return ready;
    }

    /// <summary>
    /// WGC is used only where mouse hiding is supported; otherwise DDA.
    /// </summary>
    private ScreenCaptureApi GetScreenCaptureApi()
    {
        return WgcSupportChecker.IsMouseHidingSupported()
            ? ScreenCaptureApi.WGC
            : ScreenCaptureApi.DDA;
    }

    /// <summary>
    /// Example: 25,000,000 of 100,000,000 bytes gives 2,500,000,000 / 100,000,000 = 25 percent. The
    /// multiplication happens in long before the division, so whole percents are not lost.
    /// </summary>
    private void ProgressHandler(long progress)
    {
        if (uploadProgressSession != null && fileSize > 0)
        {
            uploadProgressSession.Progress.Report((int)(progress * 100 / fileSize));
        }
    }

    /// <summary>
    /// The Rectangle is a struct passed by value, so only the returned copy carries the reduced
    /// sizes.
    /// </summary>
    private Rectangle AdjustRegionToFactorOfTwo(Rectangle region)
    {
        if (region.Width % 2 == 0 && region.Height % 2 == 0)
            return region;
        
        if (region.Width % 2 != 0)
        {
            region.Width -= 1;
        }

        if (region.Height % 2 != 0)
        {
            region.Height -= 1;
        }

        return region;
    }

    /// <summary>
    /// Pro licences get 600 minutes for File saves and 180 for uploads; non-Pro licences get 5
    /// minutes in both save types.
    /// </summary>
    private int GetMaxRecordTimeInMinutes()
    {
        if (!licenseStatusProvider.IsPro)
        {
            return settings.VideoSaveType == VideoSaveType.File
                ? 5
                : 5;
        }

        return settings.VideoSaveType == VideoSaveType.File
                    ? 10 * 60
                    : 3 * 60;
    }

    private string GetVideoFileSavePath(string localFileName)
    {
        // Cloud mode writes to a new temporary file named by a GUID, so each recording gets
        // its own path.
        return settings.VideoSaveType == VideoSaveType.Cloud
            ? Path.GetTempPath() + Guid.NewGuid() + Path.GetExtension(localFileName)
            : Path.Combine(settings.VideoSavePath, localFileName);
    }
    
    /// <summary>
    /// The template is resolved against the save folder with the .mp4 extension, the current time
    /// and the foreground window title.
    /// </summary>
    private string GetLocalFileName(string windowTitle)
    {
        return templateFileNameResolver.Resolve(
            settings.VideoFileNameTemplate,
            settings.VideoSavePath,
            ".mp4",
            new FileNameTemplateArgs(DateTime.Now, windowTitle));
    }

    /// <summary>
    /// The name shown in the cloud is the product's base name filled with a day-month-year and
    /// hour-minute-second stamp in invariant culture, plus .mp4.
    /// </summary>
    private string GetRemoteFileName()
    {
        return string.Format(ProductResources.VideoBaseFileName,
                   DateTime.Now.ToString("dd-MM-yyyy HHmmss", CultureInfo.InvariantCulture)) + ".mp4";
    }

    /// <summary>
    /// Maps quality to frame rate; both 1080p levels differ only here, 30 against 60. An unmapped
    /// level throws, which Execute reports as a failed recording.
    /// </summary>
    private int GetMaxFps()
    {
        VideoQualityLevel qualityLevel = settings.VideoQualityLevel;
        return qualityLevel switch
        {
            VideoQualityLevel.SD => 15,
            VideoQualityLevel.HD => 25,
            VideoQualityLevel.FullHD => 30,
            VideoQualityLevel.FullHD60fps => 60,
            VideoQualityLevel.UHD4K => 30,
            _ => throw new NotImplementedException($"FPS for video quality level {qualityLevel} is not defined ")
        };
    }

    /// <summary>
    /// Maps quality to a maximum height-like limit: 480, 720, 1080 (both FullHD levels) or 2160.
    /// </summary>
    private int GetMaxResolution()
    {
        VideoQualityLevel qualityLevel = settings.VideoQualityLevel;
        return qualityLevel switch
        {
            VideoQualityLevel.SD => 480,
            VideoQualityLevel.HD => 720,
            VideoQualityLevel.FullHD or VideoQualityLevel.FullHD60fps => 1080,
            VideoQualityLevel.UHD4K => 2160,
            _ => throw new NotImplementedException($"Max resolution for video quality level {qualityLevel} is not defined ")
        };
    }

    /// <summary>
    /// A clipboard failure still leaves the file on disk, so an error plus a saved-on-disk message
    /// is shown; both messages offer to open the folder, and the saved-on-disk messages respect
    /// silent mode.
    /// </summary>
    private void CopyVideoToClipboard(string path)
    {
        try
        {
            long startTime = Stopwatch.GetTimestamp();
            clipboardService.SetFile(path);
            logger.LogInformation("Video copied to clipboard [time={time}ms]", StopwatchHelper.GetDurationInWholeMillisecondsSince(startTime));

            notificationService.ShowMessage(Resources.Notify_FileSavedOnDiskAndToClipboard, x =>
                x.WithCommand(new OpenFolderWithFileSelectedCommand(path)).WithRespectSilentMode(true));
        }
        catch (ClipboardException ex)
        {
            logger.LogError(ex, "");
            notificationService.ShowError(Resources.Notify_FailedToCopyVideoToClipboard + " " +
                                          string.Format(Resources.Notify_FailedToCopyToClipboardExplanation, ProductResources.AppNameGenitive, ProductResources.AppName));
            notificationService.ShowMessage(Resources.Notify_FileSavedOnDisk, x =>
                x.WithCommand(new OpenFolderWithFileSelectedCommand(path)).WithRespectSilentMode(true));
        }
    }
}
