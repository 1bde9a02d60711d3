/*
 * Stops the current recording through the video module; RecordVideoCommandHandler sends it itself
 * when disk space or cloud quota runs out, and then awaits the recording task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using VideoModuleContract;

namespace Dalvator.Commands;

public class StopVideoRecordingCommand : IRequest<Unit>
{

}

public class StopVideoRecordingCommandHandler : IRequestHandler<StopVideoRecordingCommand, Unit>
{
    private readonly VideoModule videoModule;
    private readonly NotificationService notificationService;
    private readonly ILogger logger;

    public StopVideoRecordingCommandHandler(VideoModule videoModule, NotificationService notificationService, ILogger<StopVideoRecordingCommandHandler> logger)
    {
        this.videoModule = videoModule;
        this.notificationService = notificationService;
        this.logger = logger;
    }

    public async Task<Unit> Handle(StopVideoRecordingCommand request, CancellationToken cancellationToken)
    {
        try
        {
            await videoModule.StopRecordingAsync();
        }
        catch (Exception e)
        {
            notificationService.ShowError(Properties.Resources.Notify_UnknownError, x => x.WithCommand(new OpenSupportPageCommand()));
            logger.LogError(e, "Failed to stop video recording");
        }

        return Unit.Value;
    }
}
