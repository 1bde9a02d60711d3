/*
 * Builds the settings for one recording from a validated StartCommand. It copies the command's
 * values, then queries the named monitor's size and rejects a recording area that does not fit on
 * it. It then derives the output video size from the area and the maximum height. The constructor
 * sets these in a required order: the area and maximum height must be assigned before
 * CalculateOutputVideoResolution runs, because that method reads the properties.
 * VideoScaleAlgorithm is a fixed value with no setter.
 */
using System;
using System.Drawing;
using ScreenRecorder.Commands;
using ScreenRecorderCommon;

namespace ScreenRecorder
{
    public class PipelineConfiguration
    {
        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

        public Size MonitorResolution { get; }

        public Rectangle RecordingArea { get; }

        public int MaxOutputVideoHeight { get; }

        public int VideoFrameRate { get; }

        public string OutputFile { get; }

        public string InputAudioDeviceId { get; }

        public string OutputAudioDeviceId { get; }

        public TimeSpan MaxRecordDuration { get; }

        public bool ShowMousePointer { get; }

        public bool HighlightMousePointer { get; }

        public bool HighlightMouseClicks { get; }

        public bool CaptureTest { get; }

        public Size OutputVideoResolution { get; }

        public string VideoScaleAlgorithm { get; } = "SWS_BICUBIC";


#pragma warning disable CA1031 // Do not catch general exception types
        public PipelineConfiguration(StartCommand startCommand)
        {
            if (startCommand == null)
            {
                throw new ArgumentNullException(nameof(startCommand));
            }

            ScreenCaptureApi = startCommand.ScreenCaptureApi;
            MonitorName = startCommand.MonitorName;
            RecordingArea = startCommand.RecordingArea;
            MaxOutputVideoHeight = startCommand.MaxOutputVideoHeight;
            VideoFrameRate = startCommand.VideoFrameRate;
            OutputFile = startCommand.OutputFile;
            InputAudioDeviceId = startCommand.InputAudioDeviceId;
            OutputAudioDeviceId = startCommand.OutputAudioDeviceId;
            MaxRecordDuration = startCommand.MaxRecordDuration;
            ShowMousePointer = startCommand.ShowMousePointer;
            HighlightMousePointer = startCommand.HighlightMousePointer;
            HighlightMouseClicks = startCommand.HighlightMouseClicks;

            // The monitor is looked up by name, and only its size is kept. Its position is
            // discarded.
            var monitorInfo = new Common.MonitorInfo(MonitorName);
            MonitorResolution = monitorInfo.GetRectangle().Size;

            // The monitor is modelled at origin (0,0), so RecordingArea is treated as relative to
            // the monitor's top-left corner. Contains accepts areas that touch the edges, so
            // 0,0,1920,1080 fits a 1920x1080 monitor.
            var monitor = new Rectangle(Point.Empty, MonitorResolution);
            if (!monitor.Contains(RecordingArea))
            {
                throw new InvalidOperationException("Recording area extends beyond screen.");
            }

            // Runs last because it reads RecordingArea and MaxOutputVideoHeight from the
            // properties set above.
            OutputVideoResolution = CalculateOutputVideoResolution();
        }
#pragma warning restore CA1031 // Do not catch general exception types


        /// <summary>
        /// Never upscales. If the area already fits the maximum height it is returned unchanged.
        /// Otherwise it scales the width by the height ratio and rounds to an even number. For
        /// example, a 1920x1080 area with maximum 720 gives a ratio of 0.667, a width of 1280 and
        /// an output of 1280x720. A 1000x1000 area with maximum 2 gives a width of 2. The height is
        /// always MaxOutputVideoHeight, which StartCommand guarantees is even.
        /// </summary>
        private Size CalculateOutputVideoResolution()
        {
            if (MaxOutputVideoHeight >= RecordingArea.Height)
            {
                return RecordingArea.Size;
            }

            double heightRatio = (double)MaxOutputVideoHeight / RecordingArea.Height;
            double width = heightRatio * RecordingArea.Width;

            // Video width must be a multiple of 2
            int resultWidth = 2 * (int)Math.Round(width / 2.0);
            // Only reachable when the scaled width rounds to zero, such as a very narrow area. The
            // minimum even width of 2 is used instead.
            if (resultWidth == 0)
            {
                // Too small height
                resultWidth = 2;
            }

            return new Size(resultWidth, MaxOutputVideoHeight);
        }
    }
}
