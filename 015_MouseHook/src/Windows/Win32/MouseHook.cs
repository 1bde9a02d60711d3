// Hand-written in the form CsWin32 generates (CsWin32 is not available): what MouseHook uses
// beyond the shared low-level hook set (LowLevelHook.cs).
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;

#pragma warning disable 1591

namespace Windows.Win32
{
	internal static partial class PInvoke
	{
		internal const uint WM_QUIT = 18u;

		[DllImport("KERNEL32.dll", ExactSpelling = true)]
		internal static extern uint GetCurrentThreadId();

		[DllImport("KERNEL32.dll", ExactSpelling = true)]
		internal static extern uint GetCurrentProcessId();

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "PostThreadMessageW", SetLastError = true)]
		internal static extern BOOL PostThreadMessage(uint idThread, uint Msg, WPARAM wParam, LPARAM lParam);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "PeekMessageW")]
		internal static extern BOOL PeekMessage(out MSG lpMsg, HWND hWnd, uint wMsgFilterMin, uint wMsgFilterMax, PEEK_MESSAGE_REMOVE_TYPE wRemoveMsg);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetMessageW", SetLastError = true)]
		internal static extern BOOL GetMessage(out MSG lpMsg, HWND hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

		[DllImport("USER32.dll", ExactSpelling = true)]
		internal static extern BOOL TranslateMessage(in MSG lpMsg);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "DispatchMessageW")]
		internal static extern LRESULT DispatchMessage(in MSG lpMsg);

		[DllImport("USER32.dll", ExactSpelling = true)]
		internal static extern HMONITOR MonitorFromPoint(global::System.Drawing.Point pt, MONITOR_FROM_FLAGS dwFlags);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetMonitorInfoW")]
		internal static extern unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, MONITORINFO* lpmi);

		[DllImport("USER32.dll", ExactSpelling = true)]
		internal static extern HWND WindowFromPoint(global::System.Drawing.Point Point);

		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern unsafe uint GetWindowThreadProcessId(HWND hWnd, uint* lpdwProcessId);
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal partial struct __char_32
	{
		internal unsafe fixed char Value[32];

		internal readonly unsafe bool Equals(string value)
		{
			fixed (char* pThis = this.Value)
			{
				var span = new global::System.ReadOnlySpan<char>(pThis, 32);
				var nul = global::System.MemoryExtensions.IndexOf(span, '\0');
				return global::System.MemoryExtensions.SequenceEqual(nul < 0 ? span : span.Slice(0, nul), value);
			}
		}
	}
}

namespace Windows.Win32.Foundation
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly unsafe partial struct HANDLE
	{
		internal readonly void* Value;

		internal HANDLE(void* value) => this.Value = value;
	}
}

namespace Windows.Win32.Graphics.Gdi
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly partial struct HMONITOR
	{
		internal readonly nint Value;

		internal bool IsNull => this.Value == default;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum MONITOR_FROM_FLAGS : uint
	{
		MONITOR_DEFAULTTONULL = 0u,
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal partial struct MONITORINFO
	{
		internal uint cbSize;
		internal RECT rcMonitor;
		internal RECT rcWork;
		internal uint dwFlags;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal partial struct MONITORINFOEXW
	{
		internal MONITORINFO monitorInfo;
		internal __char_32 szDevice;
	}
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal partial struct MSG
	{
		internal HWND hwnd;
		internal uint message;
		internal WPARAM wParam;
		internal LPARAM lParam;
		internal uint time;
		internal global::System.Drawing.Point pt;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal partial struct MSLLHOOKSTRUCT
	{
		internal global::System.Drawing.Point pt;
		internal uint mouseData;
		internal uint flags;
		internal uint time;
		internal nuint dwExtraInfo;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum PEEK_MESSAGE_REMOVE_TYPE : uint
	{
		PM_NOREMOVE = 0u,
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum WINDOWS_HOOK_FLAGS : uint
	{
		LLMHF_INJECTED = 1u,
	}
}
