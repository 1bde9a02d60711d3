/*
 * Wraps two DXGI COM interfaces, desktop output duplication and surface, as structs that sit at
 * the address of the native object, so a pointer to either struct is a pointer to the COM object.
 * Convenience overloads accept managed in, out and ref arguments, pin them with fixed, and pass
 * their addresses to the pointer-taking overloads of the same name. Each struct also nests a
 * ComImport interface for runtime interop and a Vtbl struct that records the function-table layout
 * slot by slot. Failures come back as HRESULT values rather than exceptions, so callers must check
 * Succeeded themselves.
 */
using Windows.Win32.Foundation;
namespace Windows.Win32.Graphics.Dxgi {
    [global::System.Runtime.InteropServices.Guid("191CFAC3-A341-470D-B26E-A864F428319C")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal partial struct IDXGIOutputDuplication
    {
        /// <summary>
        /// The first field of a COM object is the pointer to its function table, so this field must
        /// stay first and alone for the struct layout to match the native object.
        /// </summary>
        private unsafe void** lpVtbl;

        /// <summary>
        /// Priority 1 makes the compiler choose this by-reference overload over a lower-priority
        /// one when both apply, so callers can pass a Guid and an out variable directly.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            // Both fixed statements pin their targets for the whole forwarded call. The pointers
            // are valid only inside that statement and must not be stored.
            fixed (void** ppv = &ppvObject)
            fixed (global::System.Guid* pguid = &riid)
                return this.QueryInterface(pguid, ppv);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
        {
            fixed (global::System.Guid* pName = &Name)
                return this.SetPrivateData(pName, DataSize, pData);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT SetPrivateDataInterface(in global::System.Guid Name, Win32.System.Com.IUnknown* pUnknown)
        {
            fixed (global::System.Guid* pName = &Name)
                return this.SetPrivateDataInterface(pName, pUnknown);
        }

        /// <summary>
        /// pDataSize is ref because it travels both ways: in, it gives the capacity of pData, and
        /// out, it holds the size the callee reports.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (uint* pDataSize2 = &pDataSize)
            fixed (global::System.Guid* pName = &Name)
                return this.GetPrivateData(pName, pDataSize2, pData);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
        {
            fixed (void** ppParent2 = &ppParent)
            fixed (global::System.Guid* pguid = &riid)
                return this.GetParent(pguid, ppParent2);
        }

        /// <summary>
        /// GetDesc has no HRESULT, so there is no status to check. pDesc holds whatever the callee
        /// writes into it.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe void GetDesc(out DXGI_OUTDUPL_DESC pDesc)
        {
            fixed (DXGI_OUTDUPL_DESC* pDesc2 = &pDesc)
                this.GetDesc(pDesc2);
        }

        /// <summary>
        /// Only the frame info is pinned here, because ppDesktopResource is already a raw pointer
        /// and is passed through unchanged. A successful acquire is followed by ReleaseFrame before
        /// the next acquire.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT AcquireNextFrame(uint TimeoutInMilliseconds, out DXGI_OUTDUPL_FRAME_INFO pFrameInfo, IDXGIResource** ppDesktopResource)
        {
            fixed (DXGI_OUTDUPL_FRAME_INFO* pFrameInfo2 = &pFrameInfo)
                return this.AcquireNextFrame(TimeoutInMilliseconds, pFrameInfo2, ppDesktopResource);
        }

        /// <summary>
        /// The address of pDirtyRectsBuffer is passed as the start of the buffer, and
        /// DirtyRectsBufferSize is forwarded unchanged, so the size must describe the storage at
        /// that address. The required size comes back through the second out value.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetFrameDirtyRects(uint DirtyRectsBufferSize, out RECT pDirtyRectsBuffer, out uint pDirtyRectsBufferSizeRequired)
        {
            fixed (uint* pDirtyRectsBufferSizeRequired2 = &pDirtyRectsBufferSizeRequired)
            fixed (RECT* pDirtyRectsBuffer2 = &pDirtyRectsBuffer)
                return this.GetFrameDirtyRects(DirtyRectsBufferSize, pDirtyRectsBuffer2, pDirtyRectsBufferSizeRequired2);
        }

        /// <summary>
        /// This follows the same buffer pattern as GetFrameDirtyRects, but the elements are move
        /// rectangles and the required size is reported separately.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetFrameMoveRects(uint MoveRectsBufferSize, out DXGI_OUTDUPL_MOVE_RECT pMoveRectBuffer, out uint pMoveRectsBufferSizeRequired)
        {
            fixed (uint* pMoveRectsBufferSizeRequired2 = &pMoveRectsBufferSizeRequired)
            fixed (DXGI_OUTDUPL_MOVE_RECT* pMoveRectBuffer2 = &pMoveRectBuffer)
                return this.GetFrameMoveRects(MoveRectsBufferSize, pMoveRectBuffer2, pMoveRectsBufferSizeRequired2);
        }

        /// <summary>
        /// The shape bytes go to the raw pPointerShapeBuffer, which is not pinned here. Only the
        /// two out values, the required size and the shape info, are pinned before forwarding.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetFramePointerShape(uint PointerShapeBufferSize, void* pPointerShapeBuffer, out uint pPointerShapeBufferSizeRequired, out DXGI_OUTDUPL_POINTER_SHAPE_INFO pPointerShapeInfo)
        {
            fixed (DXGI_OUTDUPL_POINTER_SHAPE_INFO* pPointerShapeInfo2 = &pPointerShapeInfo)
            fixed (uint* pPointerShapeBufferSizeRequired2 = &pPointerShapeBufferSizeRequired)
                return this.GetFramePointerShape(PointerShapeBufferSize, pPointerShapeBuffer, pPointerShapeBufferSizeRequired2, pPointerShapeInfo2);
        }

        /// <summary>
        /// A successful map is paired with UnMapDesktopSurface, which releases the mapping that
        /// pLockedRect describes.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT MapDesktopSurface(out DXGI_MAPPED_RECT pLockedRect)
        {
            fixed (DXGI_MAPPED_RECT* pLockedRect2 = &pLockedRect)
                return this.MapDesktopSurface(pLockedRect2);
        }

        /// <summary>
        /// This generic form derives the interface identifier from T, so callers name the target
        /// type instead of passing a Guid.
        /// </summary>
        internal unsafe HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
        {
            // typeof(T).GUID reads the Guid attribute on T. For example, with T as IDXGISurface it
            // yields the identifier in that struct's attribute.
            global::System.Guid iid = typeof(T).GUID;
            void* ptr;
            HRESULT result = this.QueryInterface(&iid, &ptr);
            // On failure, ppv is set to null rather than left as whatever the callee wrote, so a
            // failed query never hands out a typed pointer.
            if (result.Succeeded)
                ppv = (T*)ptr;
            else
                ppv = null;
            // The HRESULT is returned unchanged, so callers can tell a missing interface from
            // other failures.
            return result;
        }

        /// <summary>
        /// This identifier is read-only and built once when the type initializes, so it can be
        /// passed by reference without repeated construction.
        /// </summary>
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(421329603u, (ushort)41793, (ushort)18189, (byte)178, (byte)110, (byte)168, (byte)100, (byte)244, (byte)40, (byte)49, (byte)156);


        /// <summary>
        /// InterfaceIsIUnknown lets the runtime supply the three IUnknown methods, so the declared
        /// methods start after them. Their declaration order has to follow the native slot order.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImport]
        [global::System.Runtime.InteropServices.Guid("191CFAC3-A341-470D-B26E-A864F428319C")]
        [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface : IDXGIObject.Interface
        {
            /// <summary>
            /// Each method carries PreserveSig, so a failure comes back as the HRESULT value
            /// instead of being turned into an exception. The new modifier re-declares the member
            /// inherited from IDXGIObject.Interface with the same signature.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT SetPrivateDataInterface(global::System.Guid* Name, [global::System.Runtime.InteropServices.Optional] Win32.System.Com.IUnknown* pUnknown);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT GetParent(global::System.Guid* riid, void** ppParent);

            /// <summary>
            /// Like the struct overload, this slot returns nothing, which matches the void entry
            /// GetDesc_8 in Vtbl.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe void GetDesc(DXGI_OUTDUPL_DESC* pDesc);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT AcquireNextFrame(uint TimeoutInMilliseconds, DXGI_OUTDUPL_FRAME_INFO* pFrameInfo, IDXGIResource** ppDesktopResource);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFrameDirtyRects(uint DirtyRectsBufferSize, RECT* pDirtyRectsBuffer, uint* pDirtyRectsBufferSizeRequired);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFrameMoveRects(uint MoveRectsBufferSize, DXGI_OUTDUPL_MOVE_RECT* pMoveRectBuffer, uint* pMoveRectsBufferSizeRequired);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetFramePointerShape(uint PointerShapeBufferSize, void* pPointerShapeBuffer, uint* pPointerShapeBufferSizeRequired, DXGI_OUTDUPL_POINTER_SHAPE_INFO* pPointerShapeInfo);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT MapDesktopSurface(DXGI_MAPPED_RECT* pLockedRect);

            /// <summary>
            /// This undoes a successful MapDesktopSurface. After it runs, the locked rectangle
            /// obtained earlier is no longer valid.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            HRESULT UnMapDesktopSurface();

            /// <summary>
            /// This ends use of the frame obtained by AcquireNextFrame. Skipping it keeps that
            /// frame held between acquires.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            HRESULT ReleaseFrame();
        }

        /// <summary>
        /// Field order is the native slot order, and each suffix counts the slot from one.
        /// Inserting, removing or reordering a field shifts every later slot and makes calls land
        /// on the wrong function.
        /// </summary>
        internal struct Vtbl
        {
            /// <summary>
            /// The first three slots belong to IUnknown. Every entry takes the object pointer as
            /// its first argument and uses the Stdcall convention.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint> AddRef_2;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint> Release_3;

            /// <summary>
            /// Slots 4 to 7 carry the methods inherited from IDXGIObject, in the same order as the
            /// overloads above.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_4;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, Win32.System.Com.IUnknown*, HRESULT> SetPrivateDataInterface_5;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_6;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, void**, HRESULT> GetParent_7;

            /// <summary>
            /// This slot returns void, unlike its neighbours, so nothing reports whether the
            /// description was filled.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, DXGI_OUTDUPL_DESC*, void> GetDesc_8;

            /// <summary>
            /// Slots 8 through 15 are the duplication-specific methods, starting here with frame
            /// acquisition.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, DXGI_OUTDUPL_FRAME_INFO*, IDXGIResource**, HRESULT> AcquireNextFrame_9;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, RECT*, uint*, HRESULT> GetFrameDirtyRects_10;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, DXGI_OUTDUPL_MOVE_RECT*, uint*, HRESULT> GetFrameMoveRects_11;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, void*, uint*, DXGI_OUTDUPL_POINTER_SHAPE_INFO*, HRESULT> GetFramePointerShape_12;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, DXGI_MAPPED_RECT*, HRESULT> MapDesktopSurface_13;

            /// <summary>
            /// UnMapDesktopSurface and ReleaseFrame take only the object pointer and return a
            /// status.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, HRESULT> UnMapDesktopSurface_14;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, HRESULT> ReleaseFrame_15;
        }
    }

    [global::System.Runtime.InteropServices.Guid("CAFCB56C-6AC3-4889-BF47-9E23BBD260EC")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal partial struct IDXGISurface
    {
        /// <summary>
        /// As in the duplication struct, this table pointer must stay the first and only field so
        /// the struct overlays the native surface object.
        /// </summary>
        private unsafe void** lpVtbl;

        /// <summary>
        /// The IUnknown and IDXGIObject overloads below pin their arguments exactly as the
        /// duplication struct does and forward to the same-named pointer overloads.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            fixed (void** ppv = &ppvObject)
            fixed (global::System.Guid* pguid = &riid)
                return this.QueryInterface(pguid, ppv);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
        {
            fixed (global::System.Guid* pName = &Name)
                return this.SetPrivateData(pName, DataSize, pData);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT SetPrivateDataInterface(in global::System.Guid Name, Win32.System.Com.IUnknown* pUnknown)
        {
            fixed (global::System.Guid* pName = &Name)
                return this.SetPrivateDataInterface(pName, pUnknown);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (uint* pDataSize2 = &pDataSize)
            fixed (global::System.Guid* pName = &Name)
                return this.GetPrivateData(pName, pDataSize2, pData);
        }

        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
        {
            fixed (void** ppParent2 = &ppParent)
            fixed (global::System.Guid* pguid = &riid)
                return this.GetParent(pguid, ppParent2);
        }

        /// <summary>
        /// GetDevice asks for the owning device by the riid interface identifier. The pointer is
        /// written through the pinned out parameter.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetDevice(in global::System.Guid riid, out void* ppDevice)
        {
            fixed (void** ppDevice2 = &ppDevice)
            fixed (global::System.Guid* pguid = &riid)
                return this.GetDevice(pguid, ppDevice2);
        }

        /// <summary>
        /// Unlike the duplication GetDesc, this one reports an HRESULT, so the description should
        /// only be used after checking success.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT GetDesc(out DXGI_SURFACE_DESC pDesc)
        {
            fixed (DXGI_SURFACE_DESC* pDesc2 = &pDesc)
                return this.GetDesc(pDesc2);
        }

        /// <summary>
        /// MapFlags is forwarded unchanged, and only the locked-rectangle out value is pinned. A
        /// successful Map is paired with Unmap.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe HRESULT Map(out DXGI_MAPPED_RECT pLockedRect, DXGI_MAP_FLAGS MapFlags)
        {
            fixed (DXGI_MAPPED_RECT* pLockedRect2 = &pLockedRect)
                return this.Map(pLockedRect2, MapFlags);
        }

        /// <summary>
        /// The behaviour matches the duplication version: the identifier comes from T's Guid
        /// attribute, ppv is null on failure, and the HRESULT is passed back.
        /// </summary>
        internal unsafe HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
        {
            global::System.Guid iid = typeof(T).GUID;
            void* ptr;
            HRESULT result = this.QueryInterface(&iid, &ptr);
            if (result.Succeeded)
                ppv = (T*)ptr;
            else
                ppv = null;
            return result;
        }

        /// <summary>
        /// This is a read-only static identifier for the surface interface, created once at type
        /// initialization.
        /// </summary>
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(3405559148u, (ushort)27331, (ushort)18569, (byte)191, (byte)71, (byte)158, (byte)35, (byte)187, (byte)210, (byte)96, (byte)236);


        /// <summary>
        /// The interface inherits from IDXGIDeviceSubObject.Interface, so GetDevice sits between
        /// the IDXGIObject methods and the surface methods in slot order.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImport]
        [global::System.Runtime.InteropServices.Guid("CAFCB56C-6AC3-4889-BF47-9E23BBD260EC")]
        [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface : IDXGIDeviceSubObject.Interface
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT SetPrivateDataInterface(global::System.Guid* Name, [global::System.Runtime.InteropServices.Optional] Win32.System.Com.IUnknown* pUnknown);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT GetParent(global::System.Guid* riid, void** ppParent);

            /// <summary>
            /// The new modifier re-declares the GetDevice inherited from the device sub-object
            /// interface, keeping its slot position.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe new HRESULT GetDevice(global::System.Guid* riid, void** ppDevice);

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT GetDesc(DXGI_SURFACE_DESC* pDesc);

            /// <summary>
            /// This maps the surface so its pixels can be reached through the DXGI_MAPPED_RECT. It
            /// returns a status rather than throwing.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe HRESULT Map(DXGI_MAPPED_RECT* pLockedRect, DXGI_MAP_FLAGS MapFlags);

            /// <summary>
            /// Unmap releases the mapping that Map created.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            HRESULT Unmap();
        }

        /// <summary>
        /// As in the duplication table, the field order is the slot order. Here slot 8 is GetDevice
        /// and the surface methods occupy 9 through 11.
        /// </summary>
        internal struct Vtbl
        {
            /// <summary>
            /// The IUnknown entries fill slots 1 to 3, and each takes the surface pointer as its
            /// first argument.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, uint> AddRef_2;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, uint> Release_3;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_4;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, Win32.System.Com.IUnknown*, HRESULT> SetPrivateDataInterface_5;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_6;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, void**, HRESULT> GetParent_7;

            /// <summary>
            /// This slot comes from IDXGIDeviceSubObject and is the only one that table adds on top
            /// of IDXGIObject.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, void**, HRESULT> GetDevice_8;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, DXGI_SURFACE_DESC*, HRESULT> GetDesc_9;

            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, DXGI_MAPPED_RECT*, DXGI_MAP_FLAGS, HRESULT> Map_10;

            /// <summary>
            /// Unmap takes only the object pointer and is the last slot. Any entry appended after
            /// it would become slot 12.
            /// </summary>
            internal unsafe delegate* unmanaged[Stdcall]<IDXGISurface*, HRESULT> Unmap_11;
        }
    }
}
