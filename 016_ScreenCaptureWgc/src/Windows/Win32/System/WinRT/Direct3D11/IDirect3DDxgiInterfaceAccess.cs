using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;

namespace Windows.Win32.System.WinRT.Direct3D11;

[Guid("A9B3D012-3DF2-4EE3-B8D1-8695F457D3C1")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IDirect3DDxgiInterfaceAccess
{
    private void** lpVtbl;

    [ComImport]
    [Guid("A9B3D012-3DF2-4EE3-B8D1-8695F457D3C1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        unsafe HRESULT GetInterface(
            Guid* iid,
            void** p);
    }

     [OverloadResolutionPriority(1)]
     internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
     {
         fixed (void** ppvObjectLocal = &ppvObject)
         fixed (Guid* riidLocal = &riid)
         {
             return QueryInterface(riidLocal, ppvObjectLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetInterface(in Guid iid, out void* p)
     {
         fixed (void** pLocal = &p)
         fixed (Guid* iidLocal = &iid)
         {
             return GetInterface(iidLocal, pLocal);
         }
     }

     internal HRESULT QueryInterface<T>(out T* ppv)
         where T : unmanaged
     {
         Guid iid = typeof(T).GUID;
         void* pv;
         HRESULT __result = QueryInterface(&iid, &pv);
         if (__result.Succeeded)
         {
             ppv = (T*)pv;
         }
         else
         {
             ppv = null;
         }

         return __result;
     }
}
internal unsafe partial struct IDirect3DDxgiInterfaceAccess
{
    internal static readonly Guid IID_Guid = new(0xA9B3D012, 0x3DF2, 0x4EE3, 0xB8, 0xD1, 0x86, 0x95, 0xF4, 0x57, 0xD3, 0xC1);
}

internal unsafe partial struct IDirect3DDxgiInterfaceAccess
{
    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<IDirect3DDxgiInterfaceAccess*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IDirect3DDxgiInterfaceAccess*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IDirect3DDxgiInterfaceAccess*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IDirect3DDxgiInterfaceAccess*, Guid*, void**, HRESULT> GetInterface_4;
    }
}
