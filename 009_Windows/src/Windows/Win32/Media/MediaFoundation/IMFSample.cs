/*
 * Wraps a native Media Foundation sample object that is always reached through a pointer to this
 * struct, whose single field points at the object's table of function pointers. The methods taking
 * in, out, span and string arguments pin them with fixed and forward the raw addresses to
 * same-named pointer overloads, so native code reads and writes the caller's own variables for the
 * length of one call. QueryInterface<T> asks the object for another interface chosen by a type
 * argument. The nested Interface and Vtbl types describe the same method table twice, once for
 * runtime COM interop and once as unmanaged function pointers, and both must keep the native slot
 * order.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Com.StructuredStorage;
namespace Windows.Win32.Media.MediaFoundation;
/// <inheritdoc cref="IMFSample" />
[global::System.Runtime.InteropServices.Guid("C40A00F2-B93A-4D80-AE8C-5A1C634F58E4")]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IMFSample
{
    /// <summary>
    /// The only field, so a pointer to this struct is a pointer to the native object, whose first
    /// word is this table address. Adding a field before it or changing the layout would make every
    /// slot lookup read the wrong memory. Entries follow the order of the Vtbl fields below.
    /// </summary>
    private void** lpVtbl;
    /// <inheritdoc cref="IUnknown.QueryInterface(Guid*, void**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        // OverloadResolutionPriority(1) makes the compiler pick this ref-based overload over the
        // pointer one when a call could bind to both. Pinning the out variable lets the native
        // call store the interface pointer straight into it, and under COM rules the caller then
        // holds a reference it must release.
        fixed (void** ppvObject2 = &ppvObject)
        {
            // An in argument may be a field of a heap object, so it is pinned as well. The pin
            // lasts only inside these blocks, so neither address may be kept by the native side
            // after the call returns.
            fixed (Guid* riid2 = &riid)
            {
                return QueryInterface(riid2, ppvObject2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetItem(Guid*, PROPVARIANT*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetItem(in Guid guidKey, PROPVARIANT* pValue)
    {
        // pValue passes through as a raw pointer without pinning. The interface marks it optional,
        // so null is a permitted value, and the caller owns any PROPVARIANT written there.
        fixed (Guid* guidKey2 = &guidKey)
        {
            return GetItem(guidKey2, pValue);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetItemType(Guid*, MF_ATTRIBUTE_TYPE*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetItemType(in Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
    {
        // The pins nest so that pType and guidKey both stay fixed until the forwarded call
        // returns. Unlike QueryInterface<T>, this wrapper does not reset the out value when the
        // HRESULT reports failure, so check the HRESULT before reading pType.
        fixed (MF_ATTRIBUTE_TYPE* pType2 = &pType)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetItemType(guidKey2, pType2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.CompareItem(Guid*, PROPVARIANT*, BOOL*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT CompareItem(in Guid guidKey, in PROPVARIANT Value, out BOOL pbResult)
    {
        // Three pins are taken in reverse parameter order, which does not matter because all are
        // released together when the innermost call returns. Value is an in parameter, so the
        // PROPVARIANT reaches the native comparison by reference rather than as a struct copy on
        // the managed side.
        fixed (BOOL* pbResult2 = &pbResult)
        {
            fixed (PROPVARIANT* Value2 = &Value)
            {
                fixed (Guid* guidKey2 = &guidKey)
                {
                    return CompareItem(guidKey2, Value2, pbResult2);
                }
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.Compare(IMFAttributes, MF_ATTRIBUTES_MATCH_TYPE, BOOL*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out BOOL pbResult)
    {
        // pTheirs is already a native pointer and passes through unchanged; only the out flag
        // needs pinning. The interface marks pTheirs optional, so null reaches the native call as
        // given.
        fixed (BOOL* pbResult2 = &pbResult)
        {
            return Compare(pTheirs, MatchType, pbResult2);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetUINT32(Guid*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetUINT32(in Guid guidKey, out uint punValue)
    {
        // Example: GetUINT32(in key, out uint n) pins key and n, calls GetUINT32(&key, &n), and
        // returns that HRESULT unchanged. Read n only after checking the result.
        fixed (uint* punValue2 = &punValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetUINT32(guidKey2, punValue2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetUINT64(Guid*, ulong*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetUINT64(in Guid guidKey, out ulong punValue)
    {
        fixed (ulong* punValue2 = &punValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                // Same shape as the 32-bit getter, with an 8-byte ulong as the destination the
                // native side writes through.
                return GetUINT64(guidKey2, punValue2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetDouble(Guid*, double*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetDouble(in Guid guidKey, out double pfValue)
    {
        fixed (double* pfValue2 = &pfValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetDouble(guidKey2, pfValue2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetGUID(Guid*, Guid*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetGUID(in Guid guidKey, out Guid pguidValue)
    {
        // Both the key and the result are Guid values, but they are pinned separately and passed
        // as two distinct pointers.
        fixed (Guid* pguidValue2 = &pguidValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetGUID(guidKey2, pguidValue2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetStringLength(Guid*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetStringLength(in Guid guidKey, out uint pcchLength)
    {
        // The length comes back in chars through pcchLength, so it can be used to size the Span
        // handed to GetString.
        fixed (uint* pcchLength2 = &pcchLength)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetStringLength(guidKey2, pcchLength2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetString(Guid*, PWSTR, uint, uint*)" />
    internal HRESULT GetString(in Guid guidKey, Span<char> pwszValue, uint* pcchLength)
    {
        // For an empty span GetPinnableReference returns a null reference, so the native call
        // receives a null pointer together with a buffer size of 0.
        fixed (char* pwszValue2 = &pwszValue.GetPinnableReference())
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                // A span length is never negative, so the unchecked cast keeps its value: a
                // 64-char span passes 64 as the buffer size. pcchLength is forwarded without
                // pinning and may be null, since the interface marks it optional.
                return GetString(guidKey2, pwszValue2, unchecked((uint)pwszValue.Length), pcchLength);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetAllocatedString(Guid*, PWSTR*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetAllocatedString(in Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
    {
        // The native side allocates the string, then writes its address into ppwszValue and its
        // length into pcchLength. This wrapper neither copies nor frees that memory, so freeing it
        // falls to the caller.
        fixed (uint* pcchLength2 = &pcchLength)
        {
            fixed (PWSTR* ppwszValue2 = &ppwszValue)
            {
                fixed (Guid* guidKey2 = &guidKey)
                {
                    return GetAllocatedString(guidKey2, ppwszValue2, pcchLength2);
                }
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetBlobSize(Guid*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetBlobSize(in Guid guidKey, out uint pcbBlobSize)
    {
        // Reports the blob size in bytes, which can be used to size the Span passed to GetBlob.
        fixed (uint* pcbBlobSize2 = &pcbBlobSize)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetBlobSize(guidKey2, pcbBlobSize2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetBlob(Guid*, byte*, uint, uint*)" />
    internal HRESULT GetBlob(in Guid guidKey, Span<byte> pBuf, uint* pcbBlobSize)
    {
        // As with GetString, an empty span pins to a null pointer and passes a size of 0.
        fixed (byte* pBuf2 = &pBuf.GetPinnableReference())
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                // The buffer size is the span length in bytes, so a 512-byte span passes 512.
                // pcbBlobSize is forwarded as given and may be null.
                return GetBlob(guidKey2, pBuf2, unchecked((uint)pBuf.Length), pcbBlobSize);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetAllocatedBlob(Guid*, byte**, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetAllocatedBlob(in Guid guidKey, byte** ppBuf, out uint pcbSize)
    {
        // ppBuf is a caller-supplied pointer slot and is passed without pinning. The buffer
        // address the native side writes there becomes the caller's to free, since this wrapper
        // does not track it.
        fixed (uint* pcbSize2 = &pcbSize)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetAllocatedBlob(guidKey2, ppBuf, pcbSize2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetUnknown(Guid*, Guid*, void**)" />
    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUnknown(in Guid guidKey, in Guid riid, out void* ppv)
    {
        // riid selects which interface is written to ppv. On success the caller owns one reference
        // on it and must release it.
        fixed (void** ppv2 = &ppv)
        {
            fixed (Guid* riid2 = &riid)
            {
                fixed (Guid* guidKey2 = &guidKey)
                {
                    return GetUnknown(guidKey2, riid2, ppv2);
                }
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetItem(Guid*, PROPVARIANT*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetItem(in Guid guidKey, in PROPVARIANT Value)
    {
        // The pointer to Value is valid only until this call returns, because the pin ends with
        // the block.
        fixed (PROPVARIANT* Value2 = &Value)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return SetItem(guidKey2, Value2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.DeleteItem(Guid*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT DeleteItem(in Guid guidKey)
    {
        // Only the key needs an address here, so a single pin suffices.
        fixed (Guid* guidKey2 = &guidKey)
        {
            return DeleteItem(guidKey2);
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetUINT32(Guid*, uint)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetUINT32(in Guid guidKey, uint unValue)
    {
        // The value travels by value, so only the key is pinned.
        fixed (Guid* guidKey2 = &guidKey)
        {
            return SetUINT32(guidKey2, unValue);
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetUINT64(Guid*, ulong)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetUINT64(in Guid guidKey, ulong unValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return SetUINT64(guidKey2, unValue);
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetDouble(Guid*, double)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetDouble(in Guid guidKey, double fValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return SetDouble(guidKey2, fValue);
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetGUID(Guid*, Guid*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetGUID(in Guid guidKey, in Guid guidValue)
    {
        fixed (Guid* guidValue2 = &guidValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return SetGUID(guidKey2, guidValue2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetString(Guid*, PCWSTR)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetString(in Guid guidKey, string wszValue)
    {
        // Pinning a string yields a pointer to its characters, which .NET keeps null-terminated,
        // as a PCWSTR argument needs. A null string gives a null pointer.
        fixed (char* wszValue2 = wszValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return SetString(guidKey2, wszValue2);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetBlob(Guid*, byte*, uint)" />
    internal HRESULT SetBlob(in Guid guidKey, ReadOnlySpan<byte> pBuf)
    {
        // ReadOnlySpan keeps the managed side from writing to the data. An empty span pins to a
        // null pointer with a size of 0.
        fixed (byte* pBuf2 = &pBuf.GetPinnableReference())
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return SetBlob(guidKey2, pBuf2, unchecked((uint)pBuf.Length));
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetUnknown(Guid*, IUnknown*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetUnknown(in Guid guidKey, IUnknown* pUnknown)
    {
        // pUnknown passes through unchanged; this wrapper neither AddRefs nor Releases it.
        fixed (Guid* guidKey2 = &guidKey)
        {
            return SetUnknown(guidKey2, pUnknown);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetCount(uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetCount(out uint pcItems)
    {
        // The count written here bounds the indexes passed to GetItemByIndex.
        fixed (uint* pcItems2 = &pcItems)
        {
            return GetCount(pcItems2);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetItemByIndex(uint, Guid*, PROPVARIANT*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetItemByIndex(uint unIndex, out Guid pguidKey, PROPVARIANT* pValue)
    {
        // pguidKey receives the key stored at unIndex. pValue is forwarded as given and may be
        // null, since the interface marks it optional.
        fixed (Guid* pguidKey2 = &pguidKey)
        {
            return GetItemByIndex(unIndex, pguidKey2, pValue);
        }
    }

    /// <inheritdoc cref="IMFSample.GetSampleFlags(uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetSampleFlags(out uint pdwSampleFlags)
    {
        fixed (uint* pdwSampleFlags2 = &pdwSampleFlags)
        {
            // The flags arrive as a raw uint; this wrapper does not interpret any of its bits.
            return GetSampleFlags(pdwSampleFlags2);
        }
    }

    /// <inheritdoc cref="IMFSample.GetSampleTime(long*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetSampleTime(out long phnsSampleTime)
    {
        fixed (long* phnsSampleTime2 = &phnsSampleTime)
        {
            // The sample time is written as a signed 64-bit value straight into the caller's
            // variable.
            return GetSampleTime(phnsSampleTime2);
        }
    }

    /// <inheritdoc cref="IMFSample.GetSampleDuration(long*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetSampleDuration(out long phnsSampleDuration)
    {
        fixed (long* phnsSampleDuration2 = &phnsSampleDuration)
        {
            // Same pattern as GetSampleTime, using the duration slot instead.
            return GetSampleDuration(phnsSampleDuration2);
        }
    }

    /// <inheritdoc cref="IMFSample.GetBufferCount(uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetBufferCount(out uint pdwBufferCount)
    {
        fixed (uint* pdwBufferCount2 = &pdwBufferCount)
        {
            // The count written here is the number of buffers that GetBufferByIndex can be asked
            // for.
            return GetBufferCount(pdwBufferCount2);
        }
    }

    /// <inheritdoc cref="IMFSample.GetTotalLength(uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetTotalLength(out uint pcbTotalLength)
    {
        fixed (uint* pcbTotalLength2 = &pcbTotalLength)
        {
            // Only the out length is pinned; it receives a byte count as a uint.
            return GetTotalLength(pcbTotalLength2);
        }
    }

    /// <summary>
    /// Asks the object for the interface identified by T's GUID. T must be an unmanaged struct, and
    /// typeof(T).GUID reads the Guid attribute declared on it, so T should be an interface struct
    /// declared the way this one is.
    /// </summary>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // Both the GUID and the result pointer are stack locals, so their addresses can be taken
        // directly without fixed.
        Guid local = typeof(T).GUID;
        void* ptr;
        HRESULT result = QueryInterface(&local, &ptr);
        // On failure ppv is set to null, so the out parameter is assigned on every path and
        // callers can test either the HRESULT or the pointer. On success the same address is
        // reinterpreted as T*.
        if (result.Succeeded)
        {
            ppv = (T*)ptr;
        }
        else
        {
            ppv = null;
        }
        return result;
    }

    /// <summary>
    /// Built once when the type is initialized. Being a static field, it lives in one place that
    /// callers can pass to the in-taking wrappers, which pin it for each call.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(3288989938u, 47418, 19840, 174, 140, 90, 28, 99, 79, 88, 228);
    /// <summary>
    /// ComImport with InterfaceIsIUnknown makes the runtime map each method to a slot after the
    /// three IUnknown slots, in declaration order. The order here must therefore match the Vtbl
    /// fields from GetItem_4 onward. Each inherited member is redeclared with new so that it takes
    /// its own slot in this interface's layout.
    /// </summary>
    [ComImport]
    [global::System.Runtime.InteropServices.Guid("C40A00F2-B93A-4D80-AE8C-5A1C634F58E4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IMFAttributes.Interface
    {
        /// <summary>
        /// PreserveSig returns the native HRESULT as the result instead of turning a failure into
        /// an exception, so callers check HRESULTs just as they do with the struct wrappers.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetItem(Guid* guidKey, [Optional] PROPVARIANT* pValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT Compare([Optional] IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetUINT32(Guid* guidKey, uint* punValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetUINT64(Guid* guidKey, ulong* punValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetDouble(Guid* guidKey, double* pfValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetGUID(Guid* guidKey, Guid* pguidValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetStringLength(Guid* guidKey, uint* pcchLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT DeleteItem(Guid* guidKey);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT DeleteAllItems();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetUINT32(Guid* guidKey, uint unValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetUINT64(Guid* guidKey, ulong unValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetDouble(Guid* guidKey, double fValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetGUID(Guid* guidKey, Guid* guidValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetString(Guid* guidKey, PCWSTR wszValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT LockStore();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT UnlockStore();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetCount(uint* pcItems);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, [Optional] PROPVARIANT* pValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new unsafe HRESULT CopyAllItems(IMFAttributes* pDest);

        /// <summary>
        /// The first member not redeclared from IMFAttributes.Interface. The 30 members above fill
        /// slots 4 through 33, and the 14 from here fill slots 34 through 47.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetSampleFlags(uint* pdwSampleFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetSampleFlags(uint dwSampleFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetSampleTime(long* phnsSampleTime);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetSampleTime(long hnsSampleTime);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetSampleDuration(long* phnsSampleDuration);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetSampleDuration(long hnsSampleDuration);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetBufferCount(uint* pdwBufferCount);

        /// <summary>
        /// The managed side does not check dwIndex; the native object decides which indexes it
        /// accepts. The buffer written through ppBuffer is an interface pointer the caller must
        /// release.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetBufferByIndex(uint dwIndex, IMFMediaBuffer** ppBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT ConvertToContiguousBuffer(IMFMediaBuffer** ppBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT AddBuffer(IMFMediaBuffer* pBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT RemoveBufferByIndex(uint dwIndex);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT RemoveAllBuffers();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetTotalLength(uint* pcbTotalLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT CopyToBuffer(IMFMediaBuffer* pBuffer);
    }

    /// <summary>
    /// Field order is slot order: each field's numeric suffix is its 1-based position in the table
    /// that lpVtbl points to. Inserting, removing or reordering a field would shift every call that
    /// follows it.
    /// </summary>
    internal struct Vtbl
    {
        /// <summary>
        /// Each entry takes the object pointer first, because an unmanaged function pointer has no
        /// implicit this, and Stdcall sets how the native methods are called. Slots 1 to 3 are the
        /// IUnknown methods.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, void**, HRESULT> QueryInterface_1;

        /// <summary>
        /// AddRef_2 and Release_3 return a uint reference count rather than an HRESULT.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint> AddRef_2;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint> Release_3;

        /// <summary>
        /// Slots 4 through 33 mirror the IMFAttributes members, in the same order as the Interface
        /// declaration.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, PROPVARIANT*, HRESULT> GetItem_4;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, MF_ATTRIBUTE_TYPE*, HRESULT> GetItemType_5;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, PROPVARIANT*, BOOL*, HRESULT> CompareItem_6;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, IMFAttributes*, MF_ATTRIBUTES_MATCH_TYPE, BOOL*, HRESULT> Compare_7;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, uint*, HRESULT> GetUINT32_8;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, ulong*, HRESULT> GetUINT64_9;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, double*, HRESULT> GetDouble_10;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, Guid*, HRESULT> GetGUID_11;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, uint*, HRESULT> GetStringLength_12;

        /// <summary>
        /// The PWSTR is the caller's buffer address, followed by its size in chars and an optional
        /// pointer for the returned length.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, PWSTR, uint, uint*, HRESULT> GetString_13;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, PWSTR*, uint*, HRESULT> GetAllocatedString_14;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, uint*, HRESULT> GetBlobSize_15;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, byte*, uint, uint*, HRESULT> GetBlob_16;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, byte**, uint*, HRESULT> GetAllocatedBlob_17;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, Guid*, void**, HRESULT> GetUnknown_18;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, PROPVARIANT*, HRESULT> SetItem_19;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, HRESULT> DeleteItem_20;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, HRESULT> DeleteAllItems_21;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, uint, HRESULT> SetUINT32_22;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, ulong, HRESULT> SetUINT64_23;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, double, HRESULT> SetDouble_24;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, Guid*, HRESULT> SetGUID_25;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, PCWSTR, HRESULT> SetString_26;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, byte*, uint, HRESULT> SetBlob_27;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, Guid*, IUnknown*, HRESULT> SetUnknown_28;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, HRESULT> LockStore_29;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, HRESULT> UnlockStore_30;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint*, HRESULT> GetCount_31;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint, Guid*, PROPVARIANT*, HRESULT> GetItemByIndex_32;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, IMFAttributes*, HRESULT> CopyAllItems_33;

        /// <summary>
        /// Slots 34 through 47 hold the sample-specific members.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint*, HRESULT> GetSampleFlags_34;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint, HRESULT> SetSampleFlags_35;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, long*, HRESULT> GetSampleTime_36;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, long, HRESULT> SetSampleTime_37;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, long*, HRESULT> GetSampleDuration_38;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, long, HRESULT> SetSampleDuration_39;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint*, HRESULT> GetBufferCount_40;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint, IMFMediaBuffer**, HRESULT> GetBufferByIndex_41;

        /// <summary>
        /// The result comes back through an IMFMediaBuffer** slot, so a successful call hands the
        /// caller an interface pointer to release.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, IMFMediaBuffer**, HRESULT> ConvertToContiguousBuffer_42;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, IMFMediaBuffer*, HRESULT> AddBuffer_43;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint, HRESULT> RemoveBufferByIndex_44;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, HRESULT> RemoveAllBuffers_45;

        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, uint*, HRESULT> GetTotalLength_46;

        /// <summary>
        /// The last slot, so the table this struct describes holds 47 function pointers.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IMFSample*, IMFMediaBuffer*, HRESULT> CopyToBuffer_47;
    }
}
