// Hand-written in the form CsWin32 emits: the window and device-notification types this assembly uses.
#pragma warning disable CS0649

namespace Windows.Win32.UI.WindowsAndMessaging
{
	[global::System.Flags]
	internal enum WINDOW_EX_STYLE : uint
	{
		WS_EX_LEFT = 0x00000000,
	}

	[global::System.Flags]
	internal enum WINDOW_STYLE : uint
	{
		WS_OVERLAPPED = 0x00000000,
	}

	internal enum REGISTER_NOTIFICATION_FLAGS : uint
	{
		DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000,
	}

	internal partial struct DEV_BROADCAST_DEVICEINTERFACE_W
	{
		internal uint dbcc_size;
		internal uint dbcc_devicetype;
		internal uint dbcc_reserved;
		internal global::System.Guid dbcc_classguid;
		internal global::Windows.Win32.VariableLengthInlineArray<char> dbcc_name;
	}

	internal readonly unsafe partial struct HDEVNOTIFY
	{
		internal readonly void* Value;
		internal static HDEVNOTIFY Null => default;
	}

	internal readonly unsafe partial struct HMENU
	{
		internal readonly void* Value;
		internal HMENU(void* value) => this.Value = value;
	}

	internal readonly unsafe partial struct HICON
	{
		internal readonly void* Value;
	}

	internal readonly unsafe partial struct HCURSOR
	{
		internal readonly void* Value;
	}
}

namespace Windows.Win32.Graphics.Gdi
{
	internal readonly unsafe partial struct HBRUSH
	{
		internal readonly void* Value;
	}
}
