using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.System.Com;
using Windows.Win32.System.WinRT.Graphics.Capture;

namespace Windows.Win32.System.WinRT.Graphics.Capture;

[Guid("3628E81B-3CAC-4C60-B7F4-23CE0E0C3356")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IGraphicsCaptureItemInterop
{
    private void** lpVtbl;

    [ComImport]
    [Guid("3628E81B-3CAC-4C60-B7F4-23CE0E0C3356")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        unsafe HRESULT CreateForWindow(
            HWND window,
            Guid* riid,
            void** result);

        [PreserveSig]
        unsafe HRESULT CreateForMonitor(
            HMONITOR monitor,
            Guid* riid,
            void** result);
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
     internal HRESULT CreateForWindow(HWND window, in Guid riid, out void* result)
     {
         fixed (void** resultLocal = &result)
         fixed (Guid* riidLocal = &riid)
         {
             return CreateForWindow(window, riidLocal, resultLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT CreateForMonitor(HMONITOR monitor, in Guid riid, out void* result)
     {
         fixed (void** resultLocal = &result)
         fixed (Guid* riidLocal = &riid)
         {
             return CreateForMonitor(monitor, riidLocal, resultLocal);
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
internal unsafe partial struct IGraphicsCaptureItemInterop
{
    internal static readonly Guid IID_Guid = new(0x3628E81B, 0x3CAC, 0x4C60, 0xB7, 0xF4, 0x23, 0xCE, 0x0E, 0x0C, 0x33, 0x56);
}

internal unsafe partial struct IGraphicsCaptureItemInterop
{
    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, HWND, Guid*, void**, HRESULT> CreateForWindow_4;

        internal delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, HMONITOR, Guid*, void**, HRESULT> CreateForMonitor_5;
    }
}
