/*
 * Parses and validates the twelve string arguments of a recording start request into typed,
 * read-only properties. Each argument is checked in order and the first invalid one throws
 * FormatException naming the raw value. Every numeric setting therefore has a guaranteed range
 * once the object exists. Width, height and maximum output height are even, the frame rate is 1 to
 * 1000, and the duration is positive. PipelineConfiguration copies these properties and relies on
 * those guarantees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ScreenRecorderCommon;

namespace ScreenRecorder.Commands
{
    public class StartCommand : ICommand
    {
        public string Name => "start";

        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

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



#pragma warning disable RCS1163 // Unused parameter.
#pragma warning disable IDE0060 // Remove unused parameter
        public StartCommand(IReadOnlyList<string> args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // The positions are fixed. They are API, monitor, area, max output height, frame rate,
            // output file, input audio device, output audio device, max duration in minutes, and
            // the show-pointer, highlight-pointer and highlight-clicks flags.
            if (args.Count != 12)
            {
                throw new FormatException($"Invalid number of arguments: required 12, received {args.Count}.");
            }

            // Empty strings are rejected as well as nulls, so the file path and both audio device
            // ids are always non-empty.
            if (args.Any(x => string.IsNullOrEmpty(x))) throw new FormatException("Null or empty arguments are not allowed.");

            if (!Enum.TryParse(args[0], ignoreCase: true, out ScreenCaptureApi screenCaptureApi))
            {
                throw new FormatException("Invalid value of ScreenCaptureApi: " + args[0] + ".");
            }
            
            ScreenCaptureApi = screenCaptureApi;

            MonitorName = args[1];

            // Expected as "x,y,width,height", for example "0,0,1920,1080". Unlike the screenshot
            // area, the origin must be non-negative.
            string[] recordingCoords = args[2].Split(',');
            if (recordingCoords.Length != 4
                || !int.TryParse(recordingCoords[0], out int recordingX) || recordingX < 0
                || !int.TryParse(recordingCoords[1], out int recordingY) || recordingY < 0
                || !int.TryParse(recordingCoords[2], out int recordingWidth) || recordingWidth <= 0
                || !int.TryParse(recordingCoords[3], out int recordingHeight) || recordingHeight <= 0)
            {
                throw new FormatException("Invalid format of recording area coordinates: " + args[2] + ".");
            }
            // Odd sizes are rejected after parsing, so "0,0,1921,1080" gets a separate
            // divisibility message rather than a format error.
            if (recordingWidth % 2 != 0 || recordingHeight % 2 != 0)
            {
                throw new FormatException("Recording area width and height must be divisible by 2: " + args[2] + ".");
            }
            RecordingArea = new Rectangle(recordingX, recordingY, recordingWidth, recordingHeight);

            // Must be positive and even. PipelineConfiguration uses it unchanged as the output
            // height whenever the recording area is taller.
            if (!int.TryParse(args[3], out int maxOutputVideoHeight) || maxOutputVideoHeight <= 0)
            {
                throw new FormatException("Invalid value of maximum output video height: " + args[3] + ".");
            }
            if (maxOutputVideoHeight % 2 != 0)
            {
                throw new FormatException("Maximum output video height must be divisible by 2: " + args[3] + ".");
            }
            MaxOutputVideoHeight = maxOutputVideoHeight;

            // Accepted range is 1 to 1000 inclusive. For example, "30" passes and "0" or "1001"
            // throws.
            if (!int.TryParse(args[4], out int videoFrameRate) || videoFrameRate <= 0 || videoFrameRate > 1000)
            {
                throw new FormatException("Invalid value of video frame rate: " + args[4] + ".");
            }
            VideoFrameRate = videoFrameRate;

            OutputFile = args[5];
            InputAudioDeviceId = args[6];
            OutputAudioDeviceId = args[7];

            // The value is whole minutes. "45" becomes a TimeSpan of 45 minutes, and fractions
            // such as "1.5" fail to parse.
            if (!int.TryParse(args[8], out int maxRecordDuration) || maxRecordDuration <= 0)
            {
                throw new FormatException("Invalid value of maximum record duration: " + args[8] + ".");
            }
            MaxRecordDuration = TimeSpan.FromMinutes(maxRecordDuration);

            // Each of the three flags must be exactly "0" or "1", mapped to false or true.
            if (!int.TryParse(args[9], out int showMousePointer)
                || showMousePointer < 0 || showMousePointer > 1)
            {
                throw new FormatException("Invalid value of ShowMousePointer flag: " + args[9] + ".");
            }
            ShowMousePointer = (showMousePointer == 1);

            if (!int.TryParse(args[10], out int highlightMousePointer)
                || highlightMousePointer < 0 || highlightMousePointer > 1)
            {
                throw new FormatException("Invalid value of HighlightMousePointer flag: " + args[10] + ".");
            }
            HighlightMousePointer = (highlightMousePointer == 1);

            if (!int.TryParse(args[11], out int highlightMouseClicks)
                || highlightMouseClicks < 0 || highlightMouseClicks > 1)
            {
                throw new FormatException("Invalid value of HighlightMouseClicks flag: " + args[11] + ".");
            }
            HighlightMouseClicks = (highlightMouseClicks == 1);
        }
#pragma warning restore IDE0060 // Remove unused parameter
#pragma warning restore RCS1163 // Unused parameter.
    }
}
