/*
 * Presents a native Media Foundation stream descriptor object to C# as a struct over the object's
 * function-table pointer. Most methods take C#-friendly arguments (in and out references, spans,
 * strings), pin them with fixed, and forward the raw pointers to the same-named pointer overload,
 * returning that call's HRESULT as is instead of throwing. The nested Vtbl struct lists the native
 * function slots in order, and the nested Interface declares the same methods for runtime COM
 * interop. Both must keep the native slot order. QueryInterface<T> adds a typed lookup that takes
 * the interface identifier from T.
 */
#pragma warning disable CS0169

using System;
using Windows.Win32.Foundation;

namespace Windows.Win32.Media.MediaFoundation
{
  [global::System.Runtime.InteropServices.GuidAttribute("56C03D9C-9DBB-45F5-AB4B-D80F47C05938")]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
  internal unsafe partial struct IMFStreamDescriptor
  {
    /// <summary>
    /// The struct's single field, placed first so that an IMFStreamDescriptor* can be used directly
    /// as the native interface pointer. The first word of that object addresses the function table
    /// laid out as Vtbl, so adding a field before this one would break every call.
    /// </summary>
    private void** lpVtbl;

    /// <summary>
    /// Priority 1 makes the compiler choose this reference-based wrapper over another candidate
    /// when a call could bind to both. Callers can therefore pass plain variables without writing
    /// pointer code.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
      // fixed pins each variable for the duration of the block, so the native callee gets an
      // address the garbage collector cannot move mid-call. The same pattern is used in every
      // wrapper below.
      fixed (Guid* riidLocal = &riid)
      fixed (void** ppvObjectLocal = &ppvObject)
      {
        return this.QueryInterface(riidLocal, ppvObjectLocal);
      }
    }

