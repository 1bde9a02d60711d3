using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Variant;

namespace Windows.Win32.System.Com;

[Guid("00020401-0000-0000-C000-000000000046")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ITypeInfo
{
    internal unsafe struct Vtbl
    {
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, Guid*, void**, HRESULT> QueryInterface_1;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint> AddRef_2;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint> Release_3;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, TYPEATTR**, HRESULT> GetTypeAttr_4;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, ITypeComp**, HRESULT> GetTypeComp_5;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint, FUNCDESC**, HRESULT> GetFuncDesc_6;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint, VARDESC**, HRESULT> GetVarDesc_7;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, int, BSTR*, uint, uint*, HRESULT> GetNames_8;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint, uint*, HRESULT> GetRefTypeOfImplType_9;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint, IMPLTYPEFLAGS*, HRESULT> GetImplTypeFlags_10;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, PWSTR*, uint, int*, HRESULT> GetIDsOfNames_11;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, void*, int, DISPATCH_FLAGS, DISPPARAMS*, VARIANT*, EXCEPINFO*, uint*, HRESULT> Invoke_12;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, int, BSTR*, BSTR*, uint*, BSTR*, HRESULT> GetDocumentation_13;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, int, INVOKEKIND, BSTR*, BSTR*, ushort*, HRESULT> GetDllEntry_14;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, uint, ITypeInfo**, HRESULT> GetRefTypeInfo_15;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, int, INVOKEKIND, void**, HRESULT> AddressOfMember_16;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, IUnknown*, Guid*, void**, HRESULT> CreateInstance_17;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, int, BSTR*, HRESULT> GetMops_18;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, ITypeLib**, uint*, HRESULT> GetContainingTypeLib_19;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, TYPEATTR*, void> ReleaseTypeAttr_20;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, FUNCDESC*, void> ReleaseFuncDesc_21;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeInfo*, VARDESC*, void> ReleaseVarDesc_22;
    }

    private unsafe void** lpVtbl;

    /// <inheritdoc cref="IUnknown.QueryInterface(Guid*, void**)" />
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

    /// <inheritdoc cref="ITypeInfo.GetTypeAttr(TYPEATTR**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetTypeAttr(out TYPEATTR* ppTypeAttr)
    {
        fixed (TYPEATTR** ppTypeAttr2 = &ppTypeAttr)
        {
            return GetTypeAttr(ppTypeAttr2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetFuncDesc(uint, FUNCDESC**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetFuncDesc(uint index, out FUNCDESC* ppFuncDesc)
    {
        fixed (FUNCDESC** ppFuncDesc2 = &ppFuncDesc)
        {
            return GetFuncDesc(index, ppFuncDesc2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetVarDesc(uint, VARDESC**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetVarDesc(uint index, out VARDESC* ppVarDesc)
    {
        fixed (VARDESC** ppVarDesc2 = &ppVarDesc)
        {
            return GetVarDesc(index, ppVarDesc2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetNames(int, BSTR*, uint, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetNames(int memid, out SysFreeStringSafeHandle rgBstrNames, uint cMaxNames, out uint pcNames)
    {
        BSTR[] __rgBstrNames_local = new BSTR[Math.Max(cMaxNames, 1u)];
        fixed (uint* pcNames2 = &pcNames)
        fixed (BSTR* __rgBstrNames_ptr = __rgBstrNames_local)
        {
            HRESULT result = GetNames(memid, __rgBstrNames_ptr, cMaxNames, pcNames2);
            rgBstrNames = new SysFreeStringSafeHandle((nint)__rgBstrNames_local[0], ownsHandle: true);
            for (int i = 1; i < __rgBstrNames_local.Length; i++)
            {
                new SysFreeStringSafeHandle((nint)__rgBstrNames_local[i], ownsHandle: true).Dispose();
            }

            return result;
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetRefTypeOfImplType(uint, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetRefTypeOfImplType(uint index, out uint pRefType)
    {
        fixed (uint* pRefType2 = &pRefType)
        {
            return GetRefTypeOfImplType(index, pRefType2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetImplTypeFlags(uint, IMPLTYPEFLAGS*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetImplTypeFlags(uint index, out IMPLTYPEFLAGS pImplTypeFlags)
    {
        fixed (IMPLTYPEFLAGS* pImplTypeFlags2 = &pImplTypeFlags)
        {
            return GetImplTypeFlags(index, pImplTypeFlags2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetIDsOfNames(PWSTR*, uint, int*)" />
    internal HRESULT GetIDsOfNames(ReadOnlySpan<PWSTR> rgszNames, Span<int> pMemId)
    {
        fixed (int* pMemId2 = &pMemId.GetPinnableReference())
        {
            fixed (PWSTR* rgszNames2 = &rgszNames.GetPinnableReference())
            {
                if (rgszNames.Length != pMemId.Length)
                {
                    throw new ArgumentException();
                }

                return GetIDsOfNames(rgszNames2, (uint)pMemId.Length, pMemId2);
            }
        }
    }

    /// <inheritdoc cref="ITypeInfo.Invoke(void*, int, DISPATCH_FLAGS, DISPPARAMS*, VARIANT*, EXCEPINFO*, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT Invoke(void* pvInstance, int memid, DISPATCH_FLAGS wFlags, ref DISPPARAMS pDispParams, out VARIANT pVarResult, out EXCEPINFO pExcepInfo, out uint puArgErr)
    {
        fixed (uint* puArgErr2 = &puArgErr)
        {
            fixed (EXCEPINFO* pExcepInfo2 = &pExcepInfo)
            {
                fixed (VARIANT* pVarResult2 = &pVarResult)
                {
                    fixed (DISPPARAMS* pDispParams2 = &pDispParams)
                    {
                        return Invoke(pvInstance, memid, wFlags, pDispParams2, pVarResult2, pExcepInfo2, puArgErr2);
                    }
                }
            }
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetDocumentation(int, BSTR*, BSTR*, uint*, BSTR*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetDocumentation(int memid, out SysFreeStringSafeHandle pBstrName, out SysFreeStringSafeHandle pBstrDocString, out uint pdwHelpContext, out SysFreeStringSafeHandle pBstrHelpFile)
    {
        BSTR pBstrName2;
        BSTR pBstrDocString2;
        BSTR pBstrHelpFile2;
        fixed (uint* pdwHelpContext2 = &pdwHelpContext)
        {
            HRESULT result = GetDocumentation(memid, &pBstrName2, &pBstrDocString2, pdwHelpContext2, &pBstrHelpFile2);
            pBstrName = new SysFreeStringSafeHandle((nint)pBstrName2, ownsHandle: true);
            pBstrDocString = new SysFreeStringSafeHandle((nint)pBstrDocString2, ownsHandle: true);
            pBstrHelpFile = new SysFreeStringSafeHandle((nint)pBstrHelpFile2, ownsHandle: true);
            return result;
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetDllEntry(int, INVOKEKIND, BSTR*, BSTR*, ushort*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetDllEntry(int memid, INVOKEKIND invKind, out SysFreeStringSafeHandle pBstrDllName, out SysFreeStringSafeHandle pBstrName, out ushort pwOrdinal)
    {
        BSTR pBstrDllName2;
        BSTR pBstrName2;
        fixed (ushort* pwOrdinal2 = &pwOrdinal)
        {
            HRESULT result = GetDllEntry(memid, invKind, &pBstrDllName2, &pBstrName2, pwOrdinal2);
            pBstrDllName = new SysFreeStringSafeHandle((nint)pBstrDllName2, ownsHandle: true);
            pBstrName = new SysFreeStringSafeHandle((nint)pBstrName2, ownsHandle: true);
            return result;
        }
    }

    /// <inheritdoc cref="ITypeInfo.AddressOfMember(int, INVOKEKIND, void**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT AddressOfMember(int memid, INVOKEKIND invKind, out void* ppv)
    {
        fixed (void** ppv2 = &ppv)
        {
            return AddressOfMember(memid, invKind, ppv2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.CreateInstance(IUnknown*, Guid*, void**)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT CreateInstance(IUnknown* pUnkOuter, in Guid riid, out void* ppvObj)
    {
        fixed (void** ppvObj2 = &ppvObj)
        {
            fixed (Guid* riid2 = &riid)
            {
                return CreateInstance(pUnkOuter, riid2, ppvObj2);
            }
        }
    }

    /// <inheritdoc cref="ITypeInfo.GetMops(int, BSTR*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetMops(int memid, out SysFreeStringSafeHandle pBstrMops)
    {
        BSTR pBstrMops2;
        HRESULT result = GetMops(memid, &pBstrMops2);
        pBstrMops = new SysFreeStringSafeHandle((nint)pBstrMops2, ownsHandle: true);
        return result;
    }

    /// <inheritdoc cref="ITypeInfo.GetContainingTypeLib(ITypeLib**, uint*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT GetContainingTypeLib(ITypeLib** ppTLib, out uint pIndex)
    {
        fixed (uint* pIndex2 = &pIndex)
        {
            return GetContainingTypeLib(ppTLib, pIndex2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.ReleaseTypeAttr(TYPEATTR*)" />
    [OverloadResolutionPriority(1)]
    internal void ReleaseTypeAttr(in TYPEATTR pTypeAttr)
    {
        fixed (TYPEATTR* pTypeAttr2 = &pTypeAttr)
        {
            ReleaseTypeAttr(pTypeAttr2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.ReleaseFuncDesc(FUNCDESC*)" />
    [OverloadResolutionPriority(1)]
    internal void ReleaseFuncDesc(in FUNCDESC pFuncDesc)
    {
        fixed (FUNCDESC* pFuncDesc2 = &pFuncDesc)
        {
            ReleaseFuncDesc(pFuncDesc2);
        }
    }

    /// <inheritdoc cref="ITypeInfo.ReleaseVarDesc(VARDESC*)" />
    [OverloadResolutionPriority(1)]
    internal void ReleaseVarDesc(in VARDESC pVarDesc)
    {
        fixed (VARDESC* pVarDesc2 = &pVarDesc)
        {
            ReleaseVarDesc(pVarDesc2);
        }
    }

    internal HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
    {
        Guid iid = typeof(T).GUID;
        void* p;
        HRESULT hr = QueryInterface(&iid, &p);
        if (hr.Succeeded)
        {
            ppv = (T*)p;
        }
        else
        {
            ppv = null;
        }

        return hr;
    }

    [Guid("00020401-0000-0000-C000-000000000046")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        HRESULT GetTypeAttr(TYPEATTR** ppTypeAttr);

        [PreserveSig]
        HRESULT GetTypeComp(ITypeComp** ppTComp);

        [PreserveSig]
        HRESULT GetFuncDesc(uint index, FUNCDESC** ppFuncDesc);

        [PreserveSig]
        HRESULT GetVarDesc(uint index, VARDESC** ppVarDesc);

        [PreserveSig]
        HRESULT GetNames(int memid, BSTR* rgBstrNames, uint cMaxNames, uint* pcNames);

        [PreserveSig]
        HRESULT GetRefTypeOfImplType(uint index, uint* pRefType);

        [PreserveSig]
        HRESULT GetImplTypeFlags(uint index, IMPLTYPEFLAGS* pImplTypeFlags);

        [PreserveSig]
        HRESULT GetIDsOfNames(PWSTR* rgszNames, uint cNames, int* pMemId);

        [PreserveSig]
        HRESULT Invoke(void* pvInstance, int memid, DISPATCH_FLAGS wFlags, DISPPARAMS* pDispParams, VARIANT* pVarResult, EXCEPINFO* pExcepInfo, uint* puArgErr);

        [PreserveSig]
        HRESULT GetDocumentation(int memid, [Optional] BSTR* pBstrName, [Optional] BSTR* pBstrDocString, uint* pdwHelpContext, [Optional] BSTR* pBstrHelpFile);

        [PreserveSig]
        HRESULT GetDllEntry(int memid, INVOKEKIND invKind, [Optional] BSTR* pBstrDllName, [Optional] BSTR* pBstrName, ushort* pwOrdinal);

        [PreserveSig]
        HRESULT GetRefTypeInfo(uint hRefType, ITypeInfo** ppTInfo);

        [PreserveSig]
        HRESULT AddressOfMember(int memid, INVOKEKIND invKind, void** ppv);

        [PreserveSig]
        HRESULT CreateInstance(IUnknown* pUnkOuter, Guid* riid, void** ppvObj);

        [PreserveSig]
        HRESULT GetMops(int memid, BSTR* pBstrMops);

        [PreserveSig]
        HRESULT GetContainingTypeLib(ITypeLib** ppTLib, uint* pIndex);

        [PreserveSig]
        void ReleaseTypeAttr(TYPEATTR* pTypeAttr);

        [PreserveSig]
        void ReleaseFuncDesc(FUNCDESC* pFuncDesc);

        [PreserveSig]
        void ReleaseVarDesc(VARDESC* pVarDesc);
    }

    internal static readonly Guid IID_Guid = new Guid(132097u, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70);
}
