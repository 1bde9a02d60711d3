/*
 * Captures the whole monitor that holds the foreground window and hands the image to the base
 * class's shared screenshot handling. Handle runs the capture only when the operation-state
 * service grants a Screenshot operation, and releases it in finally. Execute locates the monitor,
 * captures into a shared-memory buffer sized to that monitor, and passes the image on as a Default
 * editing result along with the foreground window's title.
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
using Dalvator.Common;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Dalvator.Commands
{
    public class MakeActiveMonitorScreenshotCommand : IRequest<Unit>
    {
    }

    public class MakeActiveMonitorScreenshotCommandHandler : MakeScreenshotCommandHandler, IRequestHandler<MakeActiveMonitorScreenshotCommand, Unit>
    {
        public MakeActiveMonitorScreenshotCommandHandler(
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
            ILogger<MakeActiveMonitorScreenshotCommandHandler> logger)
            : base(screenshotCapturer, settingsManager, appInfoProvider, foregroundWindowInfoProvider, notificationService, clipboardService, audioPlayer, operationStateService, templateFileNameResolver, screenshotFileFormatsProvider, mediator, cloudFileUploadService, logger)
        {
        }

        /// <summary>
        /// The request token is ignored.
        /// </summary>
        public async Task<Unit> Handle(MakeActiveMonitorScreenshotCommand request, CancellationToken _)
        {
            // When another operation is running, the request does nothing and shows no message.
            if (operationStateService.TryStartOperation(OperationType.Screenshot))
            {
                try
                {
                    await Execute();
                }
                finally
                {
                    // Only reached after a successful start, so every StopOperation matches one
                    // TryStartOperation.
                    operationStateService.StopOperation();
                }
            }
            return Unit.Value;
        }

        private async Task Execute()
        {
            try
            {
                // Read before the capture starts and passed on with the image.
                var windowTitle = foregroundWindowInfoProvider.Title;

                // MONITOR_DEFAULTTOPRIMARY makes a missing or off-screen foreground window fall
                // back to the primary monitor instead of yielding no monitor.
                var monitor = new MonitorInfo(PInvoke.MonitorFromWindow(PInvoke.GetForegroundWindow(), Windows.Win32.Graphics.Gdi.MONITOR_FROM_FLAGS.MONITOR_DEFAULTTOPRIMARY));

                var captureArea = monitor.GetRectangle();

                // The buffer is disposed only after the editing action has finished, so that
                // action must be done with the image before it returns.
                using (var image = new SharedMemoryRawImage(new ImageFormat(captureArea.Size, PixelFormat.BGRX)))
                {
                    await screenshotCapturer.CaptureAsync(monitor.MonitorName, captureArea, image.SharedMemoryName, settings.DrawCursorOnScreenshot, VideoModuleContract.ScreenCaptureApi.Auto);

                    await PerformScreenshotEditingAction(new ScreenshotEditingResult(ScreenshotEditingAction.Default, image), windowTitle);
                }
            }
            catch (Exception e)
            {
                notificationService.ShowError(Properties.Resources.Notify_UnknownError, o => o.WithCommand(new OpenSupportPageCommand()));
                logger.LogError(e, "Failed to make active monitor screenshot");
            }
        }
    }
}
