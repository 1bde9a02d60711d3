using System.Collections.Generic;
using AudioDevices;
using VideoModuleContract;

namespace VideoModule.Commands
{
    /// <summary>
    /// Changes input/output audio device (and mute) while audio level capturing is active.
    /// </summary>
    internal class SetAudioDeviceCommand : Command
    {
        public AudioDataFlow DataFlow { get; }

        public string DeviceId { get; }

        public bool IsMuted { get; }

        /// <summary>
        /// The flow must be Capture or Render. An empty device ID is stored as null.
        /// </summary>
        public SetAudioDeviceCommand(IReadOnlyCollection<string> args) : base(VideoModuleCommand.setAudioDevice)
        {
            var reader = new VideoModuleProtocolReader(args, 3);
            DataFlow = reader.ReadEnum<AudioDataFlow>(AudioDataFlow.Capture, AudioDataFlow.Render);
            var deviceId = reader.ReadString();
            DeviceId = deviceId == "" ? null : deviceId;
            IsMuted = reader.ReadFlag(nameof(IsMuted));
        }
    }
}
