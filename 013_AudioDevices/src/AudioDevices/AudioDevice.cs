/*
 * Immutable snapshot of one audio endpoint: its identifier, display name, data direction and
 * state, taken when the device was read.
 */
using System;

namespace AudioDevices
{
    public class AudioDevice
    {
        public string Id { get; }
        public string FriendlyName { get; }
        public AudioDataFlow DataFlow { get; }
        public AudioDeviceState State { get; }

        public AudioDevice(string id, string friendlyName, AudioDataFlow dataFlow, AudioDeviceState state)
        {
            // A null id or name throws, but empty strings are accepted.
            Id = id ?? throw new ArgumentNullException(nameof(id));
            FriendlyName = friendlyName ?? throw new ArgumentNullException(nameof(friendlyName));
            DataFlow = dataFlow;
            State = state;
        }
    }
}
