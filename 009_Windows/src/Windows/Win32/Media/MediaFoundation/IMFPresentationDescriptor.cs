using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.Media.MediaFoundation;

[global::System.Runtime.InteropServices.Guid("03CB2711-24D7-4DB6-A17F-F3A7A479A536")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IMFPresentationDescriptor
{
    /// <summary>The interface identifier (IID) for the interface.</summary>
    internal static readonly Guid IID_Guid = new Guid(0x03CB2711, 0x24D7, 0x4DB6, 0xA1, 0x7F, 0xF3, 0xA7, 0xA4, 0x79, 0xA5, 0x36);

    void** lpVtbl;

    /// <inheritdoc cref="IMFAttributes.QueryInterface(Guid*, void**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObject2 = &ppvObject)
        {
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
        fixed (Guid* guidKey2 = &guidKey)
        {
            return GetItem(guidKey2, pValue);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetItemType(Guid*, MF_ATTRIBUTE_TYPE*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetItemType(in Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
    {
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

    /// <inheritdoc cref="IMFAttributes.Compare(IMFAttributes*, MF_ATTRIBUTES_MATCH_TYPE, BOOL*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out BOOL pbResult)
    {
        fixed (BOOL* pbResult2 = &pbResult)
        {
            return Compare(pTheirs, MatchType, pbResult2);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetUINT32(Guid*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetUINT32(in Guid guidKey, out uint punValue)
    {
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
        fixed (char* pwszValue2 = &(pwszValue.Length > 0 ? ref pwszValue.GetPinnableReference() : ref Unsafe.NullRef<char>()))
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetString(guidKey2, pwszValue2, (uint)pwszValue.Length, pcchLength);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetAllocatedString(Guid*, PWSTR*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetAllocatedString(in Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
    {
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
        fixed (byte* pBuf2 = &(pBuf.Length > 0 ? ref pBuf.GetPinnableReference() : ref Unsafe.NullRef<byte>()))
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return GetBlob(guidKey2, pBuf2, (uint)pBuf.Length, pcbBlobSize);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetAllocatedBlob(Guid*, byte**, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetAllocatedBlob(in Guid guidKey, byte** ppBuf, out uint pcbSize)
    {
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
    internal HRESULT GetUnknown(in Guid guidKey, in Guid riid, out void* ppv)
    {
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
        fixed (Guid* guidKey2 = &guidKey)
        {
            return DeleteItem(guidKey2);
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetUINT32(Guid*, uint)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetUINT32(in Guid guidKey, uint unValue)
    {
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
        fixed (byte* pBuf2 = &(pBuf.Length > 0 ? ref pBuf.GetPinnableReference() : ref Unsafe.NullRef<byte>()))
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return SetBlob(guidKey2, pBuf2, (uint)pBuf.Length);
            }
        }
    }

    /// <inheritdoc cref="IMFAttributes.SetUnknown(Guid*, IUnknown*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT SetUnknown(in Guid guidKey, IUnknown* pUnknown)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return SetUnknown(guidKey2, pUnknown);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetCount(uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetCount(out uint pcItems)
    {
        fixed (uint* pcItems2 = &pcItems)
        {
            return GetCount(pcItems2);
        }
    }

    /// <inheritdoc cref="IMFAttributes.GetItemByIndex(uint, Guid*, PROPVARIANT*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetItemByIndex(uint unIndex, out Guid pguidKey, PROPVARIANT* pValue)
    {
        fixed (Guid* pguidKey2 = &pguidKey)
        {
            return GetItemByIndex(unIndex, pguidKey2, pValue);
        }
    }

    /// <inheritdoc cref="IMFPresentationDescriptor.GetStreamDescriptorCount(uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetStreamDescriptorCount(out uint pdwDescriptorCount)
    {
        fixed (uint* pdwDescriptorCount2 = &pdwDescriptorCount)
        {
            return GetStreamDescriptorCount(pdwDescriptorCount2);
        }
    }

    /// <inheritdoc cref="IMFPresentationDescriptor.GetStreamDescriptorByIndex(uint, BOOL*, IMFStreamDescriptor**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetStreamDescriptorByIndex(uint dwIndex, out BOOL pfSelected, IMFStreamDescriptor** ppDescriptor)
    {
        fixed (BOOL* pfSelected2 = &pfSelected)
        {
            return GetStreamDescriptorByIndex(dwIndex, pfSelected2, ppDescriptor);
        }
    }

    /// <inheritdoc cref="IMFAttributes.QueryInterface(Guid*, void**)" />
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        var riid = typeof(T).GUID;
        void* pv;
        HRESULT hr = QueryInterface(&riid, &pv);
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

    [Guid("03CB2711-24D7-4DB6-A17F-F3A7A479A536")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IMFAttributes.Interface
    {
        [PreserveSig]
        new unsafe HRESULT GetItem(Guid* guidKey, [Optional] PROPVARIANT* pValue);
        [PreserveSig]
        new unsafe HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);
        [PreserveSig]
        new unsafe HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult);
        [PreserveSig]
        new unsafe HRESULT Compare([Optional] IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult);
        [PreserveSig]
        new unsafe HRESULT GetUINT32(Guid* guidKey, uint* punValue);
        [PreserveSig]
        new unsafe HRESULT GetUINT64(Guid* guidKey, ulong* punValue);
        [PreserveSig]
        new unsafe HRESULT GetDouble(Guid* guidKey, double* pfValue);
        [PreserveSig]
        new unsafe HRESULT GetGUID(Guid* guidKey, Guid* pguidValue);
        [PreserveSig]
        new unsafe HRESULT GetStringLength(Guid* guidKey, uint* pcchLength);
        [PreserveSig]
        new unsafe HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);
        [PreserveSig]
        new unsafe HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength);
        [PreserveSig]
        new unsafe HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize);
        [PreserveSig]
        new unsafe HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);
        [PreserveSig]
        new unsafe HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize);
        [PreserveSig]
        new unsafe HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv);
        [PreserveSig]
        new unsafe HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value);
        [PreserveSig]
        new unsafe HRESULT DeleteItem(Guid* guidKey);
        [PreserveSig]
        new HRESULT DeleteAllItems();
        [PreserveSig]
        new unsafe HRESULT SetUINT32(Guid* guidKey, uint unValue);
        [PreserveSig]
        new unsafe HRESULT SetUINT64(Guid* guidKey, ulong unValue);
        [PreserveSig]
        new unsafe HRESULT SetDouble(Guid* guidKey, double fValue);
        [PreserveSig]
        new unsafe HRESULT SetGUID(Guid* guidKey, Guid* guidValue);
        [PreserveSig]
        new unsafe HRESULT SetString(Guid* guidKey, PCWSTR wszValue);
        [PreserveSig]
        new unsafe HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize);
        [PreserveSig]
        new unsafe HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown);
        [PreserveSig]
        new HRESULT LockStore();
        [PreserveSig]
        new HRESULT UnlockStore();
        [PreserveSig]
        new unsafe HRESULT GetCount(uint* pcItems);
        [PreserveSig]
        new unsafe HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, [Optional] PROPVARIANT* pValue);
        [PreserveSig]
        new unsafe HRESULT CopyAllItems(IMFAttributes* pDest);
        [PreserveSig]
        unsafe HRESULT GetStreamDescriptorCount(uint* pdwDescriptorCount);
        [PreserveSig]
        unsafe HRESULT GetStreamDescriptorByIndex(uint dwIndex, BOOL* pfSelected, IMFStreamDescriptor** ppDescriptor);
        [PreserveSig]
        HRESULT SelectStream(uint dwDescriptorIndex);
        [PreserveSig]
        HRESULT DeselectStream(uint dwDescriptorIndex);
        [PreserveSig]
        unsafe HRESULT Clone(IMFPresentationDescriptor** ppPresentationDescriptor);
    }

    /// <summary>Contains the table of function pointers representing the interface methods.</summary>
    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, PROPVARIANT*, HRESULT> GetItem_4;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, MF_ATTRIBUTE_TYPE*, HRESULT> GetItemType_5;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, PROPVARIANT*, BOOL*, HRESULT> CompareItem_6;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, IMFAttributes*, MF_ATTRIBUTES_MATCH_TYPE, BOOL*, HRESULT> Compare_7;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, uint*, HRESULT> GetUINT32_8;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, ulong*, HRESULT> GetUINT64_9;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, double*, HRESULT> GetDouble_10;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, Guid*, HRESULT> GetGUID_11;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, uint*, HRESULT> GetStringLength_12;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, PWSTR, uint, uint*, HRESULT> GetString_13;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, PWSTR*, uint*, HRESULT> GetAllocatedString_14;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, uint*, HRESULT> GetBlobSize_15;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, byte*, uint, uint*, HRESULT> GetBlob_16;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, byte**, uint*, HRESULT> GetAllocatedBlob_17;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, Guid*, void**, HRESULT> GetUnknown_18;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, PROPVARIANT*, HRESULT> SetItem_19;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, HRESULT> DeleteItem_20;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, HRESULT> DeleteAllItems_21;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, uint, HRESULT> SetUINT32_22;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, ulong, HRESULT> SetUINT64_23;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, double, HRESULT> SetDouble_24;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, Guid*, HRESULT> SetGUID_25;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, PCWSTR, HRESULT> SetString_26;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, byte*, uint, HRESULT> SetBlob_27;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, Guid*, IUnknown*, HRESULT> SetUnknown_28;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, HRESULT> LockStore_29;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, HRESULT> UnlockStore_30;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint*, HRESULT> GetCount_31;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint, Guid*, PROPVARIANT*, HRESULT> GetItemByIndex_32;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, IMFAttributes*, HRESULT> CopyAllItems_33;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint*, HRESULT> GetStreamDescriptorCount_34;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint, BOOL*, IMFStreamDescriptor**, HRESULT> GetStreamDescriptorByIndex_35;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint, HRESULT> SelectStream_36;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, uint, HRESULT> DeselectStream_37;

        internal delegate* unmanaged[Stdcall]<IMFPresentationDescriptor*, IMFPresentationDescriptor**, HRESULT> Clone_38;
    }
}
