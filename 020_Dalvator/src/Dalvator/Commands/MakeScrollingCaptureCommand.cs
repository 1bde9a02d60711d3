/*
 * Runs a scrolling capture. It claims the shared screenshot operation slot, checks a usage limit,
 * shows the scrolling capture window, and passes any result that is not Close to the base class's
 * PerformScreenshotEditingAction. Both the slot release and the window hide sit in finally blocks,
 * so an exception in the capture cannot leave either one held.
 */
using Dalvator.BackgroundServices;
using Dalvator.Common;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands;

public class MakeScrollingCaptureCommand : IRequest<Unit>
{
}

public class MakeScrollingCaptureCommandHandler : MakeScreenshotCommandHandler, IRequestHandler<MakeScrollingCaptureCommand, Unit>
{
    private readonly ScrollingCaptureWindowManager scrollingCaptureWindowManager;
    private readonly ScrollingCaptureAvailabilityService scrollingCaptureAvailabilityService;

    public MakeScrollingCaptureCommandHandler(
        ScreenshotCapturer screenshotCapturer,
        SettingsManager settingsManager,
        AppInfoProvider appInfoProvider,
        IForegroundWindowInfoProvider foregroundWindowInfoProvider,
        NotificationService notificationService,
        ClipboardService clipboardService,
        AudioPlayer audioPlayer,
        OperationStateService operationStateService,
        TemplateFileNameResolver templateFileNameResolver,
        ScreenshotFileFormatsProvider screenshotFileFormatsProvider,
        IMediator mediator,
        ScrollingCaptureWindowManager scrollingCaptureWindowManager,
        ScrollingCaptureAvailabilityService scrollingCaptureAvailabilityService,
        CloudFileUploadService cloudFileUploadService,
        ILogger<MakeScrollingCaptureCommandHandler> logger) : 
        base(
            screenshotCapturer,
            settingsManager,
            appInfoProvider,
            foregroundWindowInfoProvider,
            notificationService,
            clipboardService,
            audioPlayer,
            operationStateService,
            templateFileNameResolver,
            screenshotFileFormatsProvider,
            mediator,
            cloudFileUploadService,
            logger)
    {
        this.scrollingCaptureWindowManager = scrollingCaptureWindowManager;
        this.scrollingCaptureAvailabilityService = scrollingCaptureAvailabilityService;
    }

    public async Task<Unit> Handle(MakeScrollingCaptureCommand request, CancellationToken cancellationToken)
    {
        // If another operation already holds the slot, the request is dropped without notice;
        // StopOperation runs only when this call started an operation.
        if (operationStateService.TryStartOperation(OperationType.Screenshot))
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
        if (!scrollingCaptureAvailabilityService.CanCreateScrollingCapture())
        {
            // The notice is formatted with the current success count and the constant 20, and it
            // links to a purchase command that carries a tracking query.
            notificationService.ShowMessage(
                string.Format(Resources.Notify_ScrollingCaptureLimitReached, scrollingCaptureAvailabilityService.ScrollingCaptureSuccessCount, 20),
                x => x.WithCommand(new BuyProInBrowserCommand("utm_source=app&utm_medium=notification&utm_campaign=scroll_limit")));

            logger.LogWarning("Failed to make scrolling capture: limit reached");

            // This return comes before the try block, so Hide is not called, which fits because
            // the window was never shown.
            return;
        }

        try
        {
            // The title is read before the capture window is shown.
            var windowTitle = foregroundWindowInfoProvider.Title;
            // The template name is resolved without its extension and offered to the capture
            // window.
            var fileName = Path.GetFileNameWithoutExtension(GetLocalFileName(windowTitle));

            var result = await scrollingCaptureWindowManager.Show(fileName);

            // Close means the capture was abandoned: nothing is saved and the success count does
            // not go up.
            if (result.Action != ScreenshotEditingAction.Close)
            {
                await PerformScreenshotEditingAction(result, windowTitle, true);

                // The count goes up once PerformScreenshotEditingAction returns, which also
                // happens when that method handled a directory or upload failure itself.
                scrollingCaptureAvailabilityService.OnScrollingCaptureSucceeded();
            }
        }
        catch (Exception ex)
        {
            notificationService.ShowError(Resources.Notify_UnknownError, x => x.WithCommand(new OpenSupportPageCommand()));
            logger.LogError(ex, "Failed to make scrolling capture");
        }
        finally
        {
            // Hides the capture window after success, after Close, and after any exception.
            scrollingCaptureWindowManager.Hide();
        }
    }
}
