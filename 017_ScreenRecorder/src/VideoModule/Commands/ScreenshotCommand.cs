/*
 * Parses five arguments for a one-off screenshot: capture API, monitor name, capture rectangle, a
 * non-empty shared-memory name and a mouse-pointer flag.
 */
using System.Collections.Generic;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Creates a one-time screenshot of a given screen region.
    /// </summary>
    internal class ScreenshotCommand : Command
    {
        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

        public System.Drawing.Rectangle CaptureArea { get; }

        public string SharedMemoryName { get; }

        public bool ShowMousePointer { get; }

        public ScreenshotCommand(IReadOnlyCollection<string> args) : base(VideoModuleCommand.screenshot)
        {
            var reader = new VideoModuleProtocolReader(args, 5);
            ScreenCaptureApi = reader.ReadEnum<ScreenCaptureApi>();
            // Unlike CaptureStartCommand, the monitor name here may be empty, and the rectangle's
            // origin is not checked for negative values.
            MonitorName = reader.ReadString();
            CaptureArea = reader.ReadRectangle(nameof(CaptureArea));
            SharedMemoryName = reader.ReadNonEmptyString(nameof(SharedMemoryName));
            ShowMousePointer = reader.ReadFlag(nameof(ShowMousePointer));
        }
    }
}
