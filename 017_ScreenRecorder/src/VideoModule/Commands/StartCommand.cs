using System;
using System.Collections.Generic;
using AudioDevices;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Starts screen recording.
    /// </summary>
    internal class StartCommand : Command
    {
        /// <summary>
        /// API used to capture screen image.
        /// </summary>
        public ScreenCaptureApi ScreenCaptureApi { get; }

        /// <summary>
        /// Name of the monitor that video will be recorded from.
        /// </summary>
        public string MonitorName { get; }

        /// <summary>
        /// Recording area on the monitor.
        /// Width/Height have to be divisible by 2.
        /// </summary>
        public System.Drawing.Rectangle RecordingArea { get; }

        /// <summary>
        /// Output video height will not exceed this value, and aspect ratio will be preserved.
        /// Value has to be divisible by 2.
        /// </summary>
        public int MaxOutputVideoHeight { get; }

        /// <summary>
        /// Desired output frame rate.
        /// </summary>
        public int VideoFrameRate { get; }

        /// <summary>
        /// File (with full path) which to record into.
        /// </summary>
        public string OutputFile { get; }

        /// <summary>
        /// ID of input audio capture device. May be null.
        /// </summary>
        public string? InputAudioDeviceId { get; }

        /// <summary>
        /// Whether to ignore sound received from the input audio device.
        /// </summary>
        public bool IsInputAudioDeviceMuted { get; }

        /// <summary>
        /// ID of output audio capture device. May be null.
        /// </summary>
        public string? OutputAudioDeviceId { get; }

        /// <summary>
        /// Whether to ignore sound received from the output audio device.
        /// </summary>
        public bool IsOutputAudioDeviceMuted { get; }

        /// <summary>
        /// Video recording can be stopped prematurely when reaching this duration.
        /// </summary>
        public TimeSpan MaxRecordDuration { get; }

        public bool ShowMousePointer { get; }

        public bool HighlightMousePointer { get; }

        public bool HighlightMouseClicks { get; }

        /// <summary>
        /// Expects exactly 14 values, read in the order of the wire protocol. Changing that order
        /// breaks the host.
        /// </summary>
        public StartCommand(IReadOnlyCollection<string> args) : base(VideoModuleCommand.start)
        {
            var reader = new VideoModuleProtocolReader(args, 14);
            ScreenCaptureApi = reader.ReadEnum<ScreenCaptureApi>();
            MonitorName = reader.ReadNonEmptyString(nameof(MonitorName));

            // Recording and output video dimensions are required to be divisible by 2 for H264, which we are using.
            RecordingArea = reader.ReadRectangle(nameof(RecordingArea));
            if (RecordingArea.Left < 0 || RecordingArea.Top < 0)
                throw new FormatException($"{nameof(RecordingArea)} left and top must not be negative: {RecordingArea.Left},{RecordingArea.Top}.");
            if (RecordingArea.Width % 2 != 0 || RecordingArea.Height % 2 != 0)
                throw new FormatException($"{nameof(RecordingArea)} width and height must be divisible by 2: {RecordingArea.Width},{RecordingArea.Height}.");

            // At least 1; together with the even check below, the smallest allowed value is 2.
            MaxOutputVideoHeight = reader.ReadInt32(nameof(MaxOutputVideoHeight), 1, int.MaxValue);
            if (MaxOutputVideoHeight % 2 != 0)
                throw new FormatException($"{nameof(MaxOutputVideoHeight)} must be divisible by 2: {MaxOutputVideoHeight}.");

            VideoFrameRate = reader.ReadInt32(nameof(VideoFrameRate), 1, 1000);

            OutputFile = reader.ReadNonEmptyString(nameof(OutputFile));
            
            var inputAudioDeviceId = reader.ReadString();
            InputAudioDeviceId = inputAudioDeviceId == "" ? null : inputAudioDeviceId;
            IsInputAudioDeviceMuted = reader.ReadFlag(nameof(IsInputAudioDeviceMuted));
            var outputAudioDeviceId = reader.ReadString();
            OutputAudioDeviceId = outputAudioDeviceId == "" ? null : outputAudioDeviceId;
            IsOutputAudioDeviceMuted = reader.ReadFlag(nameof(IsOutputAudioDeviceMuted));

            // The value is given in minutes and must be at least 1.
            var maxRecordDuration = reader.ReadInt32(nameof(MaxRecordDuration), 1, int.MaxValue);
            MaxRecordDuration = TimeSpan.FromMinutes(maxRecordDuration);
            
            ShowMousePointer = reader.ReadFlag(nameof(ShowMousePointer));
            HighlightMousePointer = reader.ReadFlag(nameof(HighlightMousePointer));
            HighlightMouseClicks = reader.ReadFlag(nameof(HighlightMouseClicks));
        }
    }
}
