/*
 * Turns a parsed start command into the settings used to build a recording pipeline. It copies the
 * command's fields and reads the resolution of the named monitor through MonitorInfo. It then
 * rejects a recording area that does not fit on that monitor and derives the output video size.
 * Because of the monitor lookup, construction depends on the display present at that moment.
 */
using System;
using System.Drawing;
using System.Linq;
using Common;
using VideoModule.Commands;
using VideoModuleContract;

namespace VideoModule
{
    internal class PipelineConfiguration
    {
        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

        public Size MonitorResolution { get; }

        public Rectangle RecordingArea { get; }

        public int MaxOutputVideoHeight { get; }

        public int VideoFrameRate { get; }

        /// <summary>
        /// A fixed scaler name that is not taken from the start command.
        /// </summary>
        public string VideoScaleAlgorithm { get; } = "SWS_BICUBIC";

        public string OutputFile { get; }

        public string? InputAudioDeviceId { get; }

        public bool IsInputAudioDeviceMuted { get; }

        public string? OutputAudioDeviceId { get; }

        public bool IsOutputAudioDeviceMuted { get; }

        public TimeSpan MaxRecordDuration { get; }

        public bool ShowMousePointer { get; }

        public bool HighlightMousePointer { get; }

        public bool HighlightMouseClicks { get; }

        public bool CaptureTest { get; }

        public Size OutputVideoResolution { get; }

        public PipelineConfiguration(StartCommand startCommand)
        {
            if (startCommand == null) throw new ArgumentNullException(nameof(startCommand));

            ScreenCaptureApi = startCommand.ScreenCaptureApi;
            MonitorName = startCommand.MonitorName;
            RecordingArea = startCommand.RecordingArea;
            MaxOutputVideoHeight = startCommand.MaxOutputVideoHeight;
            VideoFrameRate = startCommand.VideoFrameRate;
            OutputFile = startCommand.OutputFile;
            InputAudioDeviceId = startCommand.InputAudioDeviceId;
            IsInputAudioDeviceMuted = startCommand.IsInputAudioDeviceMuted;
            OutputAudioDeviceId = startCommand.OutputAudioDeviceId;
            IsOutputAudioDeviceMuted = startCommand.IsOutputAudioDeviceMuted;
            MaxRecordDuration = startCommand.MaxRecordDuration;
            ShowMousePointer = startCommand.ShowMousePointer;
            HighlightMousePointer = startCommand.HighlightMousePointer;
            HighlightMouseClicks = startCommand.HighlightMouseClicks;

            // Recording area must be within screen
            MonitorResolution = new MonitorInfo(MonitorName).GetRectangle().Size;
            // The area is tested against a rectangle at 0,0 of the monitor's size, so its
            // coordinates are monitor-relative. On a 1920x1080 monitor, an area at 100,100 of size
            // 1820x980 fits (right edge 1920), while a width of 1830 fails.
            if (!new Rectangle(Point.Empty, MonitorResolution).Contains(RecordingArea))
                throw new InvalidOperationException("Recording area extends beyond screen.");

            OutputVideoResolution = CalculateOutputVideoResolution();
        }

        private Size CalculateOutputVideoResolution()
        {
            // There is no upscaling: when the height limit is at or above the area height, the
            // area size is used unchanged. StartCommand has already required that size to be even.
            if (MaxOutputVideoHeight >= RecordingArea.Height)
                return RecordingArea.Size;

            var scaleFactor = (double)MaxOutputVideoHeight / RecordingArea.Height;
            // The width is scaled by the same factor and rounded to the nearest even number. For a
            // 1366x768 area limited to 480, the factor 0.625 gives 853.75, half is 426.875, which
            // rounds to 427, so the width is 854.
            var outputWidth = 2 * (int)Math.Round((scaleFactor * RecordingArea.Width) / 2);
            // A very narrow area can round to zero: width 2 scaled by 0.1 gives 0.1 after halving,
            // which rounds to 0. The minimum of 2 keeps the width even and non-zero.
            if (outputWidth == 0)
                outputWidth = 2;

            return new Size(outputWidth, MaxOutputVideoHeight);
        }
    }
}
