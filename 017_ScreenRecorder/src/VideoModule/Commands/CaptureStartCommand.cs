/*
 * Parses three arguments for starting a continuous capture: the screen capture API, a non-empty
 * monitor name and the capture rectangle. A rectangle whose left or top is negative is then
 * rejected with a FormatException.
 */
using System;
using System.Collections.Generic;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Starts a video capture which can be later acquired by <see cref="CaptureGetFrameCommand"/>.
    /// </summary>
    internal class CaptureStartCommand : Command
    {
        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

        public System.Drawing.Rectangle CaptureArea { get; }

        public CaptureStartCommand(IReadOnlyCollection<string> args) : base(VideoModuleCommand.captureStart)
        {
            var reader = new VideoModuleProtocolReader(args, 3);
            ScreenCaptureApi = reader.ReadEnum<ScreenCaptureApi>();
            MonitorName = reader.ReadNonEmptyString(nameof(MonitorName));

            CaptureArea = reader.ReadRectangle(nameof(CaptureArea));
            // Only the origin is checked here, so an area at -1,0 fails and an area at 0,0 passes
            // this check whatever its size.
            if (CaptureArea.Left < 0 || CaptureArea.Top < 0)
                throw new FormatException($"{nameof(CaptureArea)} left and top must not be negative: {CaptureArea.Left},{CaptureArea.Top}.");
        }
    }
}
