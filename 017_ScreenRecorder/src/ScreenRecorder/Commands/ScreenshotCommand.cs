/*
 * Parses and validates the five string arguments of a single-frame capture request. They are the
 * capture API, monitor name, capture rectangle, shared memory name and mouse-pointer flag, and
 * each is stored in a read-only property. Any malformed value throws FormatException, so a
 * constructed instance always holds a parsed API, a positive-sized rectangle and a boolean flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ScreenRecorderCommon;

namespace ScreenRecorder.Commands
{
    public class ScreenshotCommand : ICommand
    {
        public string Name => "screenshot";

        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

        public Rectangle CaptureArea { get; }

        public string SharedMemoryName { get; }

        public bool ShowMousePointer { get; }


#pragma warning disable RCS1163 // Unused parameter.
#pragma warning disable IDE0060 // Remove unused parameter
        public ScreenshotCommand(IReadOnlyList<string> args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // The argument order is fixed: API, monitor, area, shared memory name, pointer flag.
            if (args.Count != 5)
            {
                throw new FormatException($"Invalid number of arguments: required 5, received {args.Count}.");
            }

            // Only null is rejected here, so an empty monitor or shared memory name still passes,
            // unlike in StartCommand.
            if (args.Any(x => x == null))
            {
                throw new FormatException("Null arguments are not allowed.");
            }

            if (!Enum.TryParse(args[0], ignoreCase: true, out ScreenCaptureApi screenCaptureApi))
            {
                throw new FormatException("Invalid value of ScreenCaptureApi: " + args[0] + ".");
            }

            ScreenCaptureApi = screenCaptureApi;
            MonitorName = args[1];

            // X and Y may be negative, and only width and height must be positive. For example,
            // "-100,50,640,480" is accepted as an area 640 wide and 480 high at (-100,50).
            string[] captureCoords = args[2].Split(',');
            if (captureCoords.Length != 4
                || !int.TryParse(captureCoords[0], out int captureX)
                || !int.TryParse(captureCoords[1], out int captureY)
                || !int.TryParse(captureCoords[2], out int captureWidth) || captureWidth <= 0
                || !int.TryParse(captureCoords[3], out int captureHeight) || captureHeight <= 0)
            {
                throw new FormatException("Invalid format of capture area coordinates: " + args[2] + ".");
            }

            CaptureArea = new Rectangle(captureX, captureY, captureWidth, captureHeight);

            SharedMemoryName = args[3];

            // The flag must be exactly the integer 0 or 1. Text such as "true" or "2" is rejected.
            if (!int.TryParse(args[4], out int showMousePointer)
                || showMousePointer < 0 || showMousePointer > 1)
            {
                throw new FormatException("Invalid value of ShowMousePointer flag: " + args[4] + ".");
            }

            ShowMousePointer = (showMousePointer == 1);
        }
#pragma warning restore IDE0060 // Remove unused parameter
#pragma warning restore RCS1163 // Unused parameter.
    }
}
