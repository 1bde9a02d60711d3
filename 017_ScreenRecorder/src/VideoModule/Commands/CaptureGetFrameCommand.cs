/*
 * Parses a frame request of two arguments: a non-empty shared-memory name and a wait timeout given
 * in milliseconds.
 */
using System;
using System.Collections.Generic;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Acquires next captured frame.
    /// </summary>
    internal class CaptureGetFrameCommand : Command
    {
        public string SharedMemoryName { get; }

        public TimeSpan Timeout { get; }

        public CaptureGetFrameCommand(IReadOnlyCollection<string> args) : base(VideoModuleCommand.captureGetFrame)
        {
            var reader = new VideoModuleProtocolReader(args, 2);
            SharedMemoryName = reader.ReadNonEmptyString(nameof(SharedMemoryName));
            // The reader is given bounds of 0 and int.MaxValue; an argument of 500 becomes a
            // half-second TimeSpan.
            var timeout = reader.ReadInt32(nameof(Timeout), 0, int.MaxValue);
            Timeout = TimeSpan.FromMilliseconds(timeout);
        }
    }
}
