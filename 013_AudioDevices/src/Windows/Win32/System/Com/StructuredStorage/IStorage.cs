/*
 * Exposes the COM structured-storage interface as an unmanaged struct whose only field is the
 * vtable pointer, so an IStorage* can point straight at a native object. Convenience overloads pin
 * strings, GUIDs, spans and FILETIME arguments with fixed and forward to the pointer-taking
 * overloads of the same name; each pin lasts only for that native call. The nested Interface
 * declares the same methods for the runtime's built-in COM interop, and Vtbl lays out the
 * function-pointer slots in native order, starting with the three IUnknown slots.
 * QueryInterface<T> derives the requested IID from the Guid of T.
 */
#pragma warning disable CS0108, CS0114, CS0162, CS0219, CS0628, CS1573, CS1584, CS1591, CS1658, CA1069, CA1416, CA1707

using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com.StructuredStorage;

[Guid("0000000B-0000-0000-C000-000000000046")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IStorage
{
    /// <summary>
    /// Must remain the first and only field, because a native COM object begins with its vtable
    /// pointer; Vtbl gives the slot order.
    /// </summary>
    private void** lpVtbl;

    /// <summary>
    /// The same IID as the struct's Guid attribute, written out as its component fields.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x0000000b, 0x0000, 0x0000, 0xc0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

    /// <summary>
    /// OverloadResolutionPriority(1) makes the compiler prefer this managed-argument overload when
    /// a call could bind to either form.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        // Pinning the out parameter and the GUID gives the native call stable addresses, and the
        // pointer written through pppvObject lands directly in ppvObject.
        fixed (void** pppvObject = &ppvObject)
        fixed (Guid* priid = &riid)
        {
            return QueryInterface(priid, pppvObject);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT CreateStream(string pwcsName, STGM grfMode, uint reserved1, uint reserved2, IStream** ppstm)
    {
        // Pinning a string yields a pointer to its null-terminated characters, which passes as a
        // PCWSTR; a null string pins to a null pointer.
        fixed (char* ppwcsName = pwcsName)
        {
            return CreateStream(ppwcsName, grfMode, reserved1, reserved2, ppstm);
        }
    }

    internal HRESULT OpenStream(string pwcsName, STGM grfMode, uint reserved2, IStream** ppstm)
    {
        fixed (char* ppwcsName = pwcsName)
        {
            // Passes null for reserved1, which the interface marks optional.
            return OpenStream(ppwcsName, null, grfMode, reserved2, ppstm);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT CreateStorage(string pwcsName, STGM grfMode, uint reserved1, uint reserved2, IStorage** ppstg)
    {
        fixed (char* ppwcsName = pwcsName)
        {
            return CreateStorage(ppwcsName, grfMode, reserved1, reserved2, ppstg);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT OpenStorage(string pwcsName, IStorage* pstgPriority, STGM grfMode, in ushort* snbExclude, uint reserved, IStorage** ppstg)
    {
        // snbExclude is itself a pointer passed by in reference; pinning its address produces the
        // ushort** the native method expects.
        fixed (ushort** psnbExclude = &snbExclude)
        fixed (char* ppwcsName = pwcsName)
        {
            return OpenStorage(ppwcsName, pstgPriority, grfMode, psnbExclude, reserved, ppstg);
        }
    }

    internal HRESULT CopyTo(ReadOnlySpan<Guid> rgiidExclude, ushort** snbExclude, IStorage* pstgDest)
    {
        // GetPinnableReference on an empty span gives a null reference, so an empty exclusion list
        // goes out as count 0 with a null pointer.
        fixed (Guid* prgiidExclude = &rgiidExclude.GetPinnableReference())
        {
            return CopyTo((uint)rgiidExclude.Length, prgiidExclude, snbExclude, pstgDest);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT MoveElementTo(string pwcsName, IStorage* pstgDest, string pwcsNewName, uint grfFlags)
    {
        // Both names are pinned in one nested fixed block, so both stay pinned for the whole call.
        fixed (char* ppwcsNewName = pwcsNewName)
        fixed (char* ppwcsName = pwcsName)
        {
            return MoveElementTo(ppwcsName, pstgDest, ppwcsNewName, grfFlags);
        }
    }

    internal HRESULT EnumElements(IEnumSTATSTG** ppenum)
    {
        // Fills the three reserved arguments with 0, null and 0.
        return EnumElements(0, null, 0, ppenum);
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT DestroyElement(string pwcsName)
    {
        fixed (char* ppwcsName = pwcsName)
        {
            return DestroyElement(ppwcsName);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT RenameElement(string pwcsOldName, string pwcsNewName)
    {
        fixed (char* ppwcsNewName = pwcsNewName)
        fixed (char* ppwcsOldName = pwcsOldName)
        {
            return RenameElement(ppwcsOldName, ppwcsNewName);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT SetElementTimes(string pwcsName, in global::System.Runtime.InteropServices.ComTypes.FILETIME pctime, in global::System.Runtime.InteropServices.ComTypes.FILETIME patime, in global::System.Runtime.InteropServices.ComTypes.FILETIME pmtime)
    {
        // All three times arrive by reference and are pinned, so the native method receives their
        // addresses, not copies.
        fixed (global::System.Runtime.InteropServices.ComTypes.FILETIME* ppmtime = &pmtime)
        fixed (global::System.Runtime.InteropServices.ComTypes.FILETIME* ppatime = &patime)
        fixed (global::System.Runtime.InteropServices.ComTypes.FILETIME* ppctime = &pctime)
        fixed (char* ppwcsName = pwcsName)
        {
            return SetElementTimes(ppwcsName, ppctime, ppatime, ppmtime);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT SetClass(in Guid clsid)
    {
        fixed (Guid* pclsid = &clsid)
        {
            return SetClass(pclsid);
        }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    internal HRESULT Stat(out STATSTG pstatstg, uint grfStatFlag)
    {
        fixed (STATSTG* ppstatstg = &pstatstg)
        {
            return Stat(ppstatstg, grfStatFlag);
        }
    }

    /// <summary>
    /// Example: QueryInterface&lt;IStream&gt; asks for the IID from typeof(IStream).GUID and, on
    /// success, casts the returned pointer to IStream*. On failure ppv is set to null, and the
    /// HRESULT is returned unchanged either way.
    /// </summary>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        Guid iid = typeof(T).GUID;
        void* comPointer;
        var result = QueryInterface(&iid, &comPointer);
        ppv = result.Succeeded ? (T*)comPointer : null;
        return result;
    }

    /// <summary>
    /// ComImport with InterfaceIsIUnknown lets the runtime call a native object through this
    /// declaration, and PreserveSig keeps each HRESULT as a return value instead of an exception.
    /// The methods are declared in vtable order after the IUnknown slots, which that call path
    /// depends on.
    /// </summary>
    [ComImport]
    [Guid("0000000B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        HRESULT CreateStream(PCWSTR pwcsName, STGM grfMode, uint reserved1, uint reserved2, IStream** ppstm);

        [PreserveSig]
        HRESULT OpenStream(PCWSTR pwcsName, [global::System.Runtime.InteropServices.Optional] void* reserved1, STGM grfMode, uint reserved2, IStream** ppstm);

        [PreserveSig]
        HRESULT CreateStorage(PCWSTR pwcsName, STGM grfMode, uint reserved1, uint reserved2, IStorage** ppstg);

        [PreserveSig]
        HRESULT OpenStorage(PCWSTR pwcsName, IStorage* pstgPriority, STGM grfMode, ushort** snbExclude, uint reserved, IStorage** ppstg);

        [PreserveSig]
        HRESULT CopyTo(uint ciidExclude, [global::System.Runtime.InteropServices.Optional] Guid* rgiidExclude, [global::System.Runtime.InteropServices.Optional] ushort** snbExclude, IStorage* pstgDest);

        [PreserveSig]
        HRESULT MoveElementTo(PCWSTR pwcsName, IStorage* pstgDest, PCWSTR pwcsNewName, uint grfFlags);

        [PreserveSig]
        HRESULT Commit(uint grfCommitFlags);

        [PreserveSig]
        HRESULT Revert();

        [PreserveSig]
        HRESULT EnumElements(uint reserved1, [global::System.Runtime.InteropServices.Optional] void* reserved2, uint reserved3, IEnumSTATSTG** ppenum);

        [PreserveSig]
        HRESULT DestroyElement(PCWSTR pwcsName);

        [PreserveSig]
        HRESULT RenameElement(PCWSTR pwcsOldName, PCWSTR pwcsNewName);

        [PreserveSig]
        HRESULT SetElementTimes(PCWSTR pwcsName, global::System.Runtime.InteropServices.ComTypes.FILETIME* pctime, global::System.Runtime.InteropServices.ComTypes.FILETIME* patime, global::System.Runtime.InteropServices.ComTypes.FILETIME* pmtime);

        [PreserveSig]
        HRESULT SetClass(Guid* clsid);

        [PreserveSig]
        HRESULT SetStateBits(uint grfStateBits, uint grfMask);

        [PreserveSig]
        HRESULT Stat(STATSTG* pstatstg, uint grfStatFlag);
    }

    /// <summary>
    /// Field order must match the native vtable exactly, and unmanaged[Stdcall] fixes the calling
    /// convention of each slot; the numeric suffix of each name is its one-based slot position.
    /// </summary>
    internal struct Vtbl
    {
        /// <summary>
        /// The first three slots belong to IUnknown and come before every storage method.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IStorage*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IStorage*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IStorage*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, STGM, uint, uint, IStream**, HRESULT> CreateStream_4;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, void*, STGM, uint, IStream**, HRESULT> OpenStream_5;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, STGM, uint, uint, IStorage**, HRESULT> CreateStorage_6;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, IStorage*, STGM, ushort**, uint, IStorage**, HRESULT> OpenStorage_7;

        internal delegate* unmanaged[Stdcall]<IStorage*, uint, Guid*, ushort**, IStorage*, HRESULT> CopyTo_8;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, IStorage*, PCWSTR, uint, HRESULT> MoveElementTo_9;

        internal delegate* unmanaged[Stdcall]<IStorage*, uint, HRESULT> Commit_10;

        internal delegate* unmanaged[Stdcall]<IStorage*, HRESULT> Revert_11;

        internal delegate* unmanaged[Stdcall]<IStorage*, uint, void*, uint, IEnumSTATSTG**, HRESULT> EnumElements_12;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, HRESULT> DestroyElement_13;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, PCWSTR, HRESULT> RenameElement_14;

        internal delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, global::System.Runtime.InteropServices.ComTypes.FILETIME*, global::System.Runtime.InteropServices.ComTypes.FILETIME*, global::System.Runtime.InteropServices.ComTypes.FILETIME*, HRESULT> SetElementTimes_15;

        internal delegate* unmanaged[Stdcall]<IStorage*, Guid*, HRESULT> SetClass_16;

        internal delegate* unmanaged[Stdcall]<IStorage*, uint, uint, HRESULT> SetStateBits_17;

        /// <summary>
        /// Stat_18 is the last slot, so Vtbl has 18 entries in all.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<IStorage*, STATSTG*, uint, HRESULT> Stat_18;
    }
}
