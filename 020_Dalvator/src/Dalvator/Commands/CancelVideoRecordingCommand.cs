/*
 * Handles a request that carries no data by asking the video module to cancel its recording, and
 * turns any failure into a logged error and a user notification so that nothing reaches the
 * sender.
 */
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands;

public class CancelVideoRecordingCommand : IRequest<Unit>
{
}

public class CancelVideoRecordingCommandHandler : IRequestHandler<CancelVideoRecordingCommand, Unit>
{
    private readonly VideoModule videoModule;
    private readonly NotificationService notificationService;
    private readonly ILogger logger;

    public CancelVideoRecordingCommandHandler(
        VideoModule videoModule,
        NotificationService notificationService,
        ILogger<CancelVideoRecordingCommandHandler> logger)
    {
        this.videoModule = videoModule;
        this.notificationService = notificationService;
        this.logger = logger;
    }

    public async Task<Unit> Handle(CancelVideoRecordingCommand request, CancellationToken cancellationToken)
    {
        // Every exception is caught here, so the sender always gets Unit back, and the error
        // notice carries a command that opens the support page.
        try
        {
            await videoModule.CancelRecordingAsync();
        }
        catch (Exception ex)
        {
            notificationService.ShowError(Resources.Notify_UnknownError, x => x.WithCommand(new OpenSupportPageCommand()));
            logger.LogError(ex, "Failed to cancel video recording");
        }

        return Unit.Value;
    }
}
