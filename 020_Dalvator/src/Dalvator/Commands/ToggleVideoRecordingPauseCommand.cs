/*
 * Toggles pause on the running recording through the video module, then mirrors the resulting
 * state in the recording window; failures become a notification and a log entry instead of an
 * exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using VideoModuleContract;

namespace Dalvator.Commands;

public class ToggleVideoRecordingPauseCommand : IRequest<Unit>
{

}

public class ToggleVideoRecordingPauseCommandHandler : IRequestHandler<ToggleVideoRecordingPauseCommand, Unit>
{
    private readonly VideoModule videoModule;
    private readonly VideoRecordingWindowManager videoRecordingWindowManager;
    private readonly NotificationService notificationService;
    private readonly ILogger logger;

    public ToggleVideoRecordingPauseCommandHandler(VideoModule videoModule, VideoRecordingWindowManager videoRecordingWindowManager, NotificationService notificationService, ILogger<ToggleVideoRecordingPauseCommandHandler> logger)
    {
        this.videoModule = videoModule;
        this.videoRecordingWindowManager = videoRecordingWindowManager;
        this.notificationService = notificationService;
        this.logger = logger;
    }

    public async Task<Unit> Handle(ToggleVideoRecordingPauseCommand request, CancellationToken cancellationToken)
    {
        try
        {
            bool isPaused = await videoModule.TogglePauseAsync();
            // The window takes the paused flag returned by the module rather than flipping its own
            // state, so both stay in step; if the toggle throws, the window is left unchanged.
            videoRecordingWindowManager.SetPauseState(isPaused);
        }
        catch (Exception e)
        {
            // The error notice links the support page, and the exception is logged but not
            // rethrown, so the sender always receives Unit.
            notificationService.ShowError(Properties.Resources.Notify_UnknownError, x => x.WithCommand(new OpenSupportPageCommand()));
            logger.LogError(e, "Failed to toggle video recording pause");
        }

        return Unit.Value;
    }
}
