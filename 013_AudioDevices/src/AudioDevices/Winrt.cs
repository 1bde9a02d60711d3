/*
 * Public enums mirroring Core Audio's data flow, device-state flags and device roles. Their
 * numeric values are cast directly to and from the native types, so they must stay equal to them.
 */
using System;

namespace AudioDevices
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/windows/win32/api/mmdeviceapi/nf-mmdeviceapi-immdeviceenumerator-enumaudioendpoints
    /// </summary>
    public enum AudioDataFlow
    {
        Render = 0,
        Capture = 1,
        All = 2
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/windows/win32/coreaudio/device-state-xxx-constants
    /// </summary>
    [Flags]
    public enum AudioDeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8,
        /// <summary>
        /// Union of the four state bits, 1|2|4|8.
        /// </summary>
        All = 15
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/windows/win32/api/mmdeviceapi/ne-mmdeviceapi-erole
    /// </summary>
    public enum AudioDeviceRole
    {
        Console = 0,
        Multimedia = 1,
        Communications = 2
    }
}
