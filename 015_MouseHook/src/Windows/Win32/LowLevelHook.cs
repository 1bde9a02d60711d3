// Hand-written in the form CsWin32 generates (CsWin32 is not available): the low-level hook set
// shared by MouseHook and KeyboardHook (KeyboardHook.csproj links this file).
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

#pragma warning disable 1591

namespace Windows.Win32
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal static partial class PInvoke
	{
		[DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "LoadLibraryW", SetLastError = true)]
		internal static extern HMODULE LoadLibrary(PCWSTR lpLibFileName);

		internal static unsafe FreeLibrarySafeHandle LoadLibrary(string lpLibFileName)
		{
			fixed (char* lpLibFileNameLocal = lpLibFileName)
			{
				HMODULE __result = PInvoke.LoadLibrary(lpLibFileNameLocal);
				return new FreeLibrarySafeHandle((nint)__result, ownsHandle: true);
			}
		}

		[DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern BOOL FreeLibrary(HMODULE hLibModule);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "SetWindowsHookExW", SetLastError = true)]
		internal static extern HHOOK SetWindowsHookEx(WINDOWS_HOOK_ID idHook, HOOKPROC lpfn, HINSTANCE hmod, uint dwThreadId);

		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern BOOL UnhookWindowsHookEx(HHOOK hhk);

		[DllImport("USER32.dll", ExactSpelling = true)]
		internal static extern LRESULT CallNextHookEx(HHOOK hhk, int nCode, WPARAM wParam, LPARAM lParam);

		[DllImport("USER32.dll", ExactSpelling = true)]
		internal static extern short GetAsyncKeyState(int vKey);
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal partial class FreeLibrarySafeHandle : SafeHandle
	{
		private static readonly nint INVALID_HANDLE_VALUE = new nint(0L);

		internal FreeLibrarySafeHandle() : base(INVALID_HANDLE_VALUE, true) { }

		internal FreeLibrarySafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(INVALID_HANDLE_VALUE, ownsHandle)
		{
			this.SetHandle(preexistingHandle);
		}

		public override bool IsInvalid => this.handle == 0 || this.handle == INVALID_HANDLE_VALUE;

		protected override bool ReleaseHandle() => PInvoke.FreeLibrary((HMODULE)this.handle);
	}
}

namespace Windows.Win32.Foundation
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly partial struct HINSTANCE
	{
		internal readonly nint Value;

		internal HINSTANCE(nint value) => this.Value = value;

		internal unsafe HINSTANCE(void* value) => this.Value = (nint)value;

		public static implicit operator nint(HINSTANCE value) => value.Value;

		public static explicit operator HINSTANCE(nint value) => new HINSTANCE(value);
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly partial struct LRESULT
	{
		internal readonly nint Value;

		internal LRESULT(nint value) => this.Value = value;

		public static implicit operator nint(LRESULT value) => value.Value;

		public static explicit operator LRESULT(nint value) => new LRESULT(value);
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly partial struct WPARAM
	{
		internal readonly nuint Value;

		internal WPARAM(nuint value) => this.Value = value;

		public static implicit operator nuint(WPARAM value) => value.Value;

		public static implicit operator WPARAM(nuint value) => new WPARAM(value);
	}
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly partial struct HHOOK
	{
		internal readonly nint Value;

		internal HHOOK(nint value) => this.Value = value;

		internal static HHOOK Null => default;

		internal bool IsNull => this.Value == default;
	}

	[UnmanagedFunctionPointer(CallingConvention.Winapi)]
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal delegate LRESULT HOOKPROC(int code, WPARAM wParam, LPARAM lParam);

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum WINDOWS_HOOK_ID
	{
		WH_KEYBOARD_LL = 13,
		WH_MOUSE_LL = 14,
	}
}

namespace Windows.Win32.UI.Input.KeyboardAndMouse
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum VIRTUAL_KEY : ushort
	{
		VK_SHIFT = 16,
		VK_CONTROL = 17,
		VK_MENU = 18,
		VK_LWIN = 91,
		VK_RWIN = 92,
		VK_LSHIFT = 160,
		VK_RSHIFT = 161,
		VK_LCONTROL = 162,
		VK_RCONTROL = 163,
		VK_LMENU = 164,
		VK_RMENU = 165,
	}
}
