// Hand-written in the form CsWin32 emits: only what AudioDevices calls.
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32;

internal static partial class PInvoke
{
    internal static readonly PROPERTYKEY PKEY_Device_DeviceDesc = new() { fmtid = new Guid(0xa45c254e, 0xdf1c, 0x4efd, 0x80, 0x20, 0x67, 0xd1, 0x46, 0xa8, 0x50, 0xe0), pid = 2 };

    internal static readonly PROPERTYKEY PKEY_Device_FriendlyName = new() { fmtid = new Guid(0xa45c254e, 0xdf1c, 0x4efd, 0x80, 0x20, 0x67, 0xd1, 0x46, 0xa8, 0x50, 0xe0), pid = 14 };

    [DllImport("OLE32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe HRESULT CoCreateInstance(Guid* rclsid, [Optional] void* pUnkOuter, CLSCTX dwClsContext, Guid* riid, void** ppv);

    internal static unsafe HRESULT CoCreateInstance(in Guid rclsid, [Optional] void* pUnkOuter, CLSCTX dwClsContext, in Guid riid, out void* ppv)
    {
        fixed (void** pppv = &ppv)
        fixed (Guid* priid = &riid)
        fixed (Guid* prclsid = &rclsid)
        {
            return CoCreateInstance(prclsid, pUnkOuter, dwClsContext, priid, pppv);
        }
    }

    [DllImport("OLE32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe void CoTaskMemFree([Optional] void* pv);

    [DllImport("OLE32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe HRESULT PropVariantClear(PROPVARIANT* pvar);

    internal static unsafe HRESULT PropVariantClear(ref PROPVARIANT pvar)
    {
        fixed (PROPVARIANT* ppvar = &pvar)
        {
            return PropVariantClear(ppvar);
        }
    }
}
