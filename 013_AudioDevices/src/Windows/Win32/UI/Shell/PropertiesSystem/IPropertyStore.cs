#pragma warning disable CS0649 // lpVtbl is set by COM, not by managed code
// Hand-written in the form CsWin32 emits: only the vtable slot AudioDevices calls.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.UI.Shell.PropertiesSystem;

[Guid("886D8EEB-8CF2-4446-8D02-CDBA1DBDCF99")]
internal unsafe partial struct IPropertyStore
{
    private void** lpVtbl;

    internal HRESULT GetValue(in PROPERTYKEY key, out PROPVARIANT pv)
    {
        fixed (PROPVARIANT* ppv = &pv)
        fixed (PROPERTYKEY* pkey = &key)
        {
            return ((delegate* unmanaged[Stdcall]<IPropertyStore*, PROPERTYKEY*, PROPVARIANT*, HRESULT>)lpVtbl[5])((IPropertyStore*)Unsafe.AsPointer(ref this), pkey, ppv);
        }
    }
}
