/*
 * Turns three string arguments into a capture-start request: a capture API picked by enum name, a
 * monitor name kept as given, and a capture rectangle. A null list throws ArgumentNullException,
 * and any bad count, empty entry or unparsable value throws FormatException, so a constructed
 * command only holds values that passed these checks.
 */
using ScreenRecorderCommon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ScreenRecorder.Commands
{
    public class CaptureStartCommand : ICommand
    {
        public string Name => "captureStart";

        public ScreenCaptureApi ScreenCaptureApi { get; }

        public string MonitorName { get; }

        public Rectangle CaptureArea { get; }

        public CaptureStartCommand(IReadOnlyList<string> args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            if (args.Count != 3)
                throw new FormatException($"Invalid number of arguments: required 3, received {args.Count}.");

            if (args.Any(x => string.IsNullOrEmpty(x)))
                throw new FormatException("Null or empty arguments are not allowed.");

            // The name is matched ignoring case, and Enum.TryParse also accepts numeric text.
            if (!Enum.TryParse(args[0], true, out ScreenCaptureApi screenCaptureApi))
                throw new FormatException($"Invalid value of {nameof(ScreenCaptureApi)}: {args[0]}.");

            ScreenCaptureApi = screenCaptureApi;

            MonitorName = args[1];

            // Expects "x,y,width,height": "0,0,1920,1080" gives a rectangle at the origin that is
            // 1920 wide and 1080 high. X and y may be zero, but width and height must be positive,
            // and int.TryParse tolerates spaces around each number.
            string[] coordinates = args[2].Split(',');
            if (coordinates.Length != 4 ||
                !int.TryParse(coordinates[0], out int captureAreaX) ||
                !int.TryParse(coordinates[1], out int captureAreaY) ||
                !int.TryParse(coordinates[2], out int captureAreaWidth) ||
                !int.TryParse(coordinates[3], out int captureAreaHeight) ||
                captureAreaX < 0 ||
                captureAreaY < 0 ||
                captureAreaWidth <= 0 ||
                captureAreaHeight <= 0)
                throw new FormatException($"Invalid format of capture area coordinates: {args[2]}.");

            CaptureArea = new Rectangle(captureAreaX, captureAreaY, captureAreaWidth, captureAreaHeight);
        }
    }
}
