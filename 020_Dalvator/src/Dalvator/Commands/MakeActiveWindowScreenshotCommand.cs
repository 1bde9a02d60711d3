/*
 * Captures the foreground window's visible frame, clipped to the screen, and hands the image to
 * the base class's shared screenshot handling. Handle runs only when a Screenshot operation can be
 * started and stops it in finally. Execute reads the window's extended frame bounds through DWM,
 * chooses a clipping rectangle (the window's single monitor, or the whole virtual screen
 * otherwise), and captures that area into a shared-memory buffer. Every Win32 failure is thrown as
 * WinApiException and ends in the generic error notification.
 */
using AudioVideoCore;
using Common;
using Dalvator.BackgroundServices;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Dalvator.Common;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;

namespace Dalvator.Commands
{
    public class MakeActiveWindowScreenshotCommand : IRequest<Unit>
    {
    }

    public class MakeActiveWindowScreenshotCommandHandler : MakeScreenshotCommandHandler, IRequestHandler<MakeActiveWindowScreenshotCommand, Unit>
    {
        public MakeActiveWindowScreenshotCommandHandler(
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
            ILogger<MakeActiveWindowScreenshotCommandHandler> logger)
            : base(screenshotCapturer, settingsManager, appInfoProvider, foregroundWindowInfoProvider, notificationService, clipboardService, audioPlayer, operationStateService, templateFileNameResolver, screenshotFileFormatsProvider, mediator, cloudFileUploadService, logger)
        {
        }

        /// <summary>
        /// The request token is ignored; a refused start returns without any capture or message.
        /// </summary>
        public async Task<Unit> Handle(MakeActiveWindowScreenshotCommand request, CancellationToken _)
        {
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
            try
            {
                var windowTitle = foregroundWindowInfoProvider.Title;

                // Get the foreground window handle and its bounding rectangle excluding invisible resize borders
                var foregroundWindowHandle = PInvoke.GetForegroundWindow();
                // Throwing here sends the no-window case to the generic error handler below.
                if (foregroundWindowHandle == HWND.Null)
                {
                    throw new WinApiException("GetForegroundWindow()", null);
                }

                var r = new RECT();
                unsafe
                {
                    // The HRESULT is checked because the RECT is left unfilled on failure; it is
                    // turned into an exception for the log.
                    var result = PInvoke.DwmGetWindowAttribute(foregroundWindowHandle, DWMWINDOWATTRIBUTE.DWMWA_EXTENDED_FRAME_BOUNDS, &r, (uint)sizeof(RECT));
                    if (result.Failed)
                    {
                        throw new WinApiException("DwmGetWindowAttribute(DWMWA_EXTENDED_FRAME_BOUNDS)", Marshal.GetExceptionForHR(result)!);
                    }
                }
                // The RECT is converted implicitly into a Rectangle in screen coordinates.
                Rectangle captureArea = r;

                // Clip that rectangle to its monitor, or to the whole virtual screen when it spans several monitors
                var monitors = VirtualScreen.GetMonitors().Where(x => x.GetRectangle().IntersectsWith(captureArea)).ToList();

                Rectangle monitor;
                // With exactly one intersecting monitor, the window is clipped to it. With two or
                // more, or none, the clip is the virtual screen; for example, a window straddling
                // two side-by-side monitors keeps both parts.
                if (monitors.Count == 1)
                {
                    monitor = monitors[0].GetRectangle();
                }
                else
                {
                    monitor = VirtualScreen.GetRectangle();
                }

                // Intersect changes captureArea in place. Example: a window that starts at X =
                // -100 and is 800 wide on a monitor starting at 0 is cut to X = 0 with width 700.
                captureArea.Intersect(monitor);

                using (var image = new SharedMemoryRawImage(new ImageFormat(captureArea.Size, PixelFormat.BGRX)))
                {
                    // A monitor name is passed only for the single-monitor case; otherwise an
                    // empty name is given, as the desktop capture does.
                    await screenshotCapturer.CaptureAsync(monitors.Count == 1 ? monitors[0].MonitorName : "", captureArea, image.SharedMemoryName, settings.DrawCursorOnScreenshot, VideoModuleContract.ScreenCaptureApi.Auto);

                    await PerformScreenshotEditingAction(new ScreenshotEditingResult(ScreenshotEditingAction.Default, image), windowTitle);
                }
            }
            catch (Exception e)
            {
                notificationService.ShowError(Properties.Resources.Notify_UnknownError, o => o.WithCommand(new OpenSupportPageCommand()));
                // Logged after the notification; the exception is not rethrown.
                logger.LogError(e, "Failed to make active window screenshot");
            }
        }
    }
}
