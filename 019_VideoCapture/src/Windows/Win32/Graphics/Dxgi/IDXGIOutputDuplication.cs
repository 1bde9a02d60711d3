/*
 * Wraps a DXGI desktop duplication object, through which one output's desktop image is pulled
 * frame by frame. Like the output struct, it overlays a native COM object through its table
 * pointer. Its pinning overloads forward to pointer overloads, and its Vtbl lists 15 slots in
 * native order. A capture loop calls AcquireNextFrame, reads that frame's dirty rects, move rects
 * or pointer shape, and calls ReleaseFrame before acquiring again. MapDesktopSurface and
 * UnMapDesktopSurface bracket direct reads of an image held in system memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi
{
    [global::System.Runtime.InteropServices.Guid("191CFAC3-A341-470D-B26E-A864F428319C")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal unsafe partial struct IDXGIOutputDuplication
    {
        /// <summary>
        /// This must be the first and only field, matching the native object's leading table
        /// pointer.
        /// </summary>
        private unsafe void** lpVtbl;

        /// <summary>
        /// Pins the id and the result slot. A successful call leaves the caller one reference to
        /// release.
        /// </summary>
        internal unsafe HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** pppvObject = &ppvObject)
            fixed (Guid* priid = &riid)
                return QueryInterface(priid, pppvObject);
        }

        internal unsafe HRESULT SetPrivateData(in Guid Name, uint DataSize, void* pData)
        {
            fixed (Guid* pName = &Name)
                return SetPrivateData(pName, DataSize, pData);
        }

        internal unsafe HRESULT SetPrivateDataInterface(in Guid Name, IUnknown* pUnknown)
        {
            fixed (Guid* pName = &Name)
                return SetPrivateDataInterface(pName, pUnknown);
        }

        /// <summary>
        /// pDataSize goes in as the buffer capacity in bytes and comes back as the stored size.
        /// </summary>
        internal unsafe HRESULT GetPrivateData(in Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (uint* ppDataSize = &pDataSize)
            fixed (Guid* pName = &Name)
                return GetPrivateData(pName, ppDataSize, pData);
        }

        /// <summary>
        /// The returned parent pointer carries a reference that the caller must release.
        /// </summary>
        internal unsafe HRESULT GetParent(in Guid riid, out void* ppParent)
        {
            fixed (void** pppParent = &ppParent)
            fixed (Guid* priid = &riid)
                return GetParent(priid, pppParent);
        }

        /// <summary>
        /// There is no HRESULT to check, because the native method returns nothing and writes the
        /// description directly.
        /// </summary>
        internal unsafe void GetDesc(out DXGI_OUTDUPL_DESC pDesc)
        {
            fixed (DXGI_OUTDUPL_DESC* ppDesc = &pDesc)
                GetDesc(ppDesc);
        }

        /// <summary>
        /// Waits up to TimeoutInMilliseconds for a new frame, and 0 returns at once. On success,
        /// ppDesktopResource receives the desktop image, which the caller must release. The frame
        /// then stays held until ReleaseFrame. On a timeout, an error HRESULT comes back instead of
        /// a frame.
        /// </summary>
        internal unsafe HRESULT AcquireNextFrame(
            uint TimeoutInMilliseconds,
            out DXGI_OUTDUPL_FRAME_INFO pFrameInfo,
            IDXGIResource** ppDesktopResource)
        {
            // Only the frame info is pinned, because the resource slot is already a raw pointer.
            fixed (DXGI_OUTDUPL_FRAME_INFO* ppFrameInfo = &pFrameInfo)
                return AcquireNextFrame(TimeoutInMilliseconds, ppFrameInfo, ppDesktopResource);
        }

        /// <summary>
        /// DirtyRectsBufferSize counts bytes, not rectangles. Passing out rects[0] from a RECT
        /// array pins the whole array, so four rects need 4 × 16 = 64 bytes. If the buffer is too
        /// small, the call fails and pDirtyRectsBufferSizeRequired reports the bytes needed.
        /// </summary>
        internal unsafe HRESULT GetFrameDirtyRects(
            uint DirtyRectsBufferSize,
            out RECT pDirtyRectsBuffer,
            out uint pDirtyRectsBufferSizeRequired)
        {
            fixed (uint* ppDirtyRectsBufferSizeRequired = &pDirtyRectsBufferSizeRequired)
                fixed (RECT* ppDirtyRectsBuffer = &pDirtyRectsBuffer)
                    return GetFrameDirtyRects(DirtyRectsBufferSize, ppDirtyRectsBuffer,
                        ppDirtyRectsBufferSizeRequired);
        }

        /// <summary>
        /// Uses the same byte-sized buffer contract as GetFrameDirtyRects, for regions moved within
        /// the frame. Pass out moves[0] to fill an array.
        /// </summary>
        internal unsafe HRESULT GetFrameMoveRects(
            uint MoveRectsBufferSize,
            out DXGI_OUTDUPL_MOVE_RECT pMoveRectBuffer,
            out uint pMoveRectsBufferSizeRequired)
        {
            fixed (uint* ppMoveRectsBufferSizeRequired = &pMoveRectsBufferSizeRequired)
                fixed (DXGI_OUTDUPL_MOVE_RECT* ppMoveRectBuffer = &pMoveRectBuffer)
                    return GetFrameMoveRects(MoveRectsBufferSize, ppMoveRectBuffer, ppMoveRectsBufferSizeRequired);
        }

        /// <summary>
        /// Both sizes are in bytes, and the shape info says how to read the bytes. If the buffer is
        /// too small, the required size comes back, so the caller can grow the buffer and repeat
        /// the call.
        /// </summary>
        internal unsafe HRESULT GetFramePointerShape(
            uint PointerShapeBufferSize,
            void* pPointerShapeBuffer,
            out uint pPointerShapeBufferSizeRequired,
            out DXGI_OUTDUPL_POINTER_SHAPE_INFO pPointerShapeInfo)
        {
            fixed (DXGI_OUTDUPL_POINTER_SHAPE_INFO* ppPointerShapeInfo = &pPointerShapeInfo)
            fixed (uint* ppPointerShapeBufferSizeRequired = &pPointerShapeBufferSizeRequired)
                return GetFramePointerShape(PointerShapeBufferSize, pPointerShapeBuffer,
                    ppPointerShapeBufferSizeRequired, ppPointerShapeInfo);
        }

        /// <summary>
        /// Gives a CPU pointer and pitch for the desktop image when it lives in system memory. Each
        /// successful map must be paired with UnMapDesktopSurface.
        /// </summary>
        internal unsafe HRESULT MapDesktopSurface(out DXGI_MAPPED_RECT pLockedRect)
        {
            fixed (DXGI_MAPPED_RECT* ppLockedRect = &pLockedRect)
                return MapDesktopSurface(ppLockedRect);
        }

        /// <summary>
        /// Works like the output struct's version: T's Guid attribute picks the id, and ppv is set
        /// to null on failure.
        /// </summary>
        internal unsafe HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            Guid guid = typeof(T).GUID;
            void* pv;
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
        internal static readonly Guid IID_Guid = new Guid(421329603U, 41793, 18189, 178, 110, 168, 100, 244, 40, 49,
            156);

        /// <summary>
        /// This is the COM interop view of the same object. Its methods follow the IDXGIObject ones
        /// in native order.
        /// </summary>
        [global::System.Runtime.InteropServices.Guid("191CFAC3-A341-470D-B26E-A864F428319C")]
        [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        [global::System.Runtime.InteropServices.ComImport]
        internal interface Interface : IDXGIObject.Interface
        {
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

            /// <summary>
            /// The return is void, so there is no HRESULT to preserve, unlike the neighbouring
            /// methods.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe void GetDesc(DXGI_OUTDUPL_DESC* pDesc);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT AcquireNextFrame(
                uint TimeoutInMilliseconds,
                DXGI_OUTDUPL_FRAME_INFO* pFrameInfo,
                IDXGIResource** ppDesktopResource);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFrameDirtyRects(
                uint DirtyRectsBufferSize,
                RECT* pDirtyRectsBuffer,
                uint* pDirtyRectsBufferSizeRequired);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFrameMoveRects(
                uint MoveRectsBufferSize,
                DXGI_OUTDUPL_MOVE_RECT* pMoveRectBuffer,
                uint* pMoveRectsBufferSizeRequired);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFramePointerShape(
                uint PointerShapeBufferSize,
                void* pPointerShapeBuffer,
                uint* pPointerShapeBufferSizeRequired,
                DXGI_OUTDUPL_POINTER_SHAPE_INFO* pPointerShapeInfo);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            unsafe HRESULT MapDesktopSurface(DXGI_MAPPED_RECT* pLockedRect);

            /// <summary>
            /// Must follow a successful MapDesktopSurface.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            HRESULT UnMapDesktopSurface();

            /// <summary>
            /// Ends the hold on the current frame, and must run before the next AcquireNextFrame
            /// succeeds.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            HRESULT ReleaseFrame();
        }

        /// <summary>
        /// Lists 15 slots in native order. The first three belong to IUnknown, and slot 8 returns
        /// void to match GetDesc. Reordering the fields would send calls to the wrong functions.
        /// </summary>
        internal struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, Guid*, void**, HRESULT> QueryInterface_1;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint> AddRef_2;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint> Release_3;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, Guid*, uint, void*, HRESULT>
                SetPrivateData_4;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, Guid*, IUnknown*, HRESULT>
                SetPrivateDataInterface_5;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, Guid*, uint*, void*, HRESULT>
                GetPrivateData_6;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, Guid*, void**, HRESULT> GetParent_7;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, DXGI_OUTDUPL_DESC*, void>
                GetDesc_8;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, DXGI_OUTDUPL_FRAME_INFO*, IDXGIResource**, HRESULT>
                AcquireNextFrame_9;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, RECT*, uint*, HRESULT>
                GetFrameDirtyRects_10;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, DXGI_OUTDUPL_MOVE_RECT*, uint*, HRESULT>
                GetFrameMoveRects_11;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, void*, uint*, DXGI_OUTDUPL_POINTER_SHAPE_INFO*, HRESULT>
                GetFramePointerShape_12;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, DXGI_MAPPED_RECT*, HRESULT>
                MapDesktopSurface_13;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, HRESULT> UnMapDesktopSurface_14;

            /// <summary>
            /// ReleaseFrame is the last slot, 15.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, HRESULT> ReleaseFrame_15;
        }
    }
}
