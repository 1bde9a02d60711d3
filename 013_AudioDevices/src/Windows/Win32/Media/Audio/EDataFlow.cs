namespace Windows.Win32.Media.Audio;

internal enum EDataFlow
{
    eRender = 0,
    eCapture = 1,
    eAll = 2,
    EDataFlow_enum_count = 3,
}

internal enum ERole
{
    eConsole = 0,
    eMultimedia = 1,
    eCommunications = 2,
    ERole_enum_count = 3,
}

[global::System.Flags]
internal enum DEVICE_STATE : uint
{
    DEVICE_STATE_ACTIVE = 0x00000001,
    DEVICE_STATE_DISABLED = 0x00000002,
    DEVICE_STATE_NOTPRESENT = 0x00000004,
    DEVICE_STATE_UNPLUGGED = 0x00000008,
}

[global::System.Runtime.InteropServices.Guid("BCDE0395-E52F-467C-8E3D-C4579291692E")]
internal partial struct MMDeviceEnumerator
{
}
