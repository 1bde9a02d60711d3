#pragma warning disable CS0649
// Hand-written in the form CsWin32 generates (CsWin32 is not available). The rest of the
// low-level hook set is linked from 015_MouseHook/src/Windows/Win32/LowLevelHook.cs.
using System.CodeDom.Compiler;

namespace Windows.Win32.UI.WindowsAndMessaging;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct KBDLLHOOKSTRUCT
{
	internal uint vkCode;
	internal uint scanCode;
	internal uint flags;
	internal uint time;
	internal nuint dwExtraInfo;
}
