#pragma warning disable CS0169, CS0649, CS1591, SYSLIB1054

namespace Windows.Win32.Graphics.Dxgi;

/// <summary>Provides access to display surface data that resides off the graphics card. This interface inherits from the <see cref="IDXGIDeviceSubObject"/> interface.</summary>
/// <remarks>
/// <see href="https://learn.microsoft.com/windows/win32/api/dxgi/nn-dxgi-idxgisurface">Read more on docs.microsoft.com</see>.
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
[global::System.Runtime.InteropServices.Guid("CAFCB56C-6AC3-4889-BF47-9E23BBD260EC")]
internal partial struct IDXGISurface
{
    /// <summary>
    /// Must stay the first and only field, because native code reads the first pointer-sized value
    /// of the object as its function table; adding a field before it or changing its type would
    /// break every call.
    /// </summary>
    private unsafe void** lpVtbl;

    /// <summary>
    /// Pins riid and ppvObject for the call, since in and out refs may point into movable managed
    /// memory; on success the pointer written through ppvObject holds a reference the caller must
    /// release.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObjectLocal = &ppvObject)
        {
            fixed (global::System.Guid* riidLocal = &riid)
            {
                return QueryInterface(riidLocal, ppvObjectLocal);
            }
        }
    }

    /// <summary>
    /// Associates DataSize bytes at pData with the Name GUID on this object; only Name needs
    /// pinning because pData is already a raw pointer.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
    {
        fixed (global::System.Guid* nameLocal = &Name)
        {
            return SetPrivateData(nameLocal, DataSize, pData);
        }
    }

    internal unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(in global::System.Guid Name, global::Windows.Win32.System.Com.IUnknown* pUnknown)
    {
        fixed (global::System.Guid* nameLocal = &Name)
        {
            return SetPrivateDataInterface(nameLocal, pUnknown);
        }
    }

    /// <summary>
    /// pDataSize is passed by ref so the caller supplies the buffer size and the call can write a
    /// size back into the same variable; both it and Name stay pinned for the whole call.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
    {
        fixed (uint* pDataSizeLocal = &pDataSize)
        {
            fixed (global::System.Guid* nameLocal = &Name)
            {
                return GetPrivateData(nameLocal, pDataSizeLocal, pData);
            }
        }
    }

    /// <summary>
    /// Returns the object that created this one, requested as interface riid, written through a
    /// pinned pointer like QueryInterface.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
    {
        fixed (void** ppParentLocal = &ppParent)
        {
            fixed (global::System.Guid* riidLocal = &riid)
            {
                return GetParent(riidLocal, ppParentLocal);
            }
        }
    }

    /// <summary>
    /// Asks for the device this surface belongs to, as interface riid.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetDevice(in global::System.Guid riid, out void* ppDevice)
    {
        fixed (void** ppDeviceLocal = &ppDevice)
        {
            fixed (global::System.Guid* riidLocal = &riid)
            {
                return GetDevice(riidLocal, ppDeviceLocal);
            }
        }
    }

    /// <summary>
    /// Fills the caller's DXGI_SURFACE_DESC directly through a pinned pointer to it.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT GetDesc(out global::Windows.Win32.Graphics.Dxgi.DXGI_SURFACE_DESC pDesc)
    {
        fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_SURFACE_DESC* pDescLocal = &pDesc)
        {
            return GetDesc(pDescLocal);
        }
    }

    /// <summary>
    /// Fills pLockedRect with the mapped data's pointer and row pitch; MapFlags select read, write
    /// or discard access, and a successful Map must be paired with Unmap.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT Map(out global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT pLockedRect, global::Windows.Win32.Graphics.Dxgi.DXGI_MAP_FLAGS MapFlags)
    {
        fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT* pLockedRectLocal = &pLockedRect)
        {
            return Map(pLockedRectLocal, MapFlags);
        }
    }

    /// <summary>
    /// Requests interface T using T's own GUID and returns a typed pointer; the HRESULT comes back
    /// unchanged so the caller decides how to treat failure.
    /// </summary>
    internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // Type.GUID reads T's Guid attribute, so T must be a COM struct carrying the matching
        // interface ID, as this struct does.
        global::System.Guid iid = typeof(T).GUID;
        void* pv;
        // The callee writes into the local pv, so ppv is only assigned after the HRESULT has been
        // checked.
        global::Windows.Win32.Foundation.HRESULT hr = QueryInterface(&iid, &pv);
        if (hr.Succeeded)
        {
            ppv = (T*)pv;
        }
        else
        {
            // On failure ppv is set to null rather than left holding whatever the callee wrote, so
            // testing ppv for null agrees with testing hr.
            ppv = null;
        }

        return hr;
    }

    /// <summary>
    /// Same interface ID as the Guid attribute above, written as its 32-bit field, two 16-bit
    /// fields and eight bytes.
    /// </summary>
    internal static readonly global::System.Guid IID_Guid = new(0xCAFCB56Cu, 0x6AC3, 0x4889, 0xBF, 0x47, 0x9E, 0x23, 0xBB, 0xD2, 0x60, 0xEC);

    /// <summary>Provides access to display surface data that resides off the graphics card. This interface inherits from the <see cref="IDXGIDeviceSubObject"/> interface.</summary>
    /// <remarks>
    /// <see href="https://learn.microsoft.com/windows/win32/api/dxgi/nn-dxgi-idxgisurface">Read more on docs.microsoft.com</see>.
    /// </remarks>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("CAFCB56C-6AC3-4889-BF47-9E23BBD260EC")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : global::Windows.Win32.Graphics.Dxgi.IDXGIObject.Interface, global::Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject.Interface
    {
        /// <summary>
        /// PreserveSig on each method keeps the raw HRESULT as the return value instead of turning
        /// failures into exceptions, so callers must check it themselves.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(global::System.Guid* Name, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.System.Com.IUnknown* pUnknown);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetParent(global::System.Guid* riid, void** ppParent);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetDevice(global::System.Guid* riid, void** ppDevice);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT GetDesc(global::Windows.Win32.Graphics.Dxgi.DXGI_SURFACE_DESC* pDesc);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        unsafe global::Windows.Win32.Foundation.HRESULT Map(global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT* pLockedRect, global::Windows.Win32.Graphics.Dxgi.DXGI_MAP_FLAGS MapFlags);

        /// <summary>
        /// Closes the CPU access opened by Map; takes no arguments and returns an HRESULT like the
        /// rest.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        global::Windows.Win32.Foundation.HRESULT Unmap();
    }

    /// <summary>
    /// Native function slots in fixed order: the three IUnknown methods, the four object methods,
    /// GetDevice, then the surface's own GetDesc, Map and Unmap. The suffix is the 1-based slot
    /// position, and reordering or removing a field shifts every later call onto the wrong
    /// function.
    /// </summary>
    internal struct Vtbl
    {
        /// <summary>
        /// Each slot takes the object pointer as its first argument, which is how the native method
        /// finds its instance; Stdcall matches the COM calling convention.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;

        /// <summary>
        /// AddRef and Release return the new reference count as a uint rather than an HRESULT.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, uint> AddRef_2;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, uint> Release_3;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::System.Guid*, uint, void*, global::Windows.Win32.Foundation.HRESULT> SetPrivateData_4;

        /// <summary>
        /// pUnknown is marked Optional in Interface, so a null pointer may be passed here.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::System.Guid*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.HRESULT> SetPrivateDataInterface_5;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::System.Guid*, uint*, void*, global::Windows.Win32.Foundation.HRESULT> GetPrivateData_6;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> GetParent_7;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> GetDevice_8;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::Windows.Win32.Graphics.Dxgi.DXGI_SURFACE_DESC*, global::Windows.Win32.Foundation.HRESULT> GetDesc_9;

        /// <summary>
        /// MapFlags is passed by value as the enum's underlying integer.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT*, global::Windows.Win32.Graphics.Dxgi.DXGI_MAP_FLAGS, global::Windows.Win32.Foundation.HRESULT> Map_10;

        internal unsafe delegate* unmanaged[Stdcall]<global::Windows.Win32.Graphics.Dxgi.IDXGISurface*, global::Windows.Win32.Foundation.HRESULT> Unmap_11;
    }
}
