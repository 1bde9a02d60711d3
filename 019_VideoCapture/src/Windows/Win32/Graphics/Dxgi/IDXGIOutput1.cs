/*
 * Exposes a DXGI output, one display attached to an adapter, as a raw COM struct whose only field
 * points at the native function table. Callers hold an IDXGIOutput1* from native code. The in, ref
 * and out overloads pin managed variables and hand the resulting pointers to the pointer-taking
 * overloads of the same name, which dispatch through that table. The nested Vtbl lists the slots
 * in native order, and the nested Interface declares the same methods for the runtime's COM
 * interop. DuplicateOutput is the entry point to desktop duplication for this output.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.Graphics.Dxgi.Common;

namespace Windows.Win32.Graphics.Dxgi
{
    [global::System.Runtime.InteropServices.Guid("00CDDEA8-939B-4B83-A340-A685226666CC")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal unsafe partial struct IDXGIOutput1
    {
        /// <summary>
        /// This must stay the struct's first and only field, because the native object begins with
        /// a pointer to its function table and this struct overlays that layout. Use the struct
        /// only through an IDXGIOutput1* that points at a live object.
        /// </summary>
        private unsafe void** lpVtbl;

        /// <summary>
        /// Pins both arguments for the length of the call. On success the returned interface
        /// pointer already holds one reference, and the caller must release it.
        /// </summary>
        internal unsafe HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** pppvObject = &ppvObject)
            fixed (Guid* priid = &riid)
                return QueryInterface(priid, pppvObject);
        }

        /// <summary>
        /// DataSize is the number of bytes at pData to store under the Guid key. Only the key needs
        /// pinning, because pData is already a raw pointer.
        /// </summary>
        internal unsafe HRESULT SetPrivateData(in Guid Name, uint DataSize, void* pData)
        {
            fixed (Guid* pName = &Name)
                return SetPrivateData(pName, DataSize, pData);
        }

        /// <summary>
        /// Associates a COM object rather than raw bytes with the key. pUnknown may be null, since
        /// the matching Interface parameter is optional.
        /// </summary>
        internal unsafe HRESULT SetPrivateDataInterface(in Guid Name, IUnknown* pUnknown)
        {
            fixed (Guid* pName = &Name)
                return SetPrivateDataInterface(pName, pUnknown);
        }

        /// <summary>
        /// pDataSize is in-out: it carries the buffer capacity in bytes and comes back holding the
        /// stored size. A first call with null pData can therefore learn how much to allocate.
        /// </summary>
        internal unsafe HRESULT GetPrivateData(in Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (uint* ppDataSize = &pDataSize)
            fixed (Guid* pName = &Name)
                return GetPrivateData(pName, ppDataSize, pData);
        }

        /// <summary>
        /// Fetches the parent object under the requested interface id. The pointer written to
        /// ppParent carries a reference that the caller must release.
        /// </summary>
        internal unsafe HRESULT GetParent(in Guid riid, out void* ppParent)
        {
            fixed (void** pppParent = &ppParent)
            fixed (Guid* priid = &riid)
                return GetParent(priid, pppParent);
        }

        /// <summary>
        /// The description is written in place and is only meaningful when the returned HRESULT
        /// succeeds.
        /// </summary>
        internal unsafe HRESULT GetDesc(out DXGI_OUTPUT_DESC pDesc)
        {
            fixed (DXGI_OUTPUT_DESC* ppDesc = &pDesc)
                return GetDesc(ppDesc);
        }

        /// <summary>
        /// Use a two-call pattern. First pass null pDesc, and pNumModes is set to the mode count.
        /// Then allocate that many entries and call again with pNumModes as the capacity. For
        /// example, if the first call reports 12 modes, the second call needs a 12-element
        /// DXGI_MODE_DESC buffer.
        /// </summary>
        internal unsafe HRESULT GetDisplayModeList(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            ref uint pNumModes,
            DXGI_MODE_DESC* pDesc)
        {
            // Only the count is pinned, because pDesc is already an unmanaged pointer.
            fixed (uint* ppNumModes = &pNumModes)
                return GetDisplayModeList(EnumFormat, Flags, ppNumModes, pDesc);
        }

        /// <summary>
        /// pConcernedDevice may be null. The matched mode is written to pClosestMatch.
        /// </summary>
        internal unsafe HRESULT FindClosestMatchingMode(
            in DXGI_MODE_DESC pModeToMatch,
            out DXGI_MODE_DESC pClosestMatch,
            IUnknown* pConcernedDevice)
        {
            fixed (DXGI_MODE_DESC* ppClosestMatch = &pClosestMatch)
                fixed (DXGI_MODE_DESC* ppModeToMatch = &pModeToMatch)
                    return FindClosestMatchingMode(ppModeToMatch, ppClosestMatch, pConcernedDevice);
        }

        /// <summary>
        /// Reports the gamma ramp limits of this output, which a DXGI_GAMMA_CONTROL built for
        /// SetGammaControl has to respect.
        /// </summary>
        internal unsafe HRESULT GetGammaControlCapabilities(out DXGI_GAMMA_CONTROL_CAPABILITIES pGammaCaps)
        {
            fixed (DXGI_GAMMA_CONTROL_CAPABILITIES* ppGammaCaps = &pGammaCaps)
                return GetGammaControlCapabilities(ppGammaCaps);
        }

        /// <summary>
        /// Taking the ramp as an in parameter avoids copying the large struct before it is pinned
        /// and passed on.
        /// </summary>
        internal unsafe HRESULT SetGammaControl(in DXGI_GAMMA_CONTROL pArray)
        {
            fixed (DXGI_GAMMA_CONTROL* ppArray = &pArray)
                return SetGammaControl(ppArray);
        }

        /// <summary>
        /// Reads the gamma ramp currently in effect into pArray.
        /// </summary>
        internal unsafe HRESULT GetGammaControl(out DXGI_GAMMA_CONTROL pArray)
        {
            fixed (DXGI_GAMMA_CONTROL* ppArray = &pArray)
                return GetGammaControl(ppArray);
        }

        /// <summary>
        /// Frame timing statistics are written straight into pStats.
        /// </summary>
        internal unsafe HRESULT GetFrameStatistics(out DXGI_FRAME_STATISTICS pStats)
        {
            fixed (DXGI_FRAME_STATISTICS* ppStats = &pStats)
                return GetFrameStatistics(ppStats);
        }

        /// <summary>
        /// Follows the same two-call count-then-fill pattern as GetDisplayModeList, but fills
        /// DXGI_MODE_DESC1 entries.
        /// </summary>
        internal unsafe HRESULT GetDisplayModeList1(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            ref uint pNumModes,
            DXGI_MODE_DESC1* pDesc)
        {
            fixed (uint* ppNumModes = &pNumModes)
                return GetDisplayModeList1(EnumFormat, Flags, ppNumModes, pDesc);
        }

        /// <summary>
        /// This is the DXGI_MODE_DESC1 counterpart of FindClosestMatchingMode, and pConcernedDevice
        /// may again be null.
        /// </summary>
        internal unsafe HRESULT FindClosestMatchingMode1(
            in DXGI_MODE_DESC1 pModeToMatch,
            out DXGI_MODE_DESC1 pClosestMatch,
            IUnknown* pConcernedDevice)
        {
            fixed (DXGI_MODE_DESC1* ppClosestMatch = &pClosestMatch)
                fixed (DXGI_MODE_DESC1* ppModeToMatch = &pModeToMatch)
                    return FindClosestMatchingMode1(ppModeToMatch, ppClosestMatch, pConcernedDevice);
        }

        /// <summary>
        /// Takes the interface id from typeof(T).GUID, so T must carry a Guid attribute like the
        /// structs in this namespace. For example, QueryInterface&lt;IDXGIOutput1&gt;(out var p)
        /// asks for the interface this struct models. ppv is set to null on failure, so a caller
        /// never holds a stale pointer. On success the caller owns one reference.
        /// </summary>
        internal unsafe HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            Guid guid = typeof(T).GUID;
            void* pv;
            // Both the id and the result slot are stack locals, so no pinning is needed here.
            HRESULT hr = QueryInterface(&guid, &pv);
            if (hr.Succeeded)
                ppv = (T*)pv;
            else
                ppv = null;
            return hr;
        }

        /// <summary>
        /// Built once when the type is initialized and shared by every caller.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(13491880U, 37787, 19331, 163, 64, 166, 133, 34, 102, 102, 204);

        /// <summary>
        /// This is the runtime COM interop view of the same object. It inherits the base DXGI
        /// interfaces and redeclares their methods.
        /// </summary>
        [global::System.Runtime.InteropServices.Guid("00CDDEA8-939B-4B83-A340-A685226666CC")]
        [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        [global::System.Runtime.InteropServices.ComImport]
        internal interface Interface : IDXGIObject.Interface, IDXGIOutput.Interface
        {
            /// <summary>
            /// With PreserveSig, each method returns its HRESULT as-is instead of throwing on
            /// failure codes, which matches the struct's overloads.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT SetPrivateDataInterface(
                Guid* Name,
                [Optional] IUnknown* pUnknown);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetParent(Guid* riid, void** ppParent);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetDesc(DXGI_OUTPUT_DESC* pDesc);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetDisplayModeList(
                DXGI_FORMAT EnumFormat,
                DXGI_ENUM_MODES Flags,
                uint* pNumModes,
                [Optional] DXGI_MODE_DESC* pDesc);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT FindClosestMatchingMode(
                DXGI_MODE_DESC* pModeToMatch,
                DXGI_MODE_DESC* pClosestMatch,
                [Optional] IUnknown* pConcernedDevice);

            /// <summary>
            /// Blocks until the next vertical blank on this output.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            HRESULT WaitForVBlank();

            /// <summary>
            /// TakeOwnership and ReleaseOwnership bracket exclusive use of the output by the given
            /// device.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT TakeOwnership(IUnknown* pDevice, BOOL Exclusive);

            /// <summary>
            /// Declared void because the native method reports no result.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void ReleaseOwnership();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetGammaControlCapabilities(DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT SetGammaControl(DXGI_GAMMA_CONTROL* pArray);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetGammaControl(DXGI_GAMMA_CONTROL* pArray);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT SetDisplaySurface(IDXGISurface* pScanoutSurface);

            /// <summary>
            /// Copies the output's current display image into the caller's surface.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetDisplaySurfaceData(IDXGISurface* pDestination);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFrameStatistics(DXGI_FRAME_STATISTICS* pStats);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetDisplayModeList1(
                DXGI_FORMAT EnumFormat,
                DXGI_ENUM_MODES Flags,
                uint* pNumModes,
                [Optional] DXGI_MODE_DESC1* pDesc);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT FindClosestMatchingMode1(
                DXGI_MODE_DESC1* pModeToMatch,
                DXGI_MODE_DESC1* pClosestMatch,
                [Optional] IUnknown* pConcernedDevice);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetDisplaySurfaceData1(IDXGIResource* pDestination);

            /// <summary>
            /// Starts duplication of this output on pDevice. On success, *ppOutputDuplication
            /// receives an IDXGIOutputDuplication that the caller must release.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT DuplicateOutput(IUnknown* pDevice, IDXGIOutputDuplication** ppOutputDuplication);
        }

        /// <summary>
        /// The field order is the native table order. Inserting, removing or reordering a field
        /// would make every later call reach the wrong function.
        /// </summary>
        internal struct Vtbl
        {
            /// <summary>
            /// Each slot uses stdcall and takes the object pointer first as the implicit this. The
            /// numeric suffix is the slot's position, and slots 1 to 3 belong to IUnknown.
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
            /// This slot returns void, matching ReleaseOwnership.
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
            /// DuplicateOutput is the last slot, 23.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutput1*, IUnknown*, IDXGIOutputDuplication**, HRESULT> DuplicateOutput_23;
        }
    }
}
