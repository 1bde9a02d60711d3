// Hand-written in the form CsWin32 emits: the vtable calls the shipped IStorage.cs forwards to.
using System;
using System.Runtime.CompilerServices;
using Windows.Win32.Foundation;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace Windows.Win32.System.Com.StructuredStorage;

internal unsafe partial struct IStorage
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, Guid*, void**, HRESULT>)lpVtbl[0])((IStorage*)Unsafe.AsPointer(ref this), riid, ppvObject);
    }

    internal HRESULT CreateStream(PCWSTR pwcsName, STGM grfMode, uint reserved1, uint reserved2, IStream** ppstm)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, STGM, uint, uint, IStream**, HRESULT>)lpVtbl[3])((IStorage*)Unsafe.AsPointer(ref this), pwcsName, grfMode, reserved1, reserved2, ppstm);
    }

    internal HRESULT OpenStream(PCWSTR pwcsName, void* reserved1, STGM grfMode, uint reserved2, IStream** ppstm)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, void*, STGM, uint, IStream**, HRESULT>)lpVtbl[4])((IStorage*)Unsafe.AsPointer(ref this), pwcsName, reserved1, grfMode, reserved2, ppstm);
    }

    internal HRESULT CreateStorage(PCWSTR pwcsName, STGM grfMode, uint reserved1, uint reserved2, IStorage** ppstg)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, STGM, uint, uint, IStorage**, HRESULT>)lpVtbl[5])((IStorage*)Unsafe.AsPointer(ref this), pwcsName, grfMode, reserved1, reserved2, ppstg);
    }

    internal HRESULT OpenStorage(PCWSTR pwcsName, IStorage* pstgPriority, STGM grfMode, ushort** snbExclude, uint reserved, IStorage** ppstg)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, IStorage*, STGM, ushort**, uint, IStorage**, HRESULT>)lpVtbl[6])((IStorage*)Unsafe.AsPointer(ref this), pwcsName, pstgPriority, grfMode, snbExclude, reserved, ppstg);
    }

    internal HRESULT CopyTo(uint ciidExclude, Guid* rgiidExclude, ushort** snbExclude, IStorage* pstgDest)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, uint, Guid*, ushort**, IStorage*, HRESULT>)lpVtbl[7])((IStorage*)Unsafe.AsPointer(ref this), ciidExclude, rgiidExclude, snbExclude, pstgDest);
    }

    internal HRESULT MoveElementTo(PCWSTR pwcsName, IStorage* pstgDest, PCWSTR pwcsNewName, uint grfFlags)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, IStorage*, PCWSTR, uint, HRESULT>)lpVtbl[8])((IStorage*)Unsafe.AsPointer(ref this), pwcsName, pstgDest, pwcsNewName, grfFlags);
    }

    internal HRESULT EnumElements(uint reserved1, void* reserved2, uint reserved3, IEnumSTATSTG** ppenum)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, uint, void*, uint, IEnumSTATSTG**, HRESULT>)lpVtbl[11])((IStorage*)Unsafe.AsPointer(ref this), reserved1, reserved2, reserved3, ppenum);
    }

    internal HRESULT DestroyElement(PCWSTR pwcsName)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, HRESULT>)lpVtbl[12])((IStorage*)Unsafe.AsPointer(ref this), pwcsName);
    }

    internal HRESULT RenameElement(PCWSTR pwcsOldName, PCWSTR pwcsNewName)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, PCWSTR, HRESULT>)lpVtbl[13])((IStorage*)Unsafe.AsPointer(ref this), pwcsOldName, pwcsNewName);
    }

    internal HRESULT SetElementTimes(PCWSTR pwcsName, FILETIME* pctime, FILETIME* patime, FILETIME* pmtime)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, PCWSTR, FILETIME*, FILETIME*, FILETIME*, HRESULT>)lpVtbl[14])((IStorage*)Unsafe.AsPointer(ref this), pwcsName, pctime, patime, pmtime);
    }

    internal HRESULT SetClass(Guid* clsid)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, Guid*, HRESULT>)lpVtbl[15])((IStorage*)Unsafe.AsPointer(ref this), clsid);
    }

    internal HRESULT Stat(STATSTG* pstatstg, uint grfStatFlag)
    {
        return ((delegate* unmanaged[Stdcall]<IStorage*, STATSTG*, uint, HRESULT>)lpVtbl[17])((IStorage*)Unsafe.AsPointer(ref this), pstatstg, grfStatFlag);
    }
}
