using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi;

/// <summary>Provides methods to identify an output device, such as a monitor. To access this interface, first access an object that represents the adapter by calling IDXGIObject::GetParent on an [IDXGIOutput1](./nn-dxgi-idxgioutput1.md) object. This method gets an object that represents the adapter. Call the IDXGIObject::GetParent method on the adapter to access its interface. The following diagram shows how to access the [IDXGIOutput1](./nn-dxgi-idxgioutput1.md) interface: [<img alt="Diagram shows how to access the IDXGIOutput interface." src="images/dxgi_objects.png"/>](dxgi.md) The interface for an output device contains output device methods. (The Display Devices section of MSDN Library discusses what a display device is; see Related Topics.)</summary>
/// <remarks>
/// <para>An output device typically refers to a monitor; however, DXGI makes no requirement that the output device must be a monitor. For example, you can’t connect a monitor to a render-only device that includes optional display outputs. So, such a display output would exist as a handle to <b>IDXGIOutput1</b>, but you could not use <b>SetDisplaySurface</b> method with that output.</para>
/// <para>To access this interface, first access an object that represents the adapter by calling <a href="/windows/desktop/api/dxgi/nf-dxgi-idxgiobject-getparent">IDXGIObject::GetParent</a> on an <a href="/windows/desktop/api/dxgi/nn-dxgi-idxgioutput1">IDXGIOutput1</a> object. This method gets an object that represents the adapter. Call the <a href="/windows/desktop/api/dxgi/nf-dxgi-idxgiobject-getparent">IDXGIObject::GetParent</a> method on the adapter to access its interface. The following diagram shows how to access the <a href="/windows/desktop/api/dxgi/nn-dxgi-idxgioutput1">IDXGIOutput1</a> interface: <a href="/windows/desktop/direct3ddxgi/d3d10-graphics-programming-guide-dxgi#IDXGI_coreObjs"><img alt="Diagram shows how to access the IDXGIOutput interface." src="dxgi_objects.png" /></a> The interface for an output device contains output device methods. (The Display Devices section of MSDN Library discusses what a display device is; see Related Topics.)</para>
/// </remarks>
[Guid("00CDDEA8-939B-4B83-A340-A685226666CC")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IDXGIOutput1
{
    /// <summary>
    /// Only field of the struct, so an IDXGIOutput1* points straight at the COM object and this
    /// field is its vtable pointer; adding a field before it would shift every native slot lookup.
    /// </summary>
    private void** lpVtbl;

    /// <inheritdoc cref="IUnknown.QueryInterface" />
    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // The out parameter lives on the caller's stack, so fixing it only gives a stable address
        // for the native call; the native side writes the result through this pointer.
        fixed (void** ppvObjectLocal = &ppvObject)
        fixed (global::System.Guid* riidLocal = &riid)
        {
            return QueryInterface(riidLocal, ppvObjectLocal);
        }
    }

    /// <inheritdoc cref="IDXGIObject.SetPrivateData" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
    {
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return SetPrivateData(NameLocal, DataSize, pData);
        }
    }

    /// <inheritdoc cref="IDXGIObject.SetPrivateDataInterface" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetPrivateDataInterface(in global::System.Guid Name, IUnknown* pUnknown)
    {
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return SetPrivateDataInterface(NameLocal, pUnknown);
        }
    }

    /// <inheritdoc cref="IDXGIObject.GetPrivateData" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
    {
        fixed (uint* pDataSizeLocal = &pDataSize)
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return GetPrivateData(NameLocal, pDataSizeLocal, pData);
        }
    }

    /// <inheritdoc cref="IDXGIObject.GetParent" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
    {
        fixed (void** ppParentLocal = &ppParent)
        fixed (global::System.Guid* riidLocal = &riid)
        {
            return GetParent(riidLocal, ppParentLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.GetDesc" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetDesc(out DXGI_OUTPUT_DESC pDesc)
    {
        fixed (DXGI_OUTPUT_DESC* pDescLocal = &pDesc)
        {
            return GetDesc(pDescLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.GetDisplayModeList" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetDisplayModeList(DXGI_FORMAT EnumFormat, DXGI_ENUM_MODES Flags, ref uint pNumModes, Span<DXGI_MODE_DESC> pDesc)
    {
        // Passing an empty span pins a null reference, which lets the caller first query only the
        // mode count and then call again with a span of that size. pNumModes carries the span
        // capacity in and the written count out, so it must not exceed the span length.
        fixed (uint* pNumModesLocal = &pNumModes)
        fixed (DXGI_MODE_DESC* pDescLocal = &pDesc.GetPinnableReference())
        {
            return GetDisplayModeList(EnumFormat, Flags, pNumModesLocal, pDescLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.FindClosestMatchingMode" />
    [OverloadResolutionPriority(1)]
    internal HRESULT FindClosestMatchingMode(in DXGI_MODE_DESC pModeToMatch, out DXGI_MODE_DESC pClosestMatch, IUnknown* pConcernedDevice)
    {
        // Both descriptors are pinned for the duration of the call; pConcernedDevice may be null,
        // and the matching then cannot take the device's supported formats into account.
        fixed (DXGI_MODE_DESC* pClosestMatchLocal = &pClosestMatch)
        fixed (DXGI_MODE_DESC* pModeToMatchLocal = &pModeToMatch)
        {
            return FindClosestMatchingMode(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.GetGammaControlCapabilities" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetGammaControlCapabilities(out DXGI_GAMMA_CONTROL_CAPABILITIES pGammaCaps)
    {
        fixed (DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCapsLocal = &pGammaCaps)
        {
            return GetGammaControlCapabilities(pGammaCapsLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.SetGammaControl" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetGammaControl(in DXGI_GAMMA_CONTROL pArray)
    {
        // The gamma control is passed by reference to avoid copying the large curve structure, and
        // the native side only reads it.
        fixed (DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
        {
            return SetGammaControl(pArrayLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.GetGammaControl" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetGammaControl(out DXGI_GAMMA_CONTROL pArray)
    {
        fixed (DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
        {
            return GetGammaControl(pArrayLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput.GetFrameStatistics" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetFrameStatistics(out DXGI_FRAME_STATISTICS pStats)
    {
        fixed (DXGI_FRAME_STATISTICS* pStatsLocal = &pStats)
        {
            return GetFrameStatistics(pStatsLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput1.GetDisplayModeList1" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetDisplayModeList1(DXGI_FORMAT EnumFormat, DXGI_ENUM_MODES Flags, ref uint pNumModes, Span<DXGI_MODE_DESC1> pDesc)
    {
        // Same two-call pattern as GetDisplayModeList: an empty span asks only for the count, and
        // pNumModes must be set to the span length before the second call.
        fixed (uint* pNumModesLocal = &pNumModes)
        fixed (DXGI_MODE_DESC1* pDescLocal = &pDesc.GetPinnableReference())
        {
            return GetDisplayModeList1(EnumFormat, Flags, pNumModesLocal, pDescLocal);
        }
    }

    /// <inheritdoc cref="IDXGIOutput1.FindClosestMatchingMode1" />
    [OverloadResolutionPriority(1)]
    internal HRESULT FindClosestMatchingMode1(in DXGI_MODE_DESC1 pModeToMatch, out DXGI_MODE_DESC1 pClosestMatch, IUnknown* pConcernedDevice)
    {
        fixed (DXGI_MODE_DESC1* pClosestMatchLocal = &pClosestMatch)
        fixed (DXGI_MODE_DESC1* pModeToMatchLocal = &pModeToMatch)
        {
            return FindClosestMatchingMode1(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
        }
    }

    /// <inheritdoc cref="IUnknown.QueryInterface" />
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // The IID comes from the GUID attribute on T, so T must be an interface struct generated
        // with the correct Guid attribute or the query will ask for the wrong interface.
        var iid = typeof(T).GUID;
        void* p;
        var __result = QueryInterface(&iid, &p);
        // On failure the out pointer is reset to null so a caller that ignores the HRESULT gets a
        // null pointer rather than an uninitialized one.
        if (__result.Succeeded)
        {
            // On success the returned pointer carries a reference added by QueryInterface, which
            // the caller must release.
            ppv = (T*)p;
        }
        else
        {
            ppv = default;
        }

        return __result;
    }

    /// <summary>
    /// Same value as the Guid attribute on this struct, kept as a static field so it can be passed
    /// by address to QueryInterface without reflection.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x00CDDEA8, 0x939B, 0x4B83, 0xA3, 0x40, 0xA6, 0x85, 0x22, 0x66, 0x66, 0xCC);

    /// <summary>
    /// Slot order must match the native vtable exactly: the number suffix is the zero-based... no,
    /// one-based position, so QueryInterface_1 is slot 0 and DuplicateOutput_23 is slot 22.
    /// Reordering, inserting or dropping an entry makes every later call land on the wrong native
    /// method.
    /// </summary>
    internal struct Vtbl
    {
        /// <summary>
        /// Every entry takes the interface pointer first because the native methods are called with
        /// an explicit this pointer under the stdcall convention.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, void**, HRESULT> QueryInterface_1;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, uint> AddRef_2;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, uint> Release_3;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, uint, void*, HRESULT> SetPrivateData_4;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_5;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, uint*, void*, HRESULT> GetPrivateData_6;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, void**, HRESULT> GetParent_7;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_OUTPUT_DESC*, HRESULT> GetDesc_8;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_FORMAT, DXGI_ENUM_MODES, uint*, DXGI_MODE_DESC*, HRESULT> GetDisplayModeList_9;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_MODE_DESC*, DXGI_MODE_DESC*, IUnknown*, HRESULT> FindClosestMatchingMode_10;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, HRESULT> WaitForVBlank_11;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, IUnknown*, BOOL, HRESULT> TakeOwnership_12;
        /// <summary>
        /// ReleaseOwnership returns void rather than HRESULT, so a failure here cannot be observed
        /// by the caller.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, void> ReleaseOwnership_13;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_GAMMA_CONTROL_CAPABILITIES*, HRESULT> GetGammaControlCapabilities_14;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_GAMMA_CONTROL*, HRESULT> SetGammaControl_15;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_GAMMA_CONTROL*, HRESULT> GetGammaControl_16;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, IDXGISurface*, HRESULT> SetDisplaySurface_17;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, IDXGISurface*, HRESULT> GetDisplaySurfaceData_18;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_FRAME_STATISTICS*, HRESULT> GetFrameStatistics_19;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_FORMAT, DXGI_ENUM_MODES, uint*, DXGI_MODE_DESC1*, HRESULT> GetDisplayModeList1_20;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_MODE_DESC1*, DXGI_MODE_DESC1*, IUnknown*, HRESULT> FindClosestMatchingMode1_21;
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, IDXGIResource*, HRESULT> GetDisplaySurfaceData1_22;
        /// <summary>
        /// The device passed in must be a Direct3D device; on success the returned duplication
        /// object holds a reference the caller must release.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, IUnknown*, IDXGIOutputDuplication**, HRESULT> DuplicateOutput_23;
    }

    /// <summary>
    /// ComImport interface listing the same methods in the same order as the vtable; each member is
    /// PreserveSig so failures come back as HRESULT values instead of being thrown as exceptions.
    /// </summary>
    [ComImport]
    [Guid("00CDDEA8-939B-4B83-A340-A685226666CC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IDXGIOutput.Interface, IDXGIObject.Interface
    {
        [PreserveSig]
        HRESULT SetPrivateData(
            Guid* Name,
            uint DataSize,
            void* pData);

        [PreserveSig]
        HRESULT SetPrivateDataInterface(
            Guid* Name,
            [Optional] IUnknown* pUnknown);

        [PreserveSig]
        HRESULT GetPrivateData(
            Guid* Name,
            uint* pDataSize,
            void* pData);

        [PreserveSig]
        HRESULT GetParent(
            Guid* riid,
            void** ppParent);

        [PreserveSig]
        HRESULT GetDesc(DXGI_OUTPUT_DESC* pDesc);

        [PreserveSig]
        HRESULT GetDisplayModeList(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            uint* pNumModes,
            [Optional] DXGI_MODE_DESC* pDesc);

        [PreserveSig]
        HRESULT FindClosestMatchingMode(
            DXGI_MODE_DESC* pModeToMatch,
            DXGI_MODE_DESC* pClosestMatch,
            [Optional] IUnknown* pConcernedDevice);

        [PreserveSig]
        HRESULT WaitForVBlank();

        [PreserveSig]
        HRESULT TakeOwnership(IUnknown* pDevice, BOOL Exclusive);

        [PreserveSig]
        void ReleaseOwnership();

        [PreserveSig]
        HRESULT GetGammaControlCapabilities(DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps);

        [PreserveSig]
        HRESULT SetGammaControl(DXGI_GAMMA_CONTROL* pArray);

        [PreserveSig]
        HRESULT GetGammaControl(DXGI_GAMMA_CONTROL* pArray);

        [PreserveSig]
        HRESULT SetDisplaySurface(IDXGISurface* pScanoutSurface);

        [PreserveSig]
        HRESULT GetDisplaySurfaceData(IDXGISurface* pDestination);

        [PreserveSig]
        HRESULT GetFrameStatistics(DXGI_FRAME_STATISTICS* pStats);

        [PreserveSig]
        HRESULT GetDisplayModeList1(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            uint* pNumModes,
            [Optional] DXGI_MODE_DESC1* pDesc);

        [PreserveSig]
        HRESULT FindClosestMatchingMode1(
            DXGI_MODE_DESC1* pModeToMatch,
            DXGI_MODE_DESC1* pClosestMatch,
            [Optional] IUnknown* pConcernedDevice);

        [PreserveSig]
        HRESULT GetDisplaySurfaceData1(IDXGIResource* pDestination);

        [PreserveSig]
        HRESULT DuplicateOutput(IUnknown* pDevice, IDXGIOutputDuplication** ppOutputDuplication);
    }
}
