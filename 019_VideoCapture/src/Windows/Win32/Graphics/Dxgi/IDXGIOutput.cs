/*
 * Describes IDXGIOutput as native code lays it out. The struct holds only a pointer to a table of
 * function pointers, and Vtbl spells out that table slot by slot. Interface declares the same
 * methods as a COM import interface derived from IDXGIObject.Interface. The Guid attribute and
 * IID_Guid carry the same interface id, which typeof(T).GUID reads in the generic QueryInterface.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Dxgi;

[global::System.Runtime.InteropServices.Guid("AE02EEDB-C735-4690-8D52-5A8DC20213AA")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal unsafe partial struct IDXGIOutput
{
    /// <summary>
    /// Built from the same numeric parts as the Guid attribute string above, so both must be
    /// changed together or QueryInterface&lt;T&gt; and IID_Guid would disagree.
    /// </summary>
    internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0xAE02EEDB, 0xC735, 0x4690, 0x8D, 0x52, 0x5A, 0x8D, 0xC2, 0x02, 0x13, 0xAA);

    /// <summary>
    /// This is the struct's only field, so an IDXGIOutput* has the layout of the native object. Its
    /// first pointer-sized word points to the function table described by Vtbl, which lets a native
    /// object pointer be cast to IDXGIOutput* directly.
    /// </summary>
    private void** lpVtbl;

    /// <summary>
    /// Marked ComImport with an IUnknown-based layout, so the runtime maps these declarations onto
    /// the same native slots as Vtbl.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.Guid("AE02EEDB-C735-4690-8D52-5A8DC20213AA")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : global::Windows.Win32.Graphics.Dxgi.IDXGIObject.Interface
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value, so failures come back as codes rather
        /// than being turned into exceptions. The same holds for every method below.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData);

        /// <summary>
        /// Optional marks pUnknown as a parameter that may be omitted, so it can be null.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateDataInterface(global::System.Guid* Name, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.System.Com.IUnknown* pUnknown);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetParent(global::System.Guid* riid, void** ppParent);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetDesc(DXGI_OUTPUT_DESC* pDesc);

        /// <summary>
        /// pDesc is Optional here, so the method accepts a null pointer for it.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetDisplayModeList(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT EnumFormat, DXGI_ENUM_MODES Flags, uint* pNumModes, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pDesc);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT FindClosestMatchingMode(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pModeToMatch, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pClosestMatch, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.System.Com.IUnknown* pConcernedDevice);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT WaitForVBlank();

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT TakeOwnership(global::Windows.Win32.System.Com.IUnknown* pDevice, global::Windows.Win32.Foundation.BOOL Exclusive);

        /// <summary>
        /// This is the only method in Interface that returns void, so a caller has no status to
        /// check.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void ReleaseOwnership();

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetGammaControlCapabilities(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT SetGammaControl(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArray);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetGammaControl(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArray);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT SetDisplaySurface(global::Windows.Win32.Graphics.Dxgi.IDXGISurface* pScanoutSurface);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetDisplaySurfaceData(global::Windows.Win32.Graphics.Dxgi.IDXGISurface* pDestination);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        HRESULT GetFrameStatistics(DXGI_FRAME_STATISTICS* pStats);
    }

    /// <summary>
    /// Field order must match the native table exactly. The numeric suffix is the slot position,
    /// and a reordered or dropped field would make every later call hit the wrong native function.
    /// Each entry is a Stdcall function pointer that takes the object pointer as its first
    /// argument.
    /// </summary>
    internal struct Vtbl
    {
        /// <summary>
        /// Slots 1 to 3 are the IUnknown entries. They sit before all the methods declared in
        /// Interface, which does not list them.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, uint> Release_3;

        /// <summary>
        /// Slots 4 to 7 hold the private-data and parent methods, in the same order as the first
        /// four methods of Interface.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_4;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, global::Windows.Win32.System.Com.IUnknown*, HRESULT> SetPrivateDataInterface_5;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_6;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, void**, HRESULT> GetParent_7;

        /// <summary>
        /// From slot 8 on, the entries follow the remaining Interface methods one for one.
        /// GetDesc_8 matches GetDesc, and so on through GetFrameStatistics_19.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, DXGI_OUTPUT_DESC*, HRESULT> GetDesc_8;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT, DXGI_ENUM_MODES, uint*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, HRESULT> GetDisplayModeList_9;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.System.Com.IUnknown*, HRESULT> FindClosestMatchingMode_10;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, HRESULT> WaitForVBlank_11;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.BOOL, HRESULT> TakeOwnership_12;

        /// <summary>
        /// Its return type is void, which matches ReleaseOwnership in Interface.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, void> ReleaseOwnership_13;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES*, HRESULT> GetGammaControlCapabilities_14;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*, HRESULT> SetGammaControl_15;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*, HRESULT> GetGammaControl_16;

        /// <summary>
        /// The two display-surface slots take IDXGISurface* and otherwise follow the same calling
        /// pattern as the entries around them.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, IDXGISurface*, HRESULT> SetDisplaySurface_17;

        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, IDXGISurface*, HRESULT> GetDisplaySurfaceData_18;

        /// <summary>
        /// This is the last slot, number 19, so the table holds nineteen function pointers.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IDXGIOutput*, DXGI_FRAME_STATISTICS*, HRESULT> GetFrameStatistics_19;
    }
}
