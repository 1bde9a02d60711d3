using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.System.Com;

namespace Windows.Win32.System.Com;

#pragma warning disable SYSLIB1054

[StructLayout(LayoutKind.Explicit)]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct BINDPTR
{
    [FieldOffset(0)]
    internal unsafe FUNCDESC* lpfuncdesc;

    [FieldOffset(0)]
    internal unsafe VARDESC* lpvardesc;

    [FieldOffset(0)]
    internal unsafe ITypeComp* lptcomp;
}

#pragma warning restore SYSLIB1054
