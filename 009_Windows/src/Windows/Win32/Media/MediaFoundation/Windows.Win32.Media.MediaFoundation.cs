using global::System;
using global::System.Runtime;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.CodeDom.Compiler;

using global::Windows.Win32.Foundation;
using global::Windows.Win32.System.Com;
using global::Windows.Win32.System.Com.StructuredStorage;
using global::Windows.Win32.System.Variant;

namespace Windows.Win32.Media.MediaFoundation;

[Guid("44AE0FA8-EA31-4109-8D2E-4CAE4997C555")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct IMFMediaType
{
    private unsafe void** lpVtbl;

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObject2 = &ppvObject)
        {
            fixed (Guid* riid2 = &riid)
            {
                return this.QueryInterface(riid2, ppvObject2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetItem(in Guid guidKey, PROPVARIANT* pValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return this.GetItem(guidKey2, pValue);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetItemType(in Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
    {
        fixed (MF_ATTRIBUTE_TYPE* pType2 = &pType)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetItemType(guidKey2, pType2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT CompareItem(in Guid guidKey, in PROPVARIANT Value, out BOOL pbResult)
    {
        fixed (BOOL* pbResult2 = &pbResult)
        {
            fixed (PROPVARIANT* value = &Value)
            {
                fixed (Guid* guidKey2 = &guidKey)
                {
                    return this.CompareItem(guidKey2, value, pbResult2);
                }
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out BOOL pbResult)
    {
        fixed (BOOL* pbResult2 = &pbResult)
        {
            return this.Compare(pTheirs, MatchType, pbResult2);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUINT32(in Guid guidKey, out uint punValue)
    {
        fixed (uint* punValue2 = &punValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetUINT32(guidKey2, punValue2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUINT64(in Guid guidKey, out ulong punValue)
    {
        fixed (ulong* punValue2 = &punValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetUINT64(guidKey2, punValue2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetDouble(in Guid guidKey, out double pfValue)
    {
        fixed (double* pfValue2 = &pfValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetDouble(guidKey2, pfValue2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetGUID(in Guid guidKey, out Guid pguidValue)
    {
        fixed (Guid* pguidValue2 = &pguidValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetGUID(guidKey2, pguidValue2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetStringLength(in Guid guidKey, out uint pcchLength)
    {
        fixed (uint* pcchLength2 = &pcchLength)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetStringLength(guidKey2, pcchLength2);
            }
        }
    }

    internal unsafe HRESULT GetString(in Guid guidKey, Span<char> pwszValue, uint* pcchLength)
    {
        fixed (char* pwszValue2 = &pwszValue.GetPinnableReference())
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetString(guidKey2, (PWSTR)pwszValue2, (uint)pwszValue.Length, pcchLength);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetAllocatedString(in Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
    {
        fixed (uint* pcchLength2 = &pcchLength)
        {
            fixed (PWSTR* ppwszValue2 = &ppwszValue)
            {
                fixed (Guid* guidKey2 = &guidKey)
                {
                    return this.GetAllocatedString(guidKey2, ppwszValue2, pcchLength2);
                }
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetBlobSize(in Guid guidKey, out uint pcbBlobSize)
    {
        fixed (uint* pcbBlobSize2 = &pcbBlobSize)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetBlobSize(guidKey2, pcbBlobSize2);
            }
        }
    }

    internal unsafe HRESULT GetBlob(in Guid guidKey, Span<byte> pBuf, uint* pcbBlobSize)
    {
        fixed (byte* pBuf2 = &pBuf.GetPinnableReference())
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetBlob(guidKey2, pBuf2, (uint)pBuf.Length, pcbBlobSize);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetAllocatedBlob(in Guid guidKey, byte** ppBuf, out uint pcbSize)
    {
        fixed (uint* pcbSize2 = &pcbSize)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.GetAllocatedBlob(guidKey2, ppBuf, pcbSize2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUnknown(in Guid guidKey, in Guid riid, out void* ppv)
    {
        fixed (void** ppv2 = &ppv)
        {
            fixed (Guid* riid2 = &riid)
            {
                fixed (Guid* guidKey2 = &guidKey)
                {
                    return this.GetUnknown(guidKey2, riid2, ppv2);
                }
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetItem(in Guid guidKey, in PROPVARIANT Value)
    {
        fixed (PROPVARIANT* value = &Value)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.SetItem(guidKey2, value);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT DeleteItem(in Guid guidKey)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return this.DeleteItem(guidKey2);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetUINT32(in Guid guidKey, uint unValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return this.SetUINT32(guidKey2, unValue);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetUINT64(in Guid guidKey, ulong unValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return this.SetUINT64(guidKey2, unValue);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetDouble(in Guid guidKey, double fValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return this.SetDouble(guidKey2, fValue);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetGUID(in Guid guidKey, in Guid guidValue)
    {
        fixed (Guid* guidValue2 = &guidValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.SetGUID(guidKey2, guidValue2);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetString(in Guid guidKey, string wszValue)
    {
        fixed (char* wszValue2 = wszValue)
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.SetString(guidKey2, (PCWSTR)wszValue2);
            }
        }
    }

    internal unsafe HRESULT SetBlob(in Guid guidKey, ReadOnlySpan<byte> pBuf)
    {
        fixed (byte* pBuf2 = &pBuf.GetPinnableReference())
        {
            fixed (Guid* guidKey2 = &guidKey)
            {
                return this.SetBlob(guidKey2, pBuf2, (uint)pBuf.Length);
            }
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetUnknown(in Guid guidKey, IUnknown* pUnknown)
    {
        fixed (Guid* guidKey2 = &guidKey)
        {
            return this.SetUnknown(guidKey2, pUnknown);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetCount(out uint pcItems)
    {
        fixed (uint* pcItems2 = &pcItems)
        {
            return this.GetCount(pcItems2);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetItemByIndex(uint unIndex, out Guid pguidKey, PROPVARIANT* pValue)
    {
        fixed (Guid* pguidKey2 = &pguidKey)
        {
            return this.GetItemByIndex(unIndex, pguidKey2, pValue);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetMajorType(out Guid pguidMajorType)
    {
        fixed (Guid* pguidMajorType2 = &pguidMajorType)
        {
            return this.GetMajorType(pguidMajorType2);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT IsCompressedFormat(out BOOL pfCompressed)
    {
        fixed (BOOL* pfCompressed2 = &pfCompressed)
        {
            return this.IsCompressedFormat(pfCompressed2);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT IsEqual(IMFMediaType* pIMediaType, out uint pdwFlags)
    {
        fixed (uint* pdwFlags2 = &pdwFlags)
        {
            return this.IsEqual(pIMediaType, pdwFlags2);
        }
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetRepresentation(Guid guidRepresentation, out void* ppvRepresentation)
    {
        fixed (void** ppvRepresentation2 = &ppvRepresentation)
        {
            return this.GetRepresentation(guidRepresentation, ppvRepresentation2);
        }
    }

    internal unsafe HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
    {
        Guid iid = typeof(T).GUID;
        void* ppv_local;
        HRESULT result = this.QueryInterface(&iid, &ppv_local);
        if (result.Succeeded)
        {
            ppv = (T*)ppv_local;
        }
        else
        {
            ppv = null;
        }
        return result;
    }

    internal struct Vtbl
    {
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, void**, HRESULT> QueryInterface_1;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, uint> AddRef_2;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, uint> Release_3;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, PROPVARIANT*, HRESULT> GetItem_4;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, MF_ATTRIBUTE_TYPE*, HRESULT> GetItemType_5;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, PROPVARIANT*, BOOL*, HRESULT> CompareItem_6;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, IMFAttributes*, MF_ATTRIBUTES_MATCH_TYPE, BOOL*, HRESULT> Compare_7;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, uint*, HRESULT> GetUINT32_8;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, ulong*, HRESULT> GetUINT64_9;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, double*, HRESULT> GetDouble_10;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, Guid*, HRESULT> GetGUID_11;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, uint*, HRESULT> GetStringLength_12;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, PWSTR, uint, uint*, HRESULT> GetString_13;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, PWSTR*, uint*, HRESULT> GetAllocatedString_14;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, uint*, HRESULT> GetBlobSize_15;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, byte*, uint, uint*, HRESULT> GetBlob_16;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, byte**, uint*, HRESULT> GetAllocatedBlob_17;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, Guid*, void**, HRESULT> GetUnknown_18;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, PROPVARIANT*, HRESULT> SetItem_19;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, HRESULT> DeleteItem_20;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, HRESULT> DeleteAllItems_21;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, uint, HRESULT> SetUINT32_22;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, ulong, HRESULT> SetUINT64_23;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, double, HRESULT> SetDouble_24;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, Guid*, HRESULT> SetGUID_25;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, PCWSTR, HRESULT> SetString_26;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, byte*, uint, HRESULT> SetBlob_27;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, IUnknown*, HRESULT> SetUnknown_28;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, HRESULT> LockStore_29;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, HRESULT> UnlockStore_30;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, uint*, HRESULT> GetCount_31;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, uint, Guid*, PROPVARIANT*, HRESULT> GetItemByIndex_32;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, IMFAttributes*, HRESULT> CopyAllItems_33;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid*, HRESULT> GetMajorType_34;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, BOOL*, HRESULT> IsCompressedFormat_35;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, IMFMediaType*, uint*, HRESULT> IsEqual_36;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid, void**, HRESULT> GetRepresentation_37;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaType*, Guid, void*, HRESULT> FreeRepresentation_38;
    }

    internal static readonly Guid IID_Guid = new(0x44ae0fa8, 0xea31, 0x4109, 0x8d, 0x2e, 0x4c, 0xae, 0x49, 0x97, 0xc5, 0x55);

    [ComImport]
    [Guid("44AE0FA8-EA31-4109-8D2E-4CAE4997C555")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface Interface : IMFAttributes.Interface
    {
        [PreserveSig]
        HRESULT GetItem(Guid* guidKey, [Optional] PROPVARIANT* pValue);

        [PreserveSig]
        HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);

        [PreserveSig]
        HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult);

        [PreserveSig]
        HRESULT Compare([Optional] IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult);

        [PreserveSig]
        HRESULT GetUINT32(Guid* guidKey, uint* punValue);

        [PreserveSig]
        HRESULT GetUINT64(Guid* guidKey, ulong* punValue);

        [PreserveSig]
        HRESULT GetDouble(Guid* guidKey, double* pfValue);

        [PreserveSig]
        HRESULT GetGUID(Guid* guidKey, Guid* pguidValue);

        [PreserveSig]
        HRESULT GetStringLength(Guid* guidKey, uint* pcchLength);

        [PreserveSig]
        HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);

        [PreserveSig]
        HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength);

        [PreserveSig]
        HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize);

        [PreserveSig]
        HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);

        [PreserveSig]
        HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize);

        [PreserveSig]
        HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv);

        [PreserveSig]
        HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value);

        [PreserveSig]
        HRESULT DeleteItem(Guid* guidKey);

        [PreserveSig]
        HRESULT DeleteAllItems();

        [PreserveSig]
        HRESULT SetUINT32(Guid* guidKey, uint unValue);

        [PreserveSig]
        HRESULT SetUINT64(Guid* guidKey, ulong unValue);

        [PreserveSig]
        HRESULT SetDouble(Guid* guidKey, double fValue);

        [PreserveSig]
        HRESULT SetGUID(Guid* guidKey, Guid* guidValue);

        [PreserveSig]
        HRESULT SetString(Guid* guidKey, PCWSTR wszValue);

        [PreserveSig]
        HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize);

        [PreserveSig]
        HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown);

        [PreserveSig]
        HRESULT LockStore();

        [PreserveSig]
        HRESULT UnlockStore();

        [PreserveSig]
        HRESULT GetCount(uint* pcItems);

        [PreserveSig]
        HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, [Optional] PROPVARIANT* pValue);

        [PreserveSig]
        HRESULT CopyAllItems(IMFAttributes* pDest);

        [PreserveSig]
        HRESULT GetMajorType(Guid* pguidMajorType);

        [PreserveSig]
        HRESULT IsCompressedFormat(BOOL* pfCompressed);

        [PreserveSig]
        HRESULT IsEqual(IMFMediaType* pIMediaType, uint* pdwFlags);

        [PreserveSig]
        HRESULT GetRepresentation(Guid guidRepresentation, void** ppvRepresentation);

        [PreserveSig]
        HRESULT FreeRepresentation(Guid guidRepresentation, void* pvRepresentation);
    }
}
