// Hand-written in the form CsWin32 generates (CsWin32 is not available): what MousePointer uses
// beyond the shipped Windows.Win32.* files.
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;

#pragma warning disable 1591

namespace Windows.Win32
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal static partial class PInvoke
	{
		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern BOOL GetCursorInfo(ref CURSORINFO pci);

		[DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetIconInfoExW", SetLastError = true)]
		internal static extern unsafe BOOL GetIconInfoEx(HICON hicon, ICONINFOEXW* piconinfo);

		[DllImport("GDI32.dll", ExactSpelling = true, EntryPoint = "GetObjectW")]
		internal static extern unsafe int GetObject(HGDIOBJ h, int c, void* pv);

		[DllImport("GDI32.dll", ExactSpelling = true)]
		internal static extern BOOL DeleteObject(HGDIOBJ ho);

		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern HICON CopyIcon(HICON hIcon);

		[DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern BOOL DestroyIcon(HICON hIcon);

		[DllImport("USER32.dll", ExactSpelling = true)]
		internal static extern HMONITOR MonitorFromPoint(global::System.Drawing.Point pt, MONITOR_FROM_FLAGS dwFlags);
	}
}

namespace Windows.Win32.Graphics.Gdi
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly unsafe partial struct HBITMAP
	{
		internal readonly void* Value;

		internal bool IsNull => this.Value == null;

		public static implicit operator HGDIOBJ(HBITMAP value) => new HGDIOBJ(value.Value);
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly unsafe partial struct HGDIOBJ
	{
		internal readonly void* Value;

		internal HGDIOBJ(void* value) => this.Value = value;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal partial struct BITMAP
	{
		internal int bmType;
		internal int bmWidth;
		internal int bmHeight;
		internal int bmWidthBytes;
		internal ushort bmPlanes;
		internal ushort bmBitsPixel;
		internal unsafe void* bmBits;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum MONITOR_FROM_FLAGS : uint
	{
		MONITOR_DEFAULTTONEAREST = 2u,
	}
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal readonly unsafe partial struct HICON
	{
		internal readonly void* Value;

		internal HICON(void* value) => this.Value = value;
	}

	internal readonly partial struct HCURSOR
	{
		public static unsafe implicit operator HICON(HCURSOR value) => new HICON(value.Value);
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal partial struct CURSORINFO
	{
		internal uint cbSize;
		internal CURSORINFO_FLAGS flags;
		internal HCURSOR hCursor;
		internal global::System.Drawing.Point ptScreenPos;
	}

	[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
	internal enum CURSORINFO_FLAGS : uint
	{
		CURSOR_SHOWING = 1u,
	}
}
