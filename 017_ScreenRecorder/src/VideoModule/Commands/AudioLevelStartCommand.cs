/*
 * Parses the four positional arguments of an audio-level start request in a fixed order (input
 * device ID, input mute flag, output device ID, output mute flag), all read through a single
 * protocol reader created with an expected count of four.
 */
using System.Collections.Generic;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Command to start capturing audio peaks.
    /// </summary>
    internal class AudioLevelStartCommand : Command
    {
        public string InputDeviceId { get; }

        public bool IsInputMuted { get; }

        public string OutputDeviceId { get; }

        public bool IsOutputMuted { get; }

        public AudioLevelStartCommand(IReadOnlyCollection<string> args)
            : base(VideoModuleCommand.audioLevelStart)
        {
            var reader = new VideoModuleProtocolReader(args, 4);
            var inputDeviceId = reader.ReadString();
            // An empty ID becomes null, so code that uses these commands tests for null rather
            // than for an empty string; the output ID below follows the same rule.
            InputDeviceId = inputDeviceId == "" ? null : inputDeviceId;
            IsInputMuted = reader.ReadFlag(nameof(IsInputMuted));
            var outputDeviceId = reader.ReadString();
            OutputDeviceId = outputDeviceId == "" ? null : outputDeviceId;
            IsOutputMuted = reader.ReadFlag(nameof(IsOutputMuted));
        }
    }
}
