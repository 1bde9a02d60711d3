/*
 * Starts the video module child process when the host starts, and connects it to the rest of the
 * app. The constructor wires the proxy's connection and failure events and a "recordingProgress"
 * message handler before StartAsync launches the proxy. When the child connects, any action
 * pending from the command line is run once through MediatR on the UI dispatcher. A failed launch
 * shows an error notification that offers a command to open the support page. StopAsync does
 * nothing.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using VelreTix.Commands;
using VelreTix.SkrChildApp;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace VelreTix.BackgroundServices
{
    public class VideoModuleAppProxyServer : IHostedService
    {
        private readonly ILogger logger;
        private readonly VideoModuleAppProxy videoModuleProxy;
        private readonly Dispatcher dispatcher;
        private readonly IMediator mediator;
        private readonly NotificationService notificationService;
        private readonly SkrCommandLineArgument commandLineArgument;

        public VideoModuleAppProxyServer(
            VideoModuleAppProxy videoModuleProxy,
            Dispatcher dispatcher,
            IMediator mediator,
            NotificationService notificationService,
            SkrCommandLineArgument commandLineArgument,
            VideoRecordingWindowManager videoRecordingWindowManager,
            ILogger<VideoModuleAppProxyServer> logger)
        {
            this.logger = logger;
            this.videoModuleProxy = videoModuleProxy;
            this.dispatcher = dispatcher;
            this.mediator = mediator;
            this.notificationService = notificationService;
            this.commandLineArgument = commandLineArgument;

            // These handlers are attached here, before StartAsync calls RunAsync, so connection
            // and launch-failure events raised once the proxy runs reach them.
            videoModuleProxy.OnChildConnected += VideoModuleProxy_OnChildConnected;
            videoModuleProxy.OnFailedToRunChildProcess += VideoModuleProxy_OnFailedToRunChildProcess;
            // Messages named "recordingProgress" carry a string array payload, which is passed
            // straight to the recording window manager.
            videoModuleProxy.RegisterHandler<string[]>("recordingProgress", videoRecordingWindowManager.UpdateRecordingProgress);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            logger.LogInformation("Starting video module");
            // The task from RunAsync is not awaited, so host startup goes on without waiting for
            // the child process to launch or connect.
            videoModuleProxy.RunAsync();

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        private void VideoModuleProxy_OnChildConnected(object sender, EventArgs e)
        {
            // When no command-line action is pending, nothing is queued on the dispatcher.
            if (commandLineArgument.Action != SkrCommandLineArgument.CommandLineAction.None)
            {
                // BeginInvoke queues the async lambda on the UI thread and returns at once.
                // Exceptions from the commands are caught inside the lambda, because nothing
                // awaits the queued work.
                dispatcher.BeginInvoke(new Func<Task>(async () =>
                {
                    try
                    {
                        switch (commandLineArgument.Action)
                        {
                            case SkrCommandLineArgument.CommandLineAction.MakeScreenshot:
                                logger.LogInformation("Executing command line action: {action}", commandLineArgument.Action);
                                // Action is set back to None before the command is sent, so a
                                // later connection event finds nothing pending and does not run
                                // the action again.
                                commandLineArgument.Action = SkrCommandLineArgument.CommandLineAction.None;

                                await mediator.Send(new MakeRegionScreenshotCommand(CommandInvokeType.Other));
                                break;
                            case SkrCommandLineArgument.CommandLineAction.MakeVideo:
                                logger.LogInformation("Executing command line action: {action}", commandLineArgument.Action);
                                commandLineArgument.Action = SkrCommandLineArgument.CommandLineAction.None;

                                await mediator.Send(new RecordVideoCommand());
                                break;
                            case SkrCommandLineArgument.CommandLineAction.UploadFile:
                                logger.LogInformation("Executing command line action: {action}", commandLineArgument.Action);
                                commandLineArgument.Action = SkrCommandLineArgument.CommandLineAction.None;

                                // For uploads, the command-line Argument is the file passed to the
                                // cloud upload command.
                                await mediator.Send(new UploadFileToCloudCommand(commandLineArgument.Argument));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to execute action on video module connection: {action}", commandLineArgument.Action);
                    }
                }));
            }
        }

        private void VideoModuleProxy_OnFailedToRunChildProcess()
        {
            notificationService.ShowError(Properties.Resources.Notify_FailedToStartVideoModuleProcess, x =>
            {
                x.WithCommand(new OpenSupportPageCommand());
            });
        }
    }
}
