/*
 * Hosted service that wires video-module events to the recording-window and muted-microphone
 * managers. It then starts the video module in the background and runs the command-line action
 * only if that start succeeds. StartAsync returns at once without awaiting that work, and
 * StopAsync does nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Dalvator.BackgroundServices;
using Dalvator.Commands;
using Dalvator.Properties;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Dalvator.BackgroundServices;

public class VideoModuleStartupService : IHostedService
{
    private readonly ILogger logger;
    private readonly VideoModule videoModule;
    private readonly CommandLineActionExecutor commandLineActionExecutor;
    private readonly NotificationService notificationService;
    private readonly CommandLineArguments commandLineArguments;

    public VideoModuleStartupService(
        VideoModule videoModule,
        CommandLineActionExecutor commandLineActionExecutor,
        NotificationService notificationService,
        CommandLineArguments commandLineArguments,
        VideoRecordingWindowManager videoRecordingWindowManager,
        VideoRecordingMutedMicrophoneWarningManager mutedMicrophoneWarningManager,
        ILogger<VideoModuleStartupService> logger)
    {
        this.logger = logger;
        this.videoModule = videoModule;
        this.commandLineActionExecutor = commandLineActionExecutor;
        this.notificationService = notificationService;
        this.commandLineArguments = commandLineArguments;

        // Attached in the constructor and never detached; the two managers are not kept as fields.
        videoModule.RecordingProgress += videoRecordingWindowManager.UpdateRecordingProgress;
        videoModule.AudioLevel += videoRecordingWindowManager.UpdateAudioLevel;
        videoModule.AudioDeviceFailed += videoRecordingWindowManager.UpdateAudioDeviceFailed;
        videoModule.SpeechActivity += mutedMicrophoneWarningManager.UpdateSpeechActivity;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Not awaited, so host startup does not wait for the video module; start failures are
        // handled inside.
        StartVideoModuleAsync();

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    private async Task StartVideoModuleAsync()
    {
        try
        {
            await videoModule.StartAsync();
        }
        catch (System.Exception ex)
        {
            logger.LogError(ex, "Failed to start video module");

            // On failure the user gets an error with a support-page command, and the command-line
            // action is skipped.
            notificationService.ShowError(Resources.Notify_FailedToStartVideoModuleProcess, x => x.WithCommand(new OpenSupportPageCommand()));

            return;
        }

        // Exceptions from the command-line action are not caught in this method.
        await commandLineActionExecutor.ExecuteAsync(commandLineArguments);
    }
}
