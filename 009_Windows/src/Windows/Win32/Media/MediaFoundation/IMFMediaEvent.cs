using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

#pragma warning disable CS0108 // Suppress CS0108 rather than explicitly using the new keyword.

namespace Windows.Win32.Media.MediaFoundation;

[Guid("DF598932-F10C-4E39-BBA2-C308F101DAA3")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct IMFMediaEvent
{
    private unsafe void** lpVtbl;

    internal static readonly Guid IID_Guid = new Guid(0xDF598932, 0xF10C, 0x4E39, 0xBB, 0xA2, 0xC3, 0x08, 0xF1, 0x01, 0xDA, 0xA3);

    [ComImport]
    [Guid("DF598932-F10C-4E39-BBA2-C308F101DAA3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IMFAttributes.Interface
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetItem(Guid* guidKey, [Optional] Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT CompareItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value, Windows.Win32.Foundation.BOOL* pbResult);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT Compare([Optional] IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, Windows.Win32.Foundation.BOOL* pbResult);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetUINT32(Guid* guidKey, uint* punValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetUINT64(Guid* guidKey, ulong* punValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetDouble(Guid* guidKey, double* pfValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetGUID(Guid* guidKey, Guid* pguidValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetStringLength(Guid* guidKey, uint* pcchLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT DeleteItem(Guid* guidKey);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT DeleteAllItems();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetUINT32(Guid* guidKey, uint unValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetUINT64(Guid* guidKey, ulong unValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetDouble(Guid* guidKey, double fValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetGUID(Guid* guidKey, Guid* guidValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetString(Guid* guidKey, PCWSTR wszValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT SetUnknown(Guid* guidKey, Windows.Win32.System.Com.IUnknown* pUnknown);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT LockStore();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT UnlockStore();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetCount(uint* pcItems);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, [Optional] Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT CopyAllItems(IMFAttributes* pDest);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetType(uint* pmet);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetExtendedType(Guid* pguidExtendedType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetStatus(HRESULT* phrStatus);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe HRESULT GetValue(Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pvValue);
    }

    internal struct Vtbl
    {
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, void**, HRESULT> QueryInterface_1;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, uint> AddRef_2;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, uint> Release_3;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> GetItem_4;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, MF_ATTRIBUTE_TYPE*, HRESULT> GetItemType_5;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, Windows.Win32.Foundation.BOOL*, HRESULT> CompareItem_6;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, IMFAttributes*, MF_ATTRIBUTES_MATCH_TYPE, Windows.Win32.Foundation.BOOL*, HRESULT> Compare_7;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, uint*, HRESULT> GetUINT32_8;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, ulong*, HRESULT> GetUINT64_9;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, double*, HRESULT> GetDouble_10;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Guid*, HRESULT> GetGUID_11;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, uint*, HRESULT> GetStringLength_12;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, PWSTR, uint, uint*, HRESULT> GetString_13;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, PWSTR*, uint*, HRESULT> GetAllocatedString_14;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, uint*, HRESULT> GetBlobSize_15;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, byte*, uint, uint*, HRESULT> GetBlob_16;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, byte**, uint*, HRESULT> GetAllocatedBlob_17;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Guid*, void**, HRESULT> GetUnknown_18;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> SetItem_19;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, HRESULT> DeleteItem_20;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, HRESULT> DeleteAllItems_21;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, uint, HRESULT> SetUINT32_22;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, ulong, HRESULT> SetUINT64_23;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, double, HRESULT> SetDouble_24;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Guid*, HRESULT> SetGUID_25;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, PCWSTR, HRESULT> SetString_26;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, byte*, uint, HRESULT> SetBlob_27;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, Windows.Win32.System.Com.IUnknown*, HRESULT> SetUnknown_28;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, HRESULT> LockStore_29;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, HRESULT> UnlockStore_30;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, uint*, HRESULT> GetCount_31;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, uint, Guid*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> GetItemByIndex_32;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, IMFAttributes*, HRESULT> CopyAllItems_33;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, uint*, HRESULT> GetType_34;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Guid*, HRESULT> GetExtendedType_35;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, HRESULT*, HRESULT> GetStatus_36;
        internal unsafe delegate* unmanaged[Stdcall]<IMFMediaEvent*, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT*, HRESULT> GetValue_37;
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObject2 = &ppvObject)
        fixed (Guid* riid2 = &riid)
            return QueryInterface(riid2, ppvObject2);
    }

    internal unsafe HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        Guid iid = typeof(T).GUID;
        void* pv;
        HRESULT hr = QueryInterface(&iid, &pv);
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

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetItem(in Guid guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
            return GetItem(guidKey2, pValue);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetItemType(in Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
    {
        fixed (MF_ATTRIBUTE_TYPE* pType2 = &pType)
        fixed (Guid* guidKey2 = &guidKey)
            return GetItemType(guidKey2, pType2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT CompareItem(in Guid guidKey, in Windows.Win32.System.Com.StructuredStorage.PROPVARIANT Value, out Windows.Win32.Foundation.BOOL pbResult)
    {
        fixed (Windows.Win32.Foundation.BOOL* pbResult2 = &pbResult)
        fixed (Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value2 = &Value)
        fixed (Guid* guidKey2 = &guidKey)
            return CompareItem(guidKey2, Value2, pbResult2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out Windows.Win32.Foundation.BOOL pbResult)
    {
        fixed (Windows.Win32.Foundation.BOOL* pbResult2 = &pbResult)
            return Compare(pTheirs, MatchType, pbResult2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUINT32(in Guid guidKey, out uint punValue)
    {
        fixed (uint* punValue2 = &punValue)
        fixed (Guid* guidKey2 = &guidKey)
            return GetUINT32(guidKey2, punValue2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUINT64(in Guid guidKey, out ulong punValue)
    {
        fixed (ulong* punValue2 = &punValue)
        fixed (Guid* guidKey2 = &guidKey)
            return GetUINT64(guidKey2, punValue2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetDouble(in Guid guidKey, out double pfValue)
    {
        fixed (double* pfValue2 = &pfValue)
        fixed (Guid* guidKey2 = &guidKey)
            return GetDouble(guidKey2, pfValue2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetGUID(in Guid guidKey, out Guid pguidValue)
    {
        fixed (Guid* pguidValue2 = &pguidValue)
        fixed (Guid* guidKey2 = &guidKey)
            return GetGUID(guidKey2, pguidValue2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetStringLength(in Guid guidKey, out uint pcchLength)
    {
        fixed (uint* pcchLength2 = &pcchLength)
        fixed (Guid* guidKey2 = &guidKey)
            return GetStringLength(guidKey2, pcchLength2);
    }

    internal unsafe HRESULT GetString(in Guid guidKey, Span<char> pwszValue, uint* pcchLength)
    {
        fixed (char* pwszValue2 = &pwszValue.GetPinnableReference())
        fixed (Guid* guidKey2 = &guidKey)
            return GetString(guidKey2, pwszValue2, (uint)pwszValue.Length, pcchLength);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetAllocatedString(in Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
    {
        fixed (uint* pcchLength2 = &pcchLength)
        fixed (PWSTR* ppwszValue2 = &ppwszValue)
        fixed (Guid* guidKey2 = &guidKey)
            return GetAllocatedString(guidKey2, ppwszValue2, pcchLength2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetBlobSize(in Guid guidKey, out uint pcbBlobSize)
    {
        fixed (uint* pcbBlobSize2 = &pcbBlobSize)
        fixed (Guid* guidKey2 = &guidKey)
            return GetBlobSize(guidKey2, pcbBlobSize2);
    }

    internal unsafe HRESULT GetBlob(in Guid guidKey, Span<byte> pBuf, uint* pcbBlobSize)
    {
        fixed (byte* pBuf2 = &pBuf.GetPinnableReference())
        fixed (Guid* guidKey2 = &guidKey)
            return GetBlob(guidKey2, pBuf2, (uint)pBuf.Length, pcbBlobSize);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetAllocatedBlob(in Guid guidKey, byte** ppBuf, out uint pcbSize)
    {
        fixed (uint* pcbSize2 = &pcbSize)
        fixed (Guid* guidKey2 = &guidKey)
            return GetAllocatedBlob(guidKey2, ppBuf, pcbSize2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetUnknown(in Guid guidKey, in Guid riid, out void* ppv)
    {
        fixed (void** ppv2 = &ppv)
        fixed (Guid* riid2 = &riid)
        fixed (Guid* guidKey2 = &guidKey)
            return GetUnknown(guidKey2, riid2, ppv2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetItem(in Guid guidKey, in Windows.Win32.System.Com.StructuredStorage.PROPVARIANT Value)
    {
        fixed (Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value2 = &Value)
        fixed (Guid* guidKey2 = &guidKey)
            return SetItem(guidKey2, Value2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT DeleteItem(in Guid guidKey)
    {
        fixed (Guid* guidKey2 = &guidKey)
            return DeleteItem(guidKey2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetUINT32(in Guid guidKey, uint unValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
            return SetUINT32(guidKey2, unValue);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetUINT64(in Guid guidKey, ulong unValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
            return SetUINT64(guidKey2, unValue);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetDouble(in Guid guidKey, double fValue)
    {
        fixed (Guid* guidKey2 = &guidKey)
            return SetDouble(guidKey2, fValue);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetGUID(in Guid guidKey, in Guid guidValue)
    {
        fixed (Guid* guidValue2 = &guidValue)
        fixed (Guid* guidKey2 = &guidKey)
            return SetGUID(guidKey2, guidValue2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetString(in Guid guidKey, string wszValue)
    {
        fixed (char* wszValue2 = wszValue)
        fixed (Guid* guidKey2 = &guidKey)
            return SetString(guidKey2, wszValue2);
    }

    internal unsafe HRESULT SetBlob(in Guid guidKey, ReadOnlySpan<byte> pBuf)
    {
        fixed (byte* pBuf2 = &pBuf.GetPinnableReference())
        fixed (Guid* guidKey2 = &guidKey)
            return SetBlob(guidKey2, pBuf2, (uint)pBuf.Length);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT SetUnknown(in Guid guidKey, Windows.Win32.System.Com.IUnknown* pUnknown)
    {
        fixed (Guid* guidKey2 = &guidKey)
            return SetUnknown(guidKey2, pUnknown);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetCount(out uint pcItems)
    {
        fixed (uint* pcItems2 = &pcItems)
            return GetCount(pcItems2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetItemByIndex(uint unIndex, out Guid pguidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue)
    {
        fixed (Guid* pguidKey2 = &pguidKey)
            return GetItemByIndex(unIndex, pguidKey2, pValue);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetType(out uint pmet)
    {
        fixed (uint* pmet2 = &pmet)
            return GetType(pmet2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetExtendedType(out Guid pguidExtendedType)
    {
        fixed (Guid* pguidExtendedType2 = &pguidExtendedType)
            return GetExtendedType(pguidExtendedType2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetStatus(out HRESULT phrStatus)
    {
        fixed (HRESULT* phrStatus2 = &phrStatus)
            return GetStatus(phrStatus2);
    }

    [OverloadResolutionPriority(1)]
    internal unsafe HRESULT GetValue(out Windows.Win32.System.Com.StructuredStorage.PROPVARIANT pvValue)
    {
        fixed (Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pvValue2 = &pvValue)
            return GetValue(pvValue2);
    }
}
