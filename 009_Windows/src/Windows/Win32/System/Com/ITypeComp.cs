using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

[Guid("00020403-0000-0000-C000-000000000046")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ITypeComp
{
    internal unsafe struct Vtbl
    {
        internal unsafe delegate* unmanaged[Stdcall]<ITypeComp*, Guid*, void**, HRESULT> QueryInterface_1;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeComp*, uint> AddRef_2;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeComp*, uint> Release_3;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeComp*, PWSTR, uint, ushort, ITypeInfo**, DESCKIND*, BINDPTR*, HRESULT> Bind_4;
        internal unsafe delegate* unmanaged[Stdcall]<ITypeComp*, PWSTR, uint, ITypeInfo**, ITypeComp**, HRESULT> BindType_5;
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

    /// <inheritdoc cref="ITypeComp.Bind(PWSTR, uint, ushort, ITypeInfo**, DESCKIND*, BINDPTR*)" />
    [OverloadResolutionPriority(1)]
    internal HRESULT Bind(PWSTR szName, uint lHashVal, ushort wFlags, ITypeInfo** ppTInfo, out DESCKIND pDescKind, out BINDPTR pBindPtr)
    {
        fixed (BINDPTR* pBindPtr2 = &pBindPtr)
        {
            fixed (DESCKIND* pDescKind2 = &pDescKind)
            {
                return Bind(szName, lHashVal, wFlags, ppTInfo, pDescKind2, pBindPtr2);
            }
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

    [Guid("00020403-0000-0000-C000-000000000046")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        HRESULT Bind(PWSTR szName, uint lHashVal, ushort wFlags, ITypeInfo** ppTInfo, DESCKIND* pDescKind, BINDPTR* pBindPtr);

        [PreserveSig]
        HRESULT BindType(PWSTR szName, uint lHashVal, ITypeInfo** ppTInfo, ITypeComp** ppTComp);
    }

    internal static readonly Guid IID_Guid = new Guid(132099u, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70);
}
