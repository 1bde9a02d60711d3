/*
 * Maps a stored device id to a device that is usable now. If that device exists and is active, the
 * id is returned as is; otherwise the system default endpoint for the data flow is used.
 */
using AudioDevices;
using Microsoft.Extensions.Logging;

namespace Dalvator;

public sealed class AudioDeviceResolver
{
    private readonly AudioDeviceEnumerator audioDeviceEnumerator;

    public AudioDeviceResolver(AudioDeviceEnumerator audioDeviceEnumerator)
    {
        this.audioDeviceEnumerator = audioDeviceEnumerator;
    }

    public static AudioDeviceRole GetDefaultDeviceRole(AudioDataFlow dataFlow)
    {
        return dataFlow == AudioDataFlow.Capture ? AudioDeviceRole.Communications : AudioDeviceRole.Console;
    }

    public string Resolve(string deviceId, AudioDataFlow dataFlow)
    {
        if (deviceId != "Default")
        {
            var device = audioDeviceEnumerator.GetDevice(deviceId);
            if (device != null && device.State.HasFlag(AudioDeviceState.Active))
                return deviceId;
        }

        // Reached for "Default" and for unknown or inactive devices. Capture falls back to the
        // Communications role and render to Console; the result is null when no default device
        // exists.
        return audioDeviceEnumerator.GetDefaultDevice(dataFlow, GetDefaultDeviceRole(dataFlow))?.Id;
    }
}
