/*
 * Handles the stop-recording request, which RecordVideoCommandHandler also sends itself when disk
 * space runs out. It sends a stop command to the video module proxy. Any exception is caught,
 * shown as a generic error with a support-page link and logged, and the request still returns
 * Unit.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using VelreTix.Properties;
using VelreTix.SkrChildApp;
using VelreTix.SkrSlaveApp;

namespace VelreTix.Commands;

public class StopVideoRecordingCommand : IRequest<Unit>;

public class StopVideoRecordingCommandHandler : IRequestHandler<StopVideoRecordingCommand, Unit>
{
    private readonly VideoModuleAppProxy videoModule;
    private readonly NotificationService notificationService;
    private readonly ILogger logger;

    public StopVideoRecordingCommandHandler(VideoModuleAppProxy videoModule, NotificationService notificationService, ILogger<StopVideoRecordingCommandHandler> logger)
    {
        this.videoModule = videoModule;
        this.notificationService = notificationService;
        this.logger = logger;
    }

    public async Task<Unit> Handle(StopVideoRecordingCommand request, CancellationToken cancellationToken)
    {
        try
        {
            await new StopVideoSlaveAppCommand(videoModule).Execute();
        }
        catch (Exception ex)
        {
            notificationService.ShowError(Resources.Notify_UnknownError, x =>
            {
                x.WithCommand(new OpenSupportPageCommand());
            });

            logger.LogError(ex, "Failed to stop video recording");
        }

        return Unit.Value;
    }
}
