/*
 * Parses the two string arguments of a frame request into a shared memory name and a millisecond
 * timeout. A null list throws ArgumentNullException, and a wrong count, a null or empty entry, or
 * a bad timeout throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScreenRecorder.Commands
{
    public class CaptureGetFrameCommand : ICommand
    {
        public string Name => "captureGetFrame";

        public string SharedMemoryName { get; }

        public TimeSpan Timeout { get; }

        public CaptureGetFrameCommand(IReadOnlyList<string> args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            if (args.Count != 2)
                throw new FormatException($"Invalid number of arguments: required 2, received {args.Count}.");

            if (args.Any(x => string.IsNullOrEmpty(x)))
                throw new FormatException($"Null or empty arguments are not allowed.");

            SharedMemoryName = args[0];

            // Negative numbers are rejected, so "0" gives a zero timeout and "250" gives 250 ms.
            if (!int.TryParse(args[1], out int timeout) || timeout < 0)
                throw new FormatException($"Invalid value of timeout: {args[1]}.");

            Timeout = TimeSpan.FromMilliseconds(timeout);
        }
    }
}
