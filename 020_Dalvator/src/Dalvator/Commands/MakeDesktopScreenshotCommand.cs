/*
 * Captures the whole virtual screen, covering all monitors, and hands the image to the base
 * class's shared screenshot handling. Handle runs only when a Screenshot operation can be started
 * and always stops it afterwards. Execute sizes a shared-memory buffer to the virtual screen,
 * captures into it with no monitor name, and passes it on as a Default editing result together
 * with the foreground window's title. Any failure becomes a logged generic error with a
 * support-page command.
 */
using AudioVideoCore;
using Common;
using Dalvator.BackgroundServices;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands
{
    public class MakeDesktopScreenshotCommand : IRequest<Unit>
    {
    }

    public class MakeDesktopScreenshotCommandHandler : MakeScreenshotCommandHandler, IRequestHandler<MakeDesktopScreenshotCommand, Unit>
    {
        public MakeDesktopScreenshotCommandHandler(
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
            CloudFileUploadService cloudFileUploadService,
            ILogger<MakeDesktopScreenshotCommandHandler> logger)
            : base(screenshotCapturer, settingsManager, appInfoProvider, foregroundWindowInfoProvider, notificationService, clipboardService, audioPlayer, operationStateService, templateFileNameResolver, screenshotFileFormatsProvider, mediator, cloudFileUploadService, logger)
        {
        }

        /// <summary>
        /// The request token is ignored; if another operation holds the state, nothing happens.
        /// </summary>
        public async Task<Unit> Handle(MakeDesktopScreenshotCommand request, CancellationToken _)
        {
            if (operationStateService.TryStartOperation(OperationType.Screenshot))
            {
                try
                {
                    await Execute();
                }
                finally
                {
                    // Runs even if Execute throws, although Execute already catches its own
                    // errors.
                    operationStateService.StopOperation();
                }
            }
            return Unit.Value;
        }

        private async Task Execute()
        {
            try
            {
                // Read before capture, so the title belongs to the window that was active when the
                // command ran.
                var windowTitle = foregroundWindowInfoProvider.Title;

                // The rectangle can start at negative coordinates when a monitor lies left of or
                // above the primary one.
                var captureArea = VirtualScreen.GetRectangle();

                using (var image = new SharedMemoryRawImage(new ImageFormat(captureArea.Size, PixelFormat.BGRX)))
                {
                    // The empty monitor name is paired with the full virtual-screen rectangle, as
                    // in the multi-monitor case of the window capture.
                    await screenshotCapturer.CaptureAsync("", captureArea, image.SharedMemoryName, settings.DrawCursorOnScreenshot, VideoModuleContract.ScreenCaptureApi.Auto);

                    // The buffer stays alive until this action completes, then is disposed.
                    await PerformScreenshotEditingAction(new ScreenshotEditingResult(ScreenshotEditingAction.Default, image), windowTitle);
                }
            }
            catch (Exception e)
            {
                notificationService.ShowError(Properties.Resources.Notify_UnknownError, o => o.WithCommand(new OpenSupportPageCommand()));
                logger.LogError(e, "Failed to make desktop screenshot");
            }
        }
    }
}
