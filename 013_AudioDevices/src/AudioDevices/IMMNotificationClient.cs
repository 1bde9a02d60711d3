using System.Runtime.InteropServices;

namespace AudioDevices
{
    /// <summary>
    /// Endpoint change callbacks of IMMDeviceEnumerator, implemented in managed code and handed to
    /// the enumerator as a COM callable wrapper. Calls may arrive on any thread.
    /// https://learn.microsoft.com/en-us/windows/win32/api/mmdeviceapi/nn-mmdeviceapi-immnotificationclient
    /// </summary>
    [ComImport]
    [Guid("7991EEC9-7E89-4D85-8390-6C703CEC60C0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IMMNotificationClient
    {
        void OnDeviceStateChanged([MarshalAs(UnmanagedType.LPWStr)] string deviceId, AudioDeviceState newState);

        void OnDeviceAdded([MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        void OnDeviceRemoved([MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        void OnDefaultDeviceChanged(AudioDataFlow flow, AudioDeviceRole role, [MarshalAs(UnmanagedType.LPWStr)] string defaultDeviceId);

        void OnPropertyValueChanged([MarshalAs(UnmanagedType.LPWStr)] string deviceId, Windows.Win32.Foundation.PROPERTYKEY key);
    }
}
