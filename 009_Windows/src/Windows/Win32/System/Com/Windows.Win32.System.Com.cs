namespace Windows.Win32.System.Com
{
    /// <summary>
    /// Represents the Windows API <see href="https://learn.microsoft.com/windows/win32/api/oaidl/nn-oaidl-itypelib">ITypeLib</see> struct.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    [global::System.Runtime.InteropServices.GuidAttribute("00020402-0000-0000-C000-000000000046")]
    internal partial struct ITypeLib
    {
        /// <summary>
        /// The first field must be the pointer to the native function table, so a pointer to this
        /// struct can be handed to and from native code as a COM interface pointer.
        /// </summary>
        private unsafe void** lpVtbl;
        
        #region Methods
        /// <include file='Apis.Com.xml' path='doc/member[@name="IUnknown.QueryInterface"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            // Pinning the out and in arguments gives stable addresses for the pointer overload,
            // which writes the result straight into the caller's variable.
            fixed (void** ppvObject2 = &ppvObject)
            fixed (global::System.Guid* riid2 = &riid)
            {
                return QueryInterface(riid2, ppvObject2);
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.GetTypeInfoType"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT GetTypeInfoType(uint index, out TYPEKIND pTKind)
        {
            // The out argument is pinned so native code can write the kind directly into the
            // caller's variable.
            fixed (TYPEKIND* pTKind2 = &pTKind)
            {
                return GetTypeInfoType(index, pTKind2);
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.GetTypeInfoOfGuid"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT GetTypeInfoOfGuid(in global::System.Guid guid, ITypeInfo** ppTinfo)
        {
            fixed (global::System.Guid* guid2 = &guid)
            {
                return GetTypeInfoOfGuid(guid2, ppTinfo);
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.GetLibAttr"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT GetLibAttr(out TLIBATTR* ppTLibAttr)
        {
            // The callee sets the caller's pointer to a structure it owns; hand that same pointer
            // back to ReleaseTLibAttr rather than freeing it some other way.
            fixed (TLIBATTR** ppTLibAttr2 = &ppTLibAttr)
            {
                return GetLibAttr(ppTLibAttr2);
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.GetDocumentation"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT GetDocumentation(int index, out SysFreeStringSafeHandle pBstrName, out SysFreeStringSafeHandle pBstrDocString, out uint pdwHelpContext, out SysFreeStringSafeHandle pBstrHelpFile)
        {
            fixed (uint* pdwHelpContext2 = &pdwHelpContext)
            {
                // The three strings are first received into locals, because a safe handle cannot
                // be passed as a raw pointer.
                global::Windows.Win32.Foundation.BSTR local_pBstrName;
                global::Windows.Win32.Foundation.BSTR local_pBstrDocString;
                global::Windows.Win32.Foundation.BSTR local_pBstrHelpFile;
                global::Windows.Win32.Foundation.HRESULT __result = GetDocumentation(index, &local_pBstrName, &local_pBstrDocString, pdwHelpContext2, &local_pBstrHelpFile);
                // Each string is wrapped whatever the result, including after a failed call, and
                // each handle owns its string and frees it with SysFreeString when disposed, so
                // the caller must dispose all three handles.
                pBstrName = new SysFreeStringSafeHandle((nint)local_pBstrName, true);
                pBstrDocString = new SysFreeStringSafeHandle((nint)local_pBstrDocString, true);
                pBstrHelpFile = new SysFreeStringSafeHandle((nint)local_pBstrHelpFile, true);
                
                return __result;
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.IsName"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT IsName(ref global::System.Span<char> szNameBuf, uint lHashVal, out global::Windows.Win32.Foundation.BOOL pfName)
        {
            // The native side reads the buffer as a null-terminated wide string, so a span with no
            // terminator is rejected before any native call. An empty span passes this check only
            // when it is the default span.
            if (szNameBuf != null && global::System.MemoryExtensions.LastIndexOf(szNameBuf, '\0') == -1)
            {
                throw new global::System.ArgumentException("Required null terminator missing.", nameof(szNameBuf));
            }
            
            fixed (global::Windows.Win32.Foundation.BOOL* pfName2 = &pfName)
            fixed (char* szNameBuf2 = &szNameBuf.GetPinnableReference())
            {
                // The same pinned buffer is passed, so the callee can overwrite the name in place
                // with the stored casing.
                var __szNameBuf = (global::Windows.Win32.Foundation.PWSTR)szNameBuf2;
                
                global::Windows.Win32.Foundation.HRESULT __result = IsName(__szNameBuf, lHashVal, pfName2);
                // After the call the span is trimmed to the string length up to the first null.
                // For example, a 10-char buffer holding "Foo\0" comes back as a 3-char span.
                szNameBuf = szNameBuf.Slice(0, __szNameBuf.Length);
                
                return __result;
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.FindName"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT FindName(ref global::System.Span<char> szNameBuf, uint lHashVal, ITypeInfo** ppTInfo, global::System.Span<int> rgMemId, ref ushort pcFound)
        {
            // Same terminator rule as IsName: the buffer is read as a null-terminated wide string.
            if (szNameBuf != null && global::System.MemoryExtensions.LastIndexOf(szNameBuf, '\0') == -1)
            {
                throw new global::System.ArgumentException("Required null terminator missing.", nameof(szNameBuf));
            }
            
            // rgMemId and the matching type-info array must both hold at least the starting value
            // of pcFound. On return, pcFound holds the number of entries actually filled.
            fixed (ushort* pcFound2 = &pcFound)
            fixed (int* rgMemId2 = &rgMemId.GetPinnableReference())
            fixed (char* szNameBuf2 = &szNameBuf.GetPinnableReference())
            {
                var __szNameBuf = (global::Windows.Win32.Foundation.PWSTR)szNameBuf2;
                
                global::Windows.Win32.Foundation.HRESULT __result = FindName(__szNameBuf, lHashVal, ppTInfo, rgMemId2, pcFound2);
                // The span is cut down to the terminated length, so the caller sees only the name
                // and not the unused part of the buffer.
                szNameBuf = szNameBuf.Slice(0, __szNameBuf.Length);
                
                return __result;
            }
        }
        
        /// <include file='Apis.Com.xml' path='doc/member[@name="ITypeLib.ReleaseTLibAttr"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe void ReleaseTLibAttr(in TLIBATTR pTLibAttr)
        {
            // Pass the same reference obtained from GetLibAttr; its address is what the native
            // side uses to find and free the structure.
            fixed (TLIBATTR* pTLibAttr2 = &pTLibAttr)
            {
                ReleaseTLibAttr(pTLibAttr2);
            }
        }
        
        /// <summary>
        /// The interface id comes from the GuidAttribute on T, so T must be one of these interface
        /// structs. A T without that attribute produces an empty id.
        /// </summary>
        internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            var riid = typeof(T).GUID;
            void* pv;
            var hr = this.QueryInterface(&riid, &pv);
            if (hr.Succeeded)
            {
                // The returned pointer carries a reference that the caller must release.
                ppv = (T*)pv;
            }
            else
            {
                // On failure the output is set to null, so a failed query never leaves a stale
                // pointer in the caller's variable.
                ppv = null;
            }
            
            return hr;
        }
        #endregion
        
        #region Interfaces
        /// <summary>
        /// This interface has the same methods in the same order as the function table, after the
        /// three IUnknown slots.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImport]
        [global::System.Runtime.InteropServices.GuidAttribute("00020402-0000-0000-C000-000000000046")]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            uint GetTypeInfoCount();
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetTypeInfo(uint index, ITypeInfo** ppTInfo);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetTypeInfoType(uint index, TYPEKIND* pTKind);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetTypeInfoOfGuid(global::System.Guid* guid, ITypeInfo** ppTinfo);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetLibAttr(TLIBATTR** ppTLibAttr);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetTypeComp(ITypeComp** ppTComp);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetDocumentation(int index, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Foundation.BSTR* pBstrName, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Foundation.BSTR* pBstrDocString, uint* pdwHelpContext, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Foundation.BSTR* pBstrHelpFile);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT IsName(global::Windows.Win32.Foundation.PWSTR szNameBuf, uint lHashVal, global::Windows.Win32.Foundation.BOOL* pfName);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT FindName(global::Windows.Win32.Foundation.PWSTR szNameBuf, uint lHashVal, ITypeInfo** ppTInfo, int* rgMemId, ushort* pcFound);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe void ReleaseTLibAttr(TLIBATTR* pTLibAttr);
        }
        #endregion
        
        #region Fields
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0x00020402, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);
        #endregion
        
        #region Vtbl
        /// <summary>
        /// The slot order must match the native table exactly, since calls go by position and not
        /// by name. The first three slots are always QueryInterface, AddRef and Release.
        /// </summary>
        internal struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, uint> AddRef_2;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, uint> Release_3;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, uint> GetTypeInfoCount_4;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, uint, ITypeInfo**, global::Windows.Win32.Foundation.HRESULT> GetTypeInfo_5;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, uint, TYPEKIND*, global::Windows.Win32.Foundation.HRESULT> GetTypeInfoType_6;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, global::System.Guid*, ITypeInfo**, global::Windows.Win32.Foundation.HRESULT> GetTypeInfoOfGuid_7;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, TLIBATTR**, global::Windows.Win32.Foundation.HRESULT> GetLibAttr_8;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, ITypeComp**, global::Windows.Win32.Foundation.HRESULT> GetTypeComp_9;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, int, global::Windows.Win32.Foundation.BSTR*, global::Windows.Win32.Foundation.BSTR*, uint*, global::Windows.Win32.Foundation.BSTR*, global::Windows.Win32.Foundation.HRESULT> GetDocumentation_10;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, global::Windows.Win32.Foundation.PWSTR, uint, global::Windows.Win32.Foundation.BOOL*, global::Windows.Win32.Foundation.HRESULT> IsName_11;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, global::Windows.Win32.Foundation.PWSTR, uint, ITypeInfo**, int*, ushort*, global::Windows.Win32.Foundation.HRESULT> FindName_12;
            internal unsafe delegate* unmanaged[Stdcall]<ITypeLib*, TLIBATTR*, void> ReleaseTLibAttr_13;
        }
        #endregion
    }

    /// <summary>
    /// Represents the Windows API <see href="https://learn.microsoft.com/windows/win32/api/unknwn/nn-unknwn-iunknown">IUnknown</see> struct.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    [global::System.Runtime.InteropServices.GuidAttribute("00000000-0000-0000-C000-000000000046")]
    internal partial struct IUnknown
    {
        /// <summary>
        /// The function table pointer is the only field; this is what makes the struct usable as a
        /// raw COM pointer.
        /// </summary>
        private unsafe void** lpVtbl;
        
        #region Methods
        /// <include file='Apis.Com.xml' path='doc/member[@name="IUnknown.QueryInterface"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            fixed (global::System.Guid* riid2 = &riid)
            {
                return QueryInterface(riid2, ppvObject2);
            }
        }
        
        /// <summary>
        /// The result is null unless the call succeeds. A non-null result carries an added
        /// reference that the caller must release.
        /// </summary>
        internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            var riid = typeof(T).GUID;
            void* pv;
            var hr = this.QueryInterface(&riid, &pv);
            if (hr.Succeeded)
            {
                ppv = (T*)pv;
            }
            else
            {
                ppv = null;
            }
            
            return hr;
        }
        #endregion
        
        #region Fields
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0x00000000, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);
        #endregion
        
        #region Vtbl
        internal struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<IUnknown*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;
            internal unsafe delegate* unmanaged[Stdcall]<IUnknown*, uint> AddRef_2;
            internal unsafe delegate* unmanaged[Stdcall]<IUnknown*, uint> Release_3;
        }
        #endregion
    }

    /// <summary><para>The <c>SAFEARRAY</c> structure describes an array that can be accessed by using Automation. It can have any number of dimensions, and the number of elements in each dimension can be assigned at run time. In addition to giving the number of dimensions in the array, giving the type of each element, and pointing to the area in memory that actually stores the data, the <c>SAFEARRAY</c> also stores the allocated size of each direction, the upper and lowerbounds of each direction, a lock count, and flags indicating the capabilities of the array.</para></summary>
    /// <remarks><para>The integration between low-level languages such as C and COM can be complicated and problematic. In particular, building safe arrays to be transmitted across network as arguments of marshaled methods has traditionally been very challenging. For more information, see <c>SAFEARRAY</c>.</para></remarks>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal struct SAFEARRAY
    {
        #region Fields
        /// <summary><para>The number of dimensions in the array.</para></summary>
        internal ushort cDims;
        
        /// <summary><para>Flags describing properties and usage.</para></summary>
        internal ADVANCED_FEATURE_FLAGS fFeatures;
        
        /// <summary><para>The length, in bytes, of each array element.</para></summary>
        internal uint cbElements;
        
        /// <summary><para>The number of times the array has been locked without a corresponding unlock.</para></summary>
        internal uint cLocks;
        
        /// <summary><para>A pointer to the data.</para></summary>
        internal unsafe void* pvData;
        
        /// <summary>
        /// Only one bound is declared inline. Any further dimensions run past the end of the struct
        /// into memory that the allocator must provide.
        /// </summary>
        internal VariableLengthInlineArray<SAFEARRAYBOUND> rgsabound;
        #endregion
        
        #region Methods
        /// <summary>
        /// Returns the byte size for an array with the given number of dimensions. The struct
        /// already holds one bound, so only count minus 1 more are added. For example, with 3
        /// dimensions the size is the struct size plus 2 bound sizes.
        /// </summary>
        internal static unsafe int SizeOf(int count)
        {
            int size = sizeof(SAFEARRAY);
            // A count of 0 or 1 adds nothing, because the single built-in bound is already
            // counted.
            if (count > 1)
            {
                // The multiplication is checked, so a huge count throws OverflowException instead
                // of wrapping to a small size.
                size += checked((count - 1) * sizeof(SAFEARRAYBOUND));
            }
            else if (count < 0)
            {
                throw new global::System.ArgumentOutOfRangeException();
            }
            return size;
        }
        #endregion
    }

    /// <summary>
    /// Represents the Windows API <see href="https://learn.microsoft.com/windows/win32/api/objidlbase/ns-objidlbase-statstg">STATSTG</see> struct.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal struct STATSTG
    {
        #region Fields
        /// <summary>
        /// Type: <c>LPOLESTR</c> The name associated with the storage, stream, ILockBytes, or byte-array object. Storage objects can ignore this member in their implementations of <c>IStorage::Stat</c> . However, strongly recommended that storage-object implementations allocate this string and provide a valid object name.
        /// </summary>
        internal global::Windows.Win32.Foundation.PWSTR pwcsName;
        
        /// <summary>
        /// Type: <c>uint</c> Indicates the type of storage element this <c>STATSTG</c> structure is returned for.
        /// </summary>
        internal uint type;
        
        /// <summary>
        /// Type: <c>ULARGE_INTEGER</c> Indicates the size, in bytes, of the stream, ILockBytes, or byte array.
        /// </summary>
        internal ulong cbSize;
        
        /// <summary>
        /// Type: <c>FILETIME</c> Indicates the last modification time for this storage, stream, ILockBytes, or byte array.
        /// </summary>
        internal global::System.Runtime.InteropServices.ComTypes.FILETIME mtime;
        
        /// <summary>
        /// Type: <c>FILETIME</c> Indicates the creation time for the storage, stream, ILockBytes, or byte array.
        /// </summary>
        internal global::System.Runtime.InteropServices.ComTypes.FILETIME ctime;
        
        /// <summary>
        /// Type: <c>FILETIME</c> Indicates the last access time for this storage, stream, ILockBytes, or byte array.
        /// </summary>
        internal global::System.Runtime.InteropServices.ComTypes.FILETIME atime;
        
        /// <summary>
        /// Type: <c>DWORD</c> Indicates the access mode that was specified when the object was opened.
        /// </summary>
        internal global::Windows.Win32.System.Com.StructuredStorage.STGM grfMode;
        
        /// <summary>
        /// Stored as a raw uint to keep the native field layout; the property below converts it to
        /// and from the enum.
        /// </summary>
        private uint _grfLocksSupported;
        
        /// <summary>
        /// Type: <c>CLSID</c> Indicates the class identifier for the storage object. This is useful for finding what object was used to create as a way of providing persistent code associations. This member is not applicable to existing stream, ILockBytes, or byte array objects; they do not contain an identifier.
        /// </summary>
        internal global::System.Guid clsid;
        
        /// <summary>
        /// Type: <c>DWORD</c> Indicates state bits of the storage object as set by the latest <c>IStorage::SetStateBits</c> call. This member is not valid for stream, ILockBytes, or byte-array objects.
        /// </summary>
        internal uint grfStateBits;
        
        /// <summary>
        /// Type: <c>DWORD</c> Reserved for future use; must be zero.
        /// </summary>
        internal uint reserved;
        #endregion
        
        #region Properties
        /// <summary>
        /// Type: <c>DWORD</c> : Indicates the types of region locking supported by the byte array.
        /// </summary>
        internal LOCKTYPE grfLocksSupported
        {
            // The value goes through int, so bit patterns above int.MaxValue map onto negative
            // enum values without loss.
            get => (LOCKTYPE)(int)this._grfLocksSupported;
            set => this._grfLocksSupported = (uint)value;
        }
        #endregion
    }
}
