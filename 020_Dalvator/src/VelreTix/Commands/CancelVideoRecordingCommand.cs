/*
 * Handles the cancel-recording request by sending a cancel command to the video module proxy. Any
 * exception from that call is caught here: the user sees a generic error notification with a
 * support-page link, the failure is logged, and nothing propagates back to the sender.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using VelreTix.Properties;
using VelreTix.SkrChildApp;
using VelreTix.SkrSlaveApp;

namespace VelreTix.Commands;

public class CancelVideoRecordingCommand : IRequest;

public class CancelVideoRecordingCommandHandler : IRequestHandler<CancelVideoRecordingCommand>
{
    private readonly VideoModuleAppProxy videoModule;
    private readonly NotificationService notificationService;
    private readonly ILogger logger;

    public CancelVideoRecordingCommandHandler(VideoModuleAppProxy videoModule, NotificationService notificationService, ILogger<CancelVideoRecordingCommandHandler> logger)
    {
        this.videoModule = videoModule;
        this.notificationService = notificationService;
        this.logger = logger;
    }

    public async Task Handle(CancelVideoRecordingCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // A new command object wraps the shared proxy on each request, and a failure in it
            // ends in the catch below.
            await new CancelVideoSlaveAppCommand(videoModule).Execute();
        }
        catch (Exception ex)
        {
            notificationService.ShowError(Resources.Notify_UnknownError, x =>
            {
                x.WithCommand(new OpenSupportPageCommand());
            });

            logger.LogError(ex, "Failed to cancel video recording");
        }
    }
}
