/*
 * Declares imports for freeing COM task memory and BSTRs, both loaded only from System32;
 * AudioCapturer frees the GetMixFormat result with CoTaskMemFree.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32;

#pragma warning disable SYSLIB1054
internal static partial class PInvoke
{
    [DllImport("OLE32.dll", EntryPoint = "CoTaskMemFree", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe void CoTaskMemFree([Optional] void* pv);

    [DllImport("OLEAUT32.dll", EntryPoint = "SysFreeString", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern void SysFreeString(BSTR bstrString);
}
#pragma warning restore SYSLIB1054
