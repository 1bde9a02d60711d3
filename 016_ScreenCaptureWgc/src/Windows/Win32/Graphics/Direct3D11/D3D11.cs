using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D
{
    internal enum D3D_DRIVER_TYPE
    {
        D3D_DRIVER_TYPE_UNKNOWN = 0,
    }

    internal enum D3D_FEATURE_LEVEL
    {
        D3D_FEATURE_LEVEL_9_1 = 37120,
        D3D_FEATURE_LEVEL_9_2 = 37376,
        D3D_FEATURE_LEVEL_9_3 = 37632,
        D3D_FEATURE_LEVEL_10_0 = 40960,
        D3D_FEATURE_LEVEL_10_1 = 41216,
        D3D_FEATURE_LEVEL_11_0 = 45056,
        D3D_FEATURE_LEVEL_11_1 = 45312,
    }
}

namespace Windows.Win32.Graphics.Direct3D11
{
    [Guid("DB6F6DDB-AC77-4E88-8253-819DF9BBF140")]
    internal unsafe partial struct ID3D11Device
    {
        private void** lpVtbl;

        internal HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged => ((IUnknown*)Unsafe.AsPointer(ref this))->QueryInterface(out ppv);

        internal HRESULT CreateTexture2D(in D3D11_TEXTURE2D_DESC pDesc, [Optional] D3D11_SUBRESOURCE_DATA* pInitialData, [Optional] ID3D11Texture2D** ppTexture2D)
        {
            fixed (D3D11_TEXTURE2D_DESC* pDescLocal = &pDesc)
            {
                return ((delegate* unmanaged[Stdcall]<ID3D11Device*, D3D11_TEXTURE2D_DESC*, D3D11_SUBRESOURCE_DATA*, ID3D11Texture2D**, HRESULT>)lpVtbl[5])((ID3D11Device*)Unsafe.AsPointer(ref this), pDescLocal, pInitialData, ppTexture2D);
            }
        }
    }

    [Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
    internal unsafe partial struct ID3D11DeviceContext
    {
        private void** lpVtbl;

        internal HRESULT Map(ID3D11Resource* pResource, uint Subresource, D3D11_MAP MapType, uint MapFlags, [Optional] D3D11_MAPPED_SUBRESOURCE* pMappedResource) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11Resource*, uint, D3D11_MAP, uint, D3D11_MAPPED_SUBRESOURCE*, HRESULT>)lpVtbl[14])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pResource, Subresource, MapType, MapFlags, pMappedResource);

        internal void Unmap(ID3D11Resource* pResource, uint Subresource) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11Resource*, uint, void>)lpVtbl[15])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pResource, Subresource);

        internal void CopySubresourceRegion(ID3D11Resource* pDstResource, uint DstSubresource, uint DstX, uint DstY, uint DstZ, ID3D11Resource* pSrcResource, uint SrcSubresource, in D3D11_BOX pSrcBox)
        {
            fixed (D3D11_BOX* pSrcBoxLocal = &pSrcBox)
            {
                ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11Resource*, uint, uint, uint, uint, ID3D11Resource*, uint, D3D11_BOX*, void>)lpVtbl[46])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pDstResource, DstSubresource, DstX, DstY, DstZ, pSrcResource, SrcSubresource, pSrcBoxLocal);
            }
        }
    }

    [Guid("DC8E63F3-D12B-4952-B47B-5E45026A862D")]
    internal partial struct ID3D11Resource
    {
    }

    [Guid("6F15AAF2-D208-4E89-9AB4-489535D34F9C")]
    internal unsafe partial struct ID3D11Texture2D
    {
        private void** lpVtbl;

        internal HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged => ((IUnknown*)Unsafe.AsPointer(ref this))->QueryInterface(out ppv);
    }

    internal struct D3D11_TEXTURE2D_DESC
    {
        internal uint Width;
        internal uint Height;
        internal uint MipLevels;
        internal uint ArraySize;
        internal DXGI_FORMAT Format;
        internal DXGI_SAMPLE_DESC SampleDesc;
        internal D3D11_USAGE Usage;
        internal uint BindFlags;
        internal D3D11_CPU_ACCESS_FLAG CPUAccessFlags;
        internal uint MiscFlags;
    }

    internal unsafe struct D3D11_SUBRESOURCE_DATA
    {
        internal void* pSysMem;
        internal uint SysMemPitch;
        internal uint SysMemSlicePitch;
    }

    internal unsafe struct D3D11_MAPPED_SUBRESOURCE
    {
        internal void* pData;
        internal uint RowPitch;
        internal uint DepthPitch;
    }

    internal struct D3D11_BOX
    {
        internal uint left;
        internal uint top;
        internal uint front;
        internal uint right;
        internal uint bottom;
        internal uint back;
    }

    [Flags]
    internal enum D3D11_CREATE_DEVICE_FLAG : uint
    {
        D3D11_CREATE_DEVICE_BGRA_SUPPORT = 32,
    }

    internal enum D3D11_USAGE
    {
        D3D11_USAGE_STAGING = 3,
    }

    [Flags]
    internal enum D3D11_CPU_ACCESS_FLAG
    {
        D3D11_CPU_ACCESS_WRITE = 65536,
        D3D11_CPU_ACCESS_READ = 131072,
    }

    internal enum D3D11_MAP
    {
        D3D11_MAP_READ = 1,
        D3D11_MAP_WRITE = 2,
    }
}
