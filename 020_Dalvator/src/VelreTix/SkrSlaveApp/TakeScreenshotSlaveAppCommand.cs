/*
 * Sends a screenshot request over the IPC proxy to the video module and waits for its reply.
 * Execute tries the Wgc capture API first, but only when a monitor name is set and
 * WgcSupportChecker reports mouse hiding support; if that attempt throws, it falls back to BitBlt.
 * Each attempt runs TakeScreenshot, which builds the area payload, sends "screenshot" and reads
 * the result within MaxExecutionTime. A "ready" reply ends the call, and an AccessDenied error
 * restarts the module and tries again, up to four tries. Every other reply throws.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Microsoft.Extensions.Logging;
using ScreenRecorderCommon;
using VelreTix.SkrChildApp;

namespace VelreTix.SkrSlaveApp
{
    public class TakeScreenshotSlaveAppCommand : IIPCCommand
    {
        private readonly IIPCProxy videoModule;
        private readonly string? monitorName;
        private readonly Rectangle captureArea;
        private readonly string sharedMemoryName;
        private readonly bool showMousePointer;
        private readonly ILogger logger;

        /// <summary>
        /// This is also the timeout passed to ReceiveCommandResult on each attempt, so one call to
        /// Execute can take several such waits.
        /// </summary>
        public TimeSpan MaxExecutionTime => TimeSpan.FromSeconds(10);

        public TakeScreenshotSlaveAppCommand(IIPCProxy videoModule, string? monitorName, Rectangle captureArea, string sharedMemoryName, bool showMousePointer, ILogger logger)
        {
            this.videoModule = videoModule;
            this.monitorName = monitorName;
            this.captureArea = captureArea;
            this.sharedMemoryName = sharedMemoryName;
            this.showMousePointer = showMousePointer;
            this.logger = logger;
        }

        public async Task Execute()
        {
            // Wgc needs a monitor name, because the non-BitBlt path builds a MonitorInfo from
            // monitorName to find the monitor's origin.
            if (!string.IsNullOrEmpty(monitorName) && WgcSupportChecker.IsMouseHidingSupported())
            {
                try
                {
                    await TakeScreenshot(ScreenCaptureApi.Wgc);
                    return;
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so whatever caused the Wgc failure,
                    // control falls through to the BitBlt attempt below.
                    logger.LogWarning(ex, "Failed to take screenshot");
                }
            }

            await TakeScreenshot(ScreenCaptureApi.BitBlt);
        }

        private async Task TakeScreenshot(ScreenCaptureApi api)
        {
            const int maxRetries = 4;

            int retriesCounter = 0;
            while (retriesCounter < maxRetries)
            {
                // The module is restarted before every retry but never before the first attempt;
                // the retry number is passed along.
                if (retriesCounter > 0)
                {
                    await VideoModuleAppProxy.RestartVideoModuleAsync(videoModule, retriesCounter);
                }

                // Rectangle is a struct, so this copy lets Offset change the area without touching
                // the captureArea field between retries.
                var area = captureArea;
                if (api != ScreenCaptureApi.BitBlt)
                {
                    // Wgc coordinates are taken relative to the monitor. A capture area at (2020,
                    // 100, 800, 600) on a monitor whose rectangle starts at (1920, 0) becomes
                    // (100, 100, 800, 600). BitBlt keeps the area as given.
                    var origin = new MonitorInfo(monitorName!).GetRectangle();
                    area.Offset(-origin.X, -origin.Y);
                }
                // Sent as comma-separated left,top,width,height, for example "100,100,800,600".
                var areaPayload = $"{area.Left},{area.Top},{area.Width},{area.Height}";

                // Argument order: API name, monitor name, area, shared memory name, then "1" or
                // "0" for the mouse pointer.
                await videoModule.SendCommand("screenshot", new List<string>()
                {
                    api.ToString(),
                    monitorName!,
                    areaPayload,
                    sharedMemoryName,
                    showMousePointer ? "1" : "0",
                });

                var res = await videoModule.ReceiveCommandResult("screenshot", MaxExecutionTime);
                // A null or empty reply is treated as a protocol failure and ends the command
                // without a retry.
                if (res == null || res.Count() < 1) throw new Exception("Invalid response from video module for command 'screenshot'");

                string resCode = res[0].ToLower();
                switch (resCode)
                {
                    case "ready":
                        return;
                    case "error":
                        // An error reply carries its code at index 1 and its message at index 2. A
                        // code that does not parse, or any code except AccessDenied, throws at
                        // once. Only AccessDenied falls through to the retry.
                        if (!Enum.TryParse(res[1], out ErrorCode errorCode))
                        {
                            throw new Exception($"Taking screenshot has been failed with code {res[1]}: {res[2]}");
                        }
                        if (errorCode != ErrorCode.AccessDenied)
                        {
                            throw new Exception($"Taking screenshot has been failed with code {res[1]}: {res[2]}");
                        }
                        break;
                    default:
                        // Any status other than "ready" or "error" throws, with the whole reply
                        // joined by ';' in the message.
                        throw new Exception("TakeScreenshotSlaveAppCommand: Invalid execution path: " + string.Join(";", res));
                }

                retriesCounter++;
            }

            // Reached only after four AccessDenied replies in a row.
            throw new Exception($"Cannot take screenshot after {maxRetries} tries.");
        }
    }
}