    /// <summary>
    /// Only the key needs pinning. pValue stays a raw pointer, so the caller chooses where the
    /// PROPVARIANT lives, and the Interface declaration marks it optional.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetItem(in Guid guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      {
        return this.GetItem(guidKeyLocal, pValue);
      }
    }

    /// <summary>
    /// Pinning the out variable lets the native call write the attribute type straight into the
    /// caller's variable through its address.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetItemType(in Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (MF_ATTRIBUTE_TYPE* pTypeLocal = &pType)
      {
        return this.GetItemType(guidKeyLocal, pTypeLocal);
      }
    }

    /// <summary>
    /// The value is passed by in reference and pinned rather than copied into a pointer. The result
    /// is a Win32 BOOL, a 32-bit value rather than a C# bool, so test it with the BOOL type's own
    /// conversions.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT CompareItem(in Guid guidKey, in Windows.Win32.System.Com.StructuredStorage.PROPVARIANT Value, out BOOL pbResult)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* valueLocal = &Value)
      fixed (BOOL* pbResultLocal = &pbResult)
      {
        return this.CompareItem(guidKeyLocal, valueLocal, pbResultLocal);
      }
    }

    /// <summary>
    /// pTheirs is already a pointer and MatchType is passed by value, so only the result variable
    /// needs pinning here.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out BOOL pbResult)
    {
      fixed (BOOL* pbResultLocal = &pbResult)
      {
        return this.Compare(pTheirs, MatchType, pbResultLocal);
      }
    }

    /// <summary>
    /// Typed getter pattern shared by GetUINT32, GetUINT64, GetDouble and GetGUID: the key GUID and
    /// the output variable are both pinned, and the native method fills the output through its
    /// address.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetUINT32(in Guid guidKey, out uint punValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (uint* punValueLocal = &punValue)
      {
        return this.GetUINT32(guidKeyLocal, punValueLocal);
      }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetUINT64(in Guid guidKey, out ulong punValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (ulong* punValueLocal = &punValue)
      {
        return this.GetUINT64(guidKeyLocal, punValueLocal);
      }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetDouble(in Guid guidKey, out double pfValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (double* pfValueLocal = &pfValue)
      {
        return this.GetDouble(guidKeyLocal, pfValueLocal);
      }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetGUID(in Guid guidKey, out Guid pguidValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (Guid* pguidValueLocal = &pguidValue)
      {
        return this.GetGUID(guidKeyLocal, pguidValueLocal);
      }
    }

    /// <summary>
    /// Reports a string attribute's length in characters. This lets a caller size the span it later
    /// hands to GetString.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetStringLength(in Guid guidKey, out uint pcchLength)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (uint* pcchLengthLocal = &pcchLength)
      {
        return this.GetStringLength(guidKeyLocal, pcchLengthLocal);
      }
    }

    /// <summary>
    /// The buffer size sent to the native method is the span's length in chars, not bytes. For
    /// example, a 64-char span sends cchBufSize 64. pcchLength stays a raw pointer that the
    /// Interface declaration marks optional.
    /// </summary>
    internal HRESULT GetString(in Guid guidKey, Span<char> pwszValue, uint* pcchLength)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (char* pwszValueLocal = &pwszValue.GetPinnableReference())
      {
        // The PWSTR cast only wraps the char pointer. Casting Length to uint cannot overflow
        // because span lengths are never negative.
        return this.GetString(guidKeyLocal, (PWSTR)pwszValueLocal, (uint)pwszValue.Length, pcchLength);
      }
    }

    /// <summary>
    /// The caller supplies no buffer here. The native side writes both a string pointer and its
    /// length into the two pinned out variables.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetAllocatedString(in Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (PWSTR* ppwszValueLocal = &ppwszValue)
      fixed (uint* pcchLengthLocal = &pcchLength)
      {
        return this.GetAllocatedString(guidKeyLocal, ppwszValueLocal, pcchLengthLocal);
      }
    }

    /// <summary>
    /// Reports a blob attribute's size in bytes, which a caller can use to size the span passed to
    /// GetBlob.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetBlobSize(in Guid guidKey, out uint pcbBlobSize)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (uint* pcbBlobSizeLocal = &pcbBlobSize)
      {
        return this.GetBlobSize(guidKeyLocal, pcbBlobSizeLocal);
      }
    }

    /// <summary>
    /// Like GetString, but cbBufSize is the span length in bytes. A 16-byte span sends 16, and an
    /// empty span sends a null pointer with size 0.
    /// </summary>
    internal HRESULT GetBlob(in Guid guidKey, Span<byte> pBuf, uint* pcbBlobSize)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (byte* pBufLocal = &pBuf.GetPinnableReference())
      {
        return this.GetBlob(guidKeyLocal, pBufLocal, (uint)pBuf.Length, pcbBlobSize);
      }
    }

    /// <summary>
    /// ppBuf is passed through as a raw byte**, so only the key and the size variable are pinned.
    /// The native side writes the buffer pointer through ppBuf itself.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetAllocatedBlob(in Guid guidKey, byte** ppBuf, out uint pcbSize)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (uint* pcbSizeLocal = &pcbSize)
      {
        return this.GetAllocatedBlob(guidKeyLocal, ppBuf, pcbSizeLocal);
      }
    }

    /// <summary>
    /// riid names the interface wanted from the object stored under guidKey. The native call writes
    /// that interface pointer into ppv through its pinned address.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetUnknown(in Guid guidKey, in Guid riid, out void* ppv)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (Guid* riidLocal = &riid)
      fixed (void** ppvLocal = &ppv)
      {
        return this.GetUnknown(guidKeyLocal, riidLocal, ppvLocal);
      }
    }

    /// <summary>
    /// Both the key and the PROPVARIANT are pinned and passed by address. The wrapper itself never
    /// copies or alters the value.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetItem(in Guid guidKey, in Windows.Win32.System.Com.StructuredStorage.PROPVARIANT Value)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* valueLocal = &Value)
      {
        return this.SetItem(guidKeyLocal, valueLocal);
      }
    }

    /// <summary>
    /// Removes the attribute under guidKey; only the key needs pinning.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT DeleteItem(in Guid guidKey)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      {
        return this.DeleteItem(guidKeyLocal);
      }
    }

    /// <summary>
    /// Setters that take a number (SetUINT32, SetUINT64, SetDouble) pass the value by value, so
    /// only the key is pinned.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetUINT32(in Guid guidKey, uint unValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      {
        return this.SetUINT32(guidKeyLocal, unValue);
      }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetUINT64(in Guid guidKey, ulong unValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      {
        return this.SetUINT64(guidKeyLocal, unValue);
      }
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetDouble(in Guid guidKey, double fValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      {
        return this.SetDouble(guidKeyLocal, fValue);
      }
    }

    /// <summary>
    /// Both GUIDs are passed by address, so both are pinned.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetGUID(in Guid guidKey, in Guid guidValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (Guid* guidValueLocal = &guidValue)
      {
        return this.SetGUID(guidKeyLocal, guidValueLocal);
      }
    }

    /// <summary>
    /// fixed on a string gives a pointer to its first char, and .NET strings keep a terminating
    /// null char in memory, so the PCWSTR reads a properly ended string. A null string pins to a
    /// null pointer.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetString(in Guid guidKey, string wszValue)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (char* wszValueLocal = wszValue)
      {
        return this.SetString(guidKeyLocal, (PCWSTR)wszValueLocal);
      }
    }

    /// <summary>
    /// The byte count comes from the span length. An empty ReadOnlySpan pins to a null pointer and
    /// sends cbBufSize 0.
    /// </summary>
    internal HRESULT SetBlob(in Guid guidKey, ReadOnlySpan<byte> pBuf)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      fixed (byte* pBufLocal = &pBuf.GetPinnableReference())
      {
        return this.SetBlob(guidKeyLocal, pBufLocal, (uint)pBuf.Length);
      }
    }

    /// <summary>
    /// The IUnknown pointer is handed over unchanged. This wrapper does no AddRef or Release of its
    /// own.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetUnknown(in Guid guidKey, Windows.Win32.System.Com.IUnknown* pUnknown)
    {
      fixed (Guid* guidKeyLocal = &guidKey)
      {
        return this.SetUnknown(guidKeyLocal, pUnknown);
      }
    }

    /// <summary>
    /// Reports how many attributes the object holds, through a pinned out variable.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetCount(out uint pcItems)
    {
      fixed (uint* pcItemsLocal = &pcItems)
      {
        return this.GetCount(pcItemsLocal);
      }
    }

    /// <summary>
    /// unIndex is forwarded unchecked, so this wrapper does no range test against GetCount. The key
    /// is written into the pinned pguidKey, and pValue stays a raw pointer.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetItemByIndex(uint unIndex, out Guid pguidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue)
    {
      fixed (Guid* pguidKeyLocal = &pguidKey)
      {
        return this.GetItemByIndex(unIndex, pguidKeyLocal, pValue);
      }
    }

    /// <summary>
    /// Reads the stream's numeric identifier into the caller's variable through a pinned pointer.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetStreamIdentifier(out uint pdwStreamIdentifier)
    {
      fixed (uint* pdwStreamIdentifierLocal = &pdwStreamIdentifier)
      {
        return this.GetStreamIdentifier(pdwStreamIdentifierLocal);
      }
    }

    /// <summary>
    /// Typed lookup. T's GUID comes from typeof(T).GUID, so T should be a struct carrying a
    /// GuidAttribute, as this struct does.
    /// </summary>
    internal HRESULT QueryInterface<T>(out T* ppv)
      where T : unmanaged
    {
      Guid iid = typeof(T).GUID;
      // Receives the raw interface pointer from the native call. It is read only after the HRESULT
      // shows success.
      void* pv;
      HRESULT hr = this.QueryInterface(&iid, &pv);
      // Cast only on success, so a failed lookup never hands back whatever pv happened to hold.
      if (hr.Succeeded)
      {
        ppv = (T*)pv;
      }
      else
      {
        // Failure leaves ppv null, giving callers a pointer they can test alongside the returned
        // HRESULT.
        ppv = null;
      }

      return hr;
    }

    /// <summary>
    /// Holds the same identifier as the GuidAttribute on this struct, in numeric form. It is static
    /// readonly, so it is built once and shared.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x56C03D9Cu, 0x9DBB, 0x45F5, 0xAB, 0x4B, 0xD8, 0x0F, 0x47, 0xC0, 0x59, 0x38);

    /// <summary>
    /// Declaration used by runtime COM interop. With InterfaceIsIUnknown, the runtime builds slots
    /// only from members declared here after the IUnknown methods, so the attribute methods are
    /// repeated in native order rather than inherited for layout.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.GuidAttribute("56C03D9C-9DBB-45F5-AB4B-D80F47C05938")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IMFAttributes.Interface
    {
      /// <summary>
      /// PreserveSig makes every method here return the raw HRESULT instead of converting a failure
      /// into an exception. The Optional attribute on pValue marks that pointer as optional.
      /// </summary>
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetItem(
        Guid* guidKey,
        [global::System.Runtime.InteropServices.Optional]
        Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetItemType(
        Guid* guidKey,
        MF_ATTRIBUTE_TYPE* pType);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT CompareItem(
        Guid* guidKey,
        Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value,
        global::Windows.Win32.Foundation.BOOL* pbResult);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT Compare(
        [global::System.Runtime.InteropServices.Optional]
        IMFAttributes* pTheirs,
        MF_ATTRIBUTES_MATCH_TYPE MatchType,
        global::Windows.Win32.Foundation.BOOL* pbResult);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetUINT32(
        Guid* guidKey,
        uint* punValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetUINT64(
        Guid* guidKey,
        ulong* punValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetDouble(
        Guid* guidKey,
        double* pfValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetGUID(
        Guid* guidKey,
        Guid* pguidValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetStringLength(
        Guid* guidKey,
        uint* pcchLength);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetString(
        Guid* guidKey,
        global::Windows.Win32.Foundation.PWSTR pwszValue,
        uint cchBufSize,
        [global::System.Runtime.InteropServices.Optional]
        uint* pcchLength);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetAllocatedString(
        Guid* guidKey,
        global::Windows.Win32.Foundation.PWSTR* ppwszValue,
        uint* pcchLength);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetBlobSize(
        Guid* guidKey,
        uint* pcbBlobSize);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetBlob(
        Guid* guidKey,
        byte* pBuf,
        uint cbBufSize,
        [global::System.Runtime.InteropServices.Optional]
        uint* pcbBlobSize);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetAllocatedBlob(
        Guid* guidKey,
        byte** ppBuf,
        uint* pcbSize);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetUnknown(
        Guid* guidKey,
        Guid* riid,
        void** ppv);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetItem(
        Guid* guidKey,
        Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT DeleteItem(
        Guid* guidKey);

      /// <summary>
      /// Takes no arguments beyond the object itself and reports only an HRESULT.
      /// </summary>
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT DeleteAllItems();

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetUINT32(
        Guid* guidKey,
        uint unValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetUINT64(
        Guid* guidKey,
        ulong unValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetDouble(
        Guid* guidKey,
        double fValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetGUID(
        Guid* guidKey,
        Guid* guidValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetString(
        Guid* guidKey,
        global::Windows.Win32.Foundation.PCWSTR wszValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetBlob(
        Guid* guidKey,
        byte* pBuf,
        uint cbBufSize);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT SetUnknown(
        Guid* guidKey,
        Windows.Win32.System.Com.IUnknown* pUnknown);

      /// <summary>
      /// LockStore and UnlockStore keep their slots here even though no wrapper above calls them.
      /// </summary>
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT LockStore();

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT UnlockStore();

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetCount(
        uint* pcItems);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetItemByIndex(
        uint unIndex,
        Guid* pguidKey,
        [global::System.Runtime.InteropServices.Optional]
        Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue);

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT CopyAllItems(
        IMFAttributes* pDest);

      /// <summary>
      /// The two members after the redeclared attribute methods belong to the stream descriptor
      /// itself, and their order here must match Vtbl slots 34 and 35.
      /// </summary>
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetStreamIdentifier(
        uint* pdwStreamIdentifier);

      /// <summary>
      /// The native call writes an IMFMediaTypeHandler pointer through the double pointer the
      /// caller provides.
      /// </summary>
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
      HRESULT GetMediaTypeHandler(
        IMFMediaTypeHandler** ppMediaTypeHandler);
    }

    /// <summary>
    /// Native function table layout. Each field is a Stdcall unmanaged function pointer whose first
    /// argument is the object pointer. Inserting or reordering a field shifts every later slot, so
    /// calls would then reach the wrong native function.
    /// </summary>
    internal struct Vtbl
    {
      /// <summary>
      /// Slots 1 to 3 are the IUnknown methods QueryInterface, AddRef and Release, which every COM
      /// function table starts with.
      /// </summary>
      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, void**, HRESULT> QueryInterface_1;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, uint> AddRef_2;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, uint> Release_3;

      /// <summary>
      /// The attribute-store slots start here and run through CopyAllItems_33, in the same order as
      /// the Interface declaration.
      /// </summary>
      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> GetItem_4;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, MF_ATTRIBUTE_TYPE*, HRESULT> GetItemType_5;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, global::Windows.Win32.Foundation.BOOL*, HRESULT> CompareItem_6;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, IMFAttributes*, MF_ATTRIBUTES_MATCH_TYPE, global::Windows.Win32.Foundation.BOOL*, HRESULT> Compare_7;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, uint*, HRESULT> GetUINT32_8;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, ulong*, HRESULT> GetUINT64_9;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, double*, HRESULT> GetDouble_10;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Guid*, HRESULT> GetGUID_11;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, uint*, HRESULT> GetStringLength_12;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, global::Windows.Win32.Foundation.PWSTR, uint, uint*, HRESULT> GetString_13;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, global::Windows.Win32.Foundation.PWSTR*, uint*, HRESULT> GetAllocatedString_14;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, uint*, HRESULT> GetBlobSize_15;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, byte*, uint, uint*, HRESULT> GetBlob_16;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, byte**, uint*, HRESULT> GetAllocatedBlob_17;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Guid*, void**, HRESULT> GetUnknown_18;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> SetItem_19;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, HRESULT> DeleteItem_20;

      /// <summary>
      /// Like LockStore_29, UnlockStore_30 and CopyAllItems_33, this slot is reserved in the table
      /// even though no wrapper above calls it.
      /// </summary>
      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, HRESULT> DeleteAllItems_21;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, uint, HRESULT> SetUINT32_22;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, ulong, HRESULT> SetUINT64_23;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, double, HRESULT> SetDouble_24;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Guid*, HRESULT> SetGUID_25;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, global::Windows.Win32.Foundation.PCWSTR, HRESULT> SetString_26;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, byte*, uint, HRESULT> SetBlob_27;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, Guid*, Windows.Win32.System.Com.IUnknown*, HRESULT> SetUnknown_28;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, HRESULT> LockStore_29;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, HRESULT> UnlockStore_30;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, uint*, HRESULT> GetCount_31;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, uint, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> GetItemByIndex_32;

      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, IMFAttributes*, HRESULT> CopyAllItems_33;

      /// <summary>
      /// The first slot added beyond the attribute store. It writes the stream identifier through
      /// the uint pointer.
      /// </summary>
      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, uint*, HRESULT> GetStreamIdentifier_34;

      /// <summary>
      /// The last slot in the table. It hands back the media type handler through the double
      /// pointer.
      /// </summary>
      internal delegate* unmanaged[Stdcall]<IMFStreamDescriptor*, IMFMediaTypeHandler**, HRESULT> GetMediaTypeHandler_35;
    }
  }
}
