/*
 * Exposes a native DXGI output object to managed code in three matching shapes: a struct whose
 * only field points at the object's function table, a COM-imported interface listing the same
 * methods, and a Vtbl struct of unmanaged function pointers laid out slot by slot. Code holding an
 * IDXGIOutput* calls the convenience overloads at the bottom. These pin managed in, out, ref and
 * Span arguments with fixed and forward raw pointers to the pointer-taking overload of the same
 * name. QueryInterface<T> turns a type's Guid attribute into an IID and hands back a typed
 * pointer. Results come back as HRESULT values, not exceptions, so callers must test Succeeded
 * themselves.
 */
namespace Windows.Win32.Graphics.Dxgi;

[global::System.Runtime.InteropServices.Guid("AE02EEDB-C735-4690-8D52-5A8DC20213AA")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct IDXGIOutput
{
    /// <summary>
    /// Sole field and first in the struct, so an IDXGIOutput* has the same layout as a native COM
    /// object pointer whose first word addresses its function table; adding a field ahead of it
    /// would break every call made through the pointer.
    /// </summary>
    private unsafe void** lpVtbl;

    /// <summary>
    /// Holds the same interface ID as the Guid attribute on the struct and the nested interface,
    /// built from its numeric parts; all three must stay identical or QueryInterface lookups for
    /// this type will fail.
    /// </summary>
    internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0xAE02EEDB, 0xC735, 0x4690, 0x8D, 0x52, 0x5A, 0x8D, 0xC2, 0x02, 0x13, 0xAA);

    /// <summary>
    /// Typed helper around QueryInterface: the caller names the wanted interface struct as T and
    /// gets back a T* instead of a void*, together with the raw HRESULT.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // Type.GUID reads T's Guid attribute, so T should be an interface struct like this one
        // that carries one; that value becomes the IID asked for.
        global::System.Guid riid = typeof(T).GUID;
        void* ppvLocal;
        // Writes into a local rather than straight into ppv, because the native call's output slot
        // is a void** while ppv is typed T*.
        global::Windows.Win32.Foundation.HRESULT hr = QueryInterface(&riid, &ppvLocal);
        // A pointer is handed out only on success; on success the caller owns a new COM reference
        // and must release it when done.
        if (hr.Succeeded)
        {
            ppv = (T*)ppvLocal;
        }
        else
        {
            // On failure ppvLocal is not read, and ppv is set to null so callers can test the
            // pointer as well as the HRESULT.
            ppv = null;
        }

        return hr;
    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1008:Enums should have zero value", Justification = "Auto-generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1069:Enums values should not be duplicated", Justification = "Auto-generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1419:Provide a parameterless constructor that is as visible as the containing type for concrete types derived from 'SafeHandle'", Justification = "Auto-generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2006:Use SafeHandle to encapsulate native resources", Justification = "Auto-generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Auto-generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Auto-generated")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [global::System.Runtime.InteropServices.Guid("AE02EEDB-C735-4690-8D52-5A8DC20213AA")]
    [global::System.Runtime.InteropServices.ComImport()]
    internal partial interface Interface : global::Windows.Win32.Graphics.Dxgi.IDXGIObject.Interface
    {
        /// <summary>
        /// The methods of the base IDXGIObject interface are declared again here, first and in base
        /// order. Declaration order sets the slot each method binds to, so these four must stay
        /// ahead of GetDesc to match slots four to seven of Vtbl. PreserveSig makes each call
        /// return the HRESULT instead of throwing on failure.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(global::System.Guid* Name, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.System.Com.IUnknown* pUnknown);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetParent(global::System.Guid* riid, void** ppParent);

        /// <summary>
        /// First method belonging to this interface itself; it and everything after must keep the
        /// same order as the matching fields of Vtbl.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetDesc(global::Windows.Win32.Graphics.Dxgi.DXGI_OUTPUT_DESC* pDesc);

        /// <summary>
        /// pDesc is optional: a null pointer asks only for the mode count through pNumModes, while
        /// a real buffer receives up to *pNumModes entries.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetDisplayModeList(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT EnumFormat, global::Windows.Win32.Graphics.Dxgi.DXGI_ENUM_MODES Flags, uint* pNumModes, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pDesc);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT FindClosestMatchingMode(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pModeToMatch, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pClosestMatch, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.System.Com.IUnknown* pConcernedDevice);

        /// <summary>
        /// Takes no arguments beyond the object itself and reports the outcome only through its
        /// HRESULT.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        global::Windows.Win32.Foundation.HRESULT WaitForVBlank();

        /// <summary>
        /// Exclusive is the Win32 BOOL, a 4-byte integer, not a C# bool, so it matches the native
        /// argument size.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT TakeOwnership(global::Windows.Win32.System.Com.IUnknown* pDevice, global::Windows.Win32.Foundation.BOOL Exclusive);

        /// <summary>
        /// Returns void, so no failure can be reported to the caller from this call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void ReleaseOwnership();

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetGammaControlCapabilities(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT SetGammaControl(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArray);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetGammaControl(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArray);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT SetDisplaySurface(IDXGISurface* pScanoutSurface);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetDisplaySurfaceData(IDXGISurface* pDestination);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetFrameStatistics(global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS* pStats);
    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Auto-generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Auto-generated")]
    internal partial struct Vtbl
    {
        /// <summary>
        /// Field order is the native table layout, and the numeric suffix counts each slot from 1.
        /// The first three slots belong to IUnknown, the next four to IDXGIObject, then this
        /// interface's own methods. Reordering, inserting or dropping a field shifts every later
        /// pointer and sends calls to the wrong native function. Each pointer takes the object
        /// pointer as its first argument and uses the Stdcall convention.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, uint> AddRef_2;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, uint> Release_3;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::System.Guid*, uint, void*, global::Windows.Win32.Foundation.HRESULT> SetPrivateData_4;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::System.Guid*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.HRESULT> SetPrivateDataInterface_5;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::System.Guid*, uint*, void*, global::Windows.Win32.Foundation.HRESULT> GetPrivateData_6;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> GetParent_7;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.DXGI_OUTPUT_DESC*, global::Windows.Win32.Foundation.HRESULT> GetDesc_8;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT, global::Windows.Win32.Graphics.Dxgi.DXGI_ENUM_MODES, uint*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.Foundation.HRESULT> GetDisplayModeList_9;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.HRESULT> FindClosestMatchingMode_10;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Foundation.HRESULT> WaitForVBlank_11;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.BOOL, global::Windows.Win32.Foundation.HRESULT> TakeOwnership_12;
        /// <summary>
        /// Matches the void return of ReleaseOwnership in the interface, so there is no HRESULT
        /// slot in this signature.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, void> ReleaseOwnership_13;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES*, global::Windows.Win32.Foundation.HRESULT> GetGammaControlCapabilities_14;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*, global::Windows.Win32.Foundation.HRESULT> SetGammaControl_15;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*, global::Windows.Win32.Foundation.HRESULT> GetGammaControl_16;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::Windows.Win32.Foundation.HRESULT> SetDisplaySurface_17;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::Windows.Win32.Foundation.HRESULT> GetDisplaySurfaceData_18;
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS*, global::Windows.Win32.Foundation.HRESULT> GetFrameStatistics_19;
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::QueryInterface</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // fixed pins the out variable and the in GUID so the garbage collector cannot move them
        // while native code writes through the pointers; the pointers are only valid inside these
        // blocks.
        fixed (void** ppvObjectLocal = &ppvObject)
        {
            fixed (global::System.Guid* riidLocal = &riid)
            {
                // Forwards to the pointer overload and returns its HRESULT as is; on success
                // ppvObject holds a new reference the caller must release.
                return QueryInterface(riidLocal, ppvObjectLocal);
            }
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::SetPrivateData</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
    {
        // Only the GUID needs pinning; pData is already a raw pointer, and DataSize should give
        // the byte count it refers to.
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return SetPrivateData(NameLocal, DataSize, pData);
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::SetPrivateDataInterface</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(in global::System.Guid Name, global::Windows.Win32.System.Com.IUnknown* pUnknown)
    {
        // pUnknown may be null, matching the optional parameter of the interface method.
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return SetPrivateDataInterface(NameLocal, pUnknown);
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetPrivateData</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
    {
        // pDataSize is taken by ref because the native call reads it as the buffer size in bytes
        // and writes a size back, so both directions need the same pinned location.
        fixed (uint* pDataSizeLocal = &pDataSize)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                return GetPrivateData(NameLocal, pDataSizeLocal, pData);
            }
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetParent</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
    {
        // Same pinning pattern as QueryInterface: the native method writes an interface pointer
        // for riid into ppParent, which the caller then owns.
        fixed (void** ppParentLocal = &ppParent)
        {
            fixed (global::System.Guid* riidLocal = &riid)
            {
                return GetParent(riidLocal, ppParentLocal);
            }
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetDesc</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetDesc(out global::Windows.Win32.Graphics.Dxgi.DXGI_OUTPUT_DESC pDesc)
    {
        // pDesc is an out struct pinned in place so the native call fills the caller's variable
        // directly.
        fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_OUTPUT_DESC* pDescLocal = &pDesc)
        {
            return GetDesc(pDescLocal);
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetDisplayModeList</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetDisplayModeList(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT EnumFormat, global::Windows.Win32.Graphics.Dxgi.DXGI_ENUM_MODES Flags, ref uint pNumModes, global::System.Span<global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC> pDesc)
    {
        // Pinning an empty span yields a null pointer, which reaches the native call as the
        // optional null pDesc. A caller can first pass an empty span to get the count, say 12,
        // back in pNumModes. It can then allocate a span of 12 and call again with pNumModes still
        // 12. The span should be at least pNumModes long.
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pDescLocal = &pDesc.GetPinnableReference())
        {
            fixed (uint* pNumModesLocal = &pNumModes)
            {
                return GetDisplayModeList(EnumFormat, Flags, pNumModesLocal, pDescLocal);
            }
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::FindClosestMatchingMode</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT FindClosestMatchingMode(in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pModeToMatch, out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pClosestMatch, global::Windows.Win32.System.Com.IUnknown* pConcernedDevice)
    {
        // pModeToMatch is pinned for reading and pClosestMatch for the native result;
        // pConcernedDevice may be null.
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pClosestMatchLocal = &pClosestMatch)
        {
            fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pModeToMatchLocal = &pModeToMatch)
            {
                return FindClosestMatchingMode(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
            }
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetGammaControlCapabilities</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetGammaControlCapabilities(out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES pGammaCaps)
    {
        // The capabilities struct is filled by the native call through the pinned out variable.
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCapsLocal = &pGammaCaps)
        {
            return GetGammaControlCapabilities(pGammaCapsLocal);
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::SetGammaControl</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT SetGammaControl(in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL pArray)
    {
        // Passing by in lets a large gamma table reach native code by address while the callee
        // cannot reassign the caller's variable.
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
        {
            return SetGammaControl(pArrayLocal);
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetGammaControl</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetGammaControl(out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL pArray)
    {
        // Reads the current gamma table into the caller's struct through the pinned address.
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
        {
            return GetGammaControl(pArrayLocal);
        }
    }

    /// <summary>Calls the underlying COM method <c>IDXGIOutput::GetFrameStatistics</c>.</summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetFrameStatistics(out global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS pStats)
    {
        // Last wrapper; the statistics struct is written by the native call and, like the others,
        // is meaningful only when the HRESULT reports success.
        fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS* pStatsLocal = &pStats)
        {
            return GetFrameStatistics(pStatsLocal);
        }
    }
}
