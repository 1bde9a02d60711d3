// Hand-written in the form CsWin32 emits: the functions and constants this assembly calls.
#nullable enable
using global::System;
using global::System.Runtime.InteropServices;
using global::Windows.Win32.Foundation;
using global::Windows.Win32.Media.MediaFoundation;
using global::Windows.Win32.System.Com;
using global::Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32
{
	internal static partial class PInvoke
	{
		internal const uint MF_VERSION = 0x00020070;
		internal const uint MFSTARTUP_LITE = 1;
		internal const uint WM_DEVICECHANGE = 0x0219;
		internal const uint DBT_DEVTYP_DEVICEINTERFACE = 5;

		internal static readonly Guid MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE = new Guid(0xc60ac5fe, 0x252a, 0x478f, 0xa0, 0xef, 0xbc, 0x8f, 0xa5, 0xf7, 0xca, 0xd3);
		internal static readonly Guid MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_GUID = new Guid(0x8ac3587a, 0x4ae7, 0x42d8, 0x99, 0xe0, 0x0a, 0x60, 0x13, 0xee, 0xf9, 0x0f);
		internal static readonly Guid MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK = new Guid(0x58f0aad8, 0x22bf, 0x4f8a, 0xbb, 0x3d, 0xd2, 0xc4, 0x97, 0x8c, 0x6e, 0x2f);
		internal static readonly Guid MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME = new Guid(0x60d0e559, 0x52f8, 0x4fa2, 0xbb, 0xce, 0xac, 0xdb, 0x34, 0xa8, 0xec, 0x01);
		internal static readonly Guid MF_LOW_LATENCY = new Guid(0x9c27891a, 0xed7a, 0x40e1, 0x88, 0xe8, 0xb2, 0x27, 0x27, 0xa0, 0x24, 0xee);
		internal static readonly Guid MF_READWRITE_DISABLE_CONVERTERS = new Guid(0x98d5b065, 0x1374, 0x4847, 0x8d, 0x5d, 0x31, 0x52, 0x0f, 0xee, 0x71, 0x56);
		internal static readonly Guid MF_MT_MAJOR_TYPE = new Guid(0x48eba18e, 0xf8c9, 0x4687, 0xbf, 0x11, 0x0a, 0x74, 0xc9, 0xf9, 0x6a, 0x8f);
		internal static readonly Guid MF_MT_SUBTYPE = new Guid(0xf7e34c9a, 0x42e8, 0x4714, 0xb7, 0x4b, 0xcb, 0x29, 0xd7, 0x2c, 0x35, 0xe5);
		internal static readonly Guid MF_MT_FRAME_SIZE = new Guid(0x1652c33d, 0xd6b2, 0x4012, 0xb8, 0x34, 0x72, 0x03, 0x08, 0x49, 0xa3, 0x7d);
		internal static readonly Guid MF_MT_FRAME_RATE = new Guid(0xc459a2e8, 0x3d2c, 0x4e44, 0xb1, 0x32, 0xfe, 0xe5, 0x15, 0x6c, 0x7b, 0xb0);
		internal static readonly Guid MFMediaType_Video = new Guid(0x73646976, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid MFVideoFormat_Base = new Guid(0x00000000, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid MFVideoFormat_ARGB32 = new Guid(0x00000015, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid MFVideoFormat_RGB32 = new Guid(0x00000016, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid MFVideoFormat_YUY2 = new Guid(0x32595559, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid MFVideoFormat_NV12 = new Guid(0x3231564e, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid MFVideoFormat_MJPG = new Guid(0x47504a4d, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
		internal static readonly Guid CLSID_VideoProcessorMFT = new Guid(0x88753b26, 0x5b24, 0x49bd, 0xb2, 0xe7, 0x0c, 0x44, 0x5c, 0x78, 0xc9, 0x82);

		[DllImport("MFPlat.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern HRESULT MFStartup(uint Version, uint dwFlags);

		[DllImport("MFPlat.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern HRESULT MFShutdown();

		[DllImport("MFPlat.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT MFCreateAttributes(IMFAttributes** ppMFAttributes, uint cInitialSize);

		[DllImport("MFPlat.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT MFCreateMediaType(IMFMediaType** ppMFType);

		[DllImport("MFPlat.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT MFCreateSample(IMFSample** ppIMFSample);

		[DllImport("MFPlat.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT MFCreate2DMediaBuffer(uint dwWidth, uint dwHeight, uint dwFourCC, BOOL fBottomUp, IMFMediaBuffer** ppBuffer);

		[DllImport("MF.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT MFEnumDeviceSources(IMFAttributes* pAttributes, IMFActivate*** pppSourceActivate, uint* pcSourceActivate);

		internal static unsafe HRESULT MFEnumDeviceSources(IMFAttributes* pAttributes, out IMFActivate** pppSourceActivate, out uint pcSourceActivate)
		{
			fixed (uint* pcSourceActivateLocal = &pcSourceActivate)
			fixed (IMFActivate*** pppSourceActivateLocal = &pppSourceActivate)
				return MFEnumDeviceSources(pAttributes, pppSourceActivateLocal, pcSourceActivateLocal);
		}

		[DllImport("MFReadWrite.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT MFCreateSourceReaderFromMediaSource(IMFMediaSource* pMediaSource, IMFAttributes* pAttributes, IMFSourceReader** ppSourceReader);

		[DllImport("OLE32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HRESULT CoCreateInstance(Guid* rclsid, IUnknown* pUnkOuter, CLSCTX dwClsContext, Guid* riid, void** ppv);

		internal static unsafe HRESULT CoCreateInstance(in Guid rclsid, IUnknown* pUnkOuter, CLSCTX dwClsContext, in Guid riid, out void* ppv)
		{
			fixed (void** ppvLocal = &ppv)
			fixed (Guid* riidLocal = &riid)
			fixed (Guid* rclsidLocal = &rclsid)
				return CoCreateInstance(rclsidLocal, pUnkOuter, dwClsContext, riidLocal, ppvLocal);
		}

		[DllImport("OLEAUT32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern void SysFreeString(BSTR bstrString);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "CreateWindowExW", SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HWND CreateWindowEx(WINDOW_EX_STYLE dwExStyle, PCWSTR lpClassName, PCWSTR lpWindowName, WINDOW_STYLE dwStyle, int X, int Y, int nWidth, int nHeight, HWND hWndParent, HMENU hMenu, HINSTANCE hInstance, void* lpParam);

		internal static unsafe HWND CreateWindowEx(WINDOW_EX_STYLE dwExStyle, string lpClassName, string lpWindowName, WINDOW_STYLE dwStyle, int X, int Y, int nWidth, int nHeight, HWND hWndParent, SafeHandle? hMenu, SafeHandle? hInstance, void* lpParam)
		{
			fixed (char* lpWindowNameLocal = lpWindowName)
			fixed (char* lpClassNameLocal = lpClassName)
				return CreateWindowEx(dwExStyle, lpClassNameLocal, lpWindowNameLocal, dwStyle, X, Y, nWidth, nHeight, hWndParent, new HMENU((void*)(hMenu?.DangerousGetHandle() ?? 0)), new HINSTANCE((void*)(hInstance?.DangerousGetHandle() ?? 0)), lpParam);
		}

		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern BOOL DestroyWindow(HWND hWnd);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "DefWindowProcW"), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern LRESULT DefWindowProc(HWND hWnd, uint Msg, WPARAM wParam, LPARAM lParam);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "RegisterDeviceNotificationW", SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern unsafe HDEVNOTIFY RegisterDeviceNotification(HANDLE hRecipient, void* NotificationFilter, REGISTER_NOTIFICATION_FLAGS Flags);

		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		internal static extern BOOL UnregisterDeviceNotification(HDEVNOTIFY Handle);
	}
}
