/*
 * Toggles recording pause by sending "togglePause" to the video module and waiting up to five
 * seconds for its reply. A reply whose first element is "ok" in any case and whose second element
 * parses as a bool updates the recording window's pause state; any other reply leaves it
 * unchanged. Any exception shows an error notification with a support-page command and is logged,
 * and the handler still returns Unit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using VelreTix.Properties;
using VelreTix.SkrChildApp;

namespace VelreTix.Commands;

public class ToggleVideoRecordingPauseCommandHandler : IRequestHandler<ToggleVideoRecordingPauseCommand, Unit>
{
    private readonly VideoModuleAppProxy videoModule;
    private readonly VideoRecordingWindowManager videoRecordingWindowManager;
    private readonly NotificationService notificationService;
    private readonly ILogger logger;

    public ToggleVideoRecordingPauseCommandHandler(VideoModuleAppProxy videoModule, VideoRecordingWindowManager videoRecordingWindowManager, NotificationService notificationService, ILogger<ToggleVideoRecordingPauseCommandHandler> logger)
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
            await videoModule.SendCommand("togglePause", new List<string>());
            var result = await videoModule.ReceiveCommandResult("togglePause", TimeSpan.FromSeconds(5));
            if (result == null)
            {
                // A null reply is treated as a failure and handled by the catch below.
                throw new Exception("togglePause must return value, but returned null");
            }
            // ["ok","true"] sets paused, and ["OK","False"] clears it, since TryParse ignores
            // case; ["ok"] or ["error","x"] change nothing and show no error.
            if (result.Length > 1 && result[0].ToLower() == "ok" && bool.TryParse(result[1], out var isPaused))
            {
                videoRecordingWindowManager.SetPauseState(isPaused);
            }
        }
        catch (Exception exc)
        {
            // The exception is not rethrown, so the caller's send completes normally.
            notificationService.ShowError(Resources.Notify_UnknownError, options => options.WithCommand(new OpenSupportPageCommand()));
            logger.LogError(exc, "Failed to toggle video recording pause");
        }

        return Unit.Value;
    }
}
