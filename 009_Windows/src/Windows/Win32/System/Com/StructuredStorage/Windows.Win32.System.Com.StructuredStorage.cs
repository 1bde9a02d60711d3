/*
 * Wraps a native IEnumSTATSTG COM pointer in a struct whose only field is the vtable pointer, so a
 * native interface pointer can be used directly as an IEnumSTATSTG*. Helper overloads pin managed
 * arguments (in/out references, spans) and forward them to pointer-based overloads. The nested
 * Interface gives the classic COM-interop view of the same methods. Vtbl describes the
 * function-pointer slots in native order.
 */
namespace Windows.Win32.System.Com.StructuredStorage
{
    /// <summary>
    /// Represents the Windows API <see href="https://learn.microsoft.com/windows/win32/api/objidlbase/nn-objidlbase-ienumstatstg">IEnumSTATSTG</see> struct.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    [global::System.Runtime.InteropServices.GuidAttribute("0000000D-0000-0000-C000-000000000046")]
    internal partial struct IEnumSTATSTG
    {
        /// <summary>
        /// Must stay the first and only field, because native callers pass a pointer to an object
        /// whose first word is the vtable address.
        /// </summary>
        private unsafe void** lpVtbl;
        
        #region Methods
        /// <include file='Apis.Com.StructuredStorage.xml' path='doc/member[@name="IEnumSTATSTG.QueryInterface"]/*' />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
        internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            // Pinning turns the out and in references into raw addresses; the callee writes the
            // interface pointer through ppvObject2.
            fixed (void** ppvObject2 = &ppvObject)
            fixed (global::System.Guid* riid2 = &riid)
            {
                return QueryInterface(riid2, ppvObject2);
            }
        }
        
        /// <include file='Apis.Com.StructuredStorage.xml' path='doc/member[@name="IEnumSTATSTG.Next(uint,STATSTG*,uint*)"]/*' />
        internal unsafe global::Windows.Win32.Foundation.HRESULT Next(global::System.Span<global::Windows.Win32.System.Com.STATSTG> rgelt, uint* pceltFetched)
        {
            // For an empty span the pinnable reference is null, so the native call receives a null
            // array with a count of 0.
            fixed (global::Windows.Win32.System.Com.STATSTG* rgelt2 = &rgelt.GetPinnableReference())
            {
                // The element count comes from the span. A span of 10 passes celt 10, and the
                // enumerator reports how many it filled through pceltFetched.
                return Next((uint)rgelt.Length, rgelt2, pceltFetched);
            }
        }
        
        internal unsafe global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            // Reads the GuidAttribute of T to build the IID, so T must carry the interface's GUID.
            var riid = typeof(T).GUID;
            void* pv;
            var hr = this.QueryInterface(&riid, &pv);
            if (hr.Succeeded)
            {
                ppv = (T*)pv;
            }
            else
            {
                // Clearing ppv on failure keeps callers from using whatever the native call left
                // in pv.
                ppv = null;
            }
            
            return hr;
        }
        #endregion
        
        #region Interfaces
        /// <summary>
        /// Declares methods after IUnknown's three in vtable order. PreserveSig returns the HRESULT
        /// instead of turning failures into exceptions.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImport]
        [global::System.Runtime.InteropServices.GuidAttribute("0000000D-0000-0000-C000-000000000046")]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT Next(uint celt, global::Windows.Win32.System.Com.STATSTG* rgelt, [global::System.Runtime.InteropServices.Optional] uint* pceltFetched);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            global::Windows.Win32.Foundation.HRESULT Skip(uint celt);
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            global::Windows.Win32.Foundation.HRESULT Reset();
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT Clone(global::Windows.Win32.System.Com.StructuredStorage.IEnumSTATSTG** ppenum);
        }
        #endregion
        
        #region Fields
        /// <summary>
        /// Holds the same value as the GuidAttribute, built from numeric parts so no string parsing
        /// is needed.
        /// </summary>
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0x0000000D, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);
        #endregion
        
        #region Vtbl
        /// <summary>
        /// Field order must match the native vtable: IUnknown slots first, then Next, Skip, Reset
        /// and Clone. Reordering them would call the wrong native function.
        /// </summary>
        internal struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, uint> AddRef_2;
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, uint> Release_3;
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, uint, global::Windows.Win32.System.Com.STATSTG*, uint*, global::Windows.Win32.Foundation.HRESULT> Next_4;
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, uint, global::Windows.Win32.Foundation.HRESULT> Skip_5;
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, global::Windows.Win32.Foundation.HRESULT> Reset_6;
            internal unsafe delegate* unmanaged[Stdcall]<IEnumSTATSTG*, IEnumSTATSTG**, global::Windows.Win32.Foundation.HRESULT> Clone_7;
        }
        #endregion
    }
}
