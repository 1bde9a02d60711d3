// Hand-written in the form CsWin32 emits: the vtable methods the code calls, at their slot index.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11;

[Guid("1841E5C8-16B0-489B-BCC8-44CFB0D5DEAE")]
internal unsafe partial struct ID3D11DeviceChild
{
    private void** lpVtbl;

    [ComImport]
    [Guid("1841E5C8-16B0-489B-BCC8-44CFB0D5DEAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        void GetDevice(ID3D11Device** ppDevice);

        [PreserveSig]
        HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData);

        [PreserveSig]
        HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData);

        [PreserveSig]
        HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData);
    }
}

[Guid("DC8E63F3-D12B-4952-B47B-5E45026A862D")]
internal unsafe partial struct ID3D11Resource
{
    private void** lpVtbl;

    [ComImport]
    [Guid("DC8E63F3-D12B-4952-B47B-5E45026A862D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : ID3D11DeviceChild.Interface
    {
        [PreserveSig]
        new void GetDevice(ID3D11Device** ppDevice);

        [PreserveSig]
        new HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData);

        [PreserveSig]
        new HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData);

        [PreserveSig]
        new HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData);

        [PreserveSig]
        void GetType(D3D11_RESOURCE_DIMENSION* pResourceDimension);

        [PreserveSig]
        void SetEvictionPriority(uint EvictionPriority);

        [PreserveSig]
        uint GetEvictionPriority();
    }
}

[Guid("DB6F6DDB-AC77-4E88-8253-819DF9BBF140")]
internal unsafe partial struct ID3D11Device
{
    private void** lpVtbl;

    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11Device*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT CreateBuffer(D3D11_BUFFER_DESC* pDesc, D3D11_SUBRESOURCE_DATA* pInitialData, ID3D11Buffer** ppBuffer) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, D3D11_BUFFER_DESC*, D3D11_SUBRESOURCE_DATA*, ID3D11Buffer**, HRESULT>)lpVtbl[3])((ID3D11Device*)Unsafe.AsPointer(ref this), pDesc, pInitialData, ppBuffer);
    internal HRESULT CreateTexture2D(D3D11_TEXTURE2D_DESC* pDesc, D3D11_SUBRESOURCE_DATA* pInitialData, ID3D11Texture2D** ppTexture2D) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, D3D11_TEXTURE2D_DESC*, D3D11_SUBRESOURCE_DATA*, ID3D11Texture2D**, HRESULT>)lpVtbl[5])((ID3D11Device*)Unsafe.AsPointer(ref this), pDesc, pInitialData, ppTexture2D);
    internal HRESULT CreateShaderResourceView(ID3D11Resource* pResource, D3D11_SHADER_RESOURCE_VIEW_DESC* pDesc, ID3D11ShaderResourceView** ppSRView) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, ID3D11Resource*, D3D11_SHADER_RESOURCE_VIEW_DESC*, ID3D11ShaderResourceView**, HRESULT>)lpVtbl[7])((ID3D11Device*)Unsafe.AsPointer(ref this), pResource, pDesc, ppSRView);
    internal HRESULT CreateRenderTargetView(ID3D11Resource* pResource, D3D11_RENDER_TARGET_VIEW_DESC* pDesc, ID3D11RenderTargetView** ppRTView) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, ID3D11Resource*, D3D11_RENDER_TARGET_VIEW_DESC*, ID3D11RenderTargetView**, HRESULT>)lpVtbl[9])((ID3D11Device*)Unsafe.AsPointer(ref this), pResource, pDesc, ppRTView);
    internal HRESULT CreateVertexShader(void* pShaderBytecode, nuint BytecodeLength, ID3D11ClassLinkage* pClassLinkage, ID3D11VertexShader** ppVertexShader) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, void*, nuint, ID3D11ClassLinkage*, ID3D11VertexShader**, HRESULT>)lpVtbl[12])((ID3D11Device*)Unsafe.AsPointer(ref this), pShaderBytecode, BytecodeLength, pClassLinkage, ppVertexShader);
    internal HRESULT CreatePixelShader(void* pShaderBytecode, nuint BytecodeLength, ID3D11ClassLinkage* pClassLinkage, ID3D11PixelShader** ppPixelShader) => ((delegate* unmanaged[Stdcall]<ID3D11Device*, void*, nuint, ID3D11ClassLinkage*, ID3D11PixelShader**, HRESULT>)lpVtbl[15])((ID3D11Device*)Unsafe.AsPointer(ref this), pShaderBytecode, BytecodeLength, pClassLinkage, ppPixelShader);

    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObjectLocal = &ppvObject)
        fixed (Guid* riidLocal = &riid)
            return QueryInterface(riidLocal, ppvObjectLocal);
    }

    [OverloadResolutionPriority(1)]
    internal HRESULT CreateTexture2D(in D3D11_TEXTURE2D_DESC pDesc, D3D11_SUBRESOURCE_DATA* pInitialData, ID3D11Texture2D** ppTexture2D)
    {
        fixed (D3D11_TEXTURE2D_DESC* pDescLocal = &pDesc)
            return CreateTexture2D(pDescLocal, pInitialData, ppTexture2D);
    }
}

[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
internal unsafe partial struct ID3D11DeviceContext
{
    private void** lpVtbl;

    internal void PSSetShaderResources(uint StartSlot, uint NumViews, ID3D11ShaderResourceView** ppShaderResourceViews) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, uint, uint, ID3D11ShaderResourceView**, void>)lpVtbl[8])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), StartSlot, NumViews, ppShaderResourceViews);
    internal void PSSetShader(ID3D11PixelShader* pPixelShader, ID3D11ClassInstance** ppClassInstances, uint NumClassInstances) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11PixelShader*, ID3D11ClassInstance**, uint, void>)lpVtbl[9])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pPixelShader, ppClassInstances, NumClassInstances);
    internal void VSSetShader(ID3D11VertexShader* pVertexShader, ID3D11ClassInstance** ppClassInstances, uint NumClassInstances) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11VertexShader*, ID3D11ClassInstance**, uint, void>)lpVtbl[11])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pVertexShader, ppClassInstances, NumClassInstances);
    internal void Draw(uint VertexCount, uint StartVertexLocation) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, uint, uint, void>)lpVtbl[13])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), VertexCount, StartVertexLocation);
    internal HRESULT Map(ID3D11Resource* pResource, uint Subresource, D3D11_MAP MapType, uint MapFlags, D3D11_MAPPED_SUBRESOURCE* pMappedResource) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11Resource*, uint, D3D11_MAP, uint, D3D11_MAPPED_SUBRESOURCE*, HRESULT>)lpVtbl[14])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pResource, Subresource, MapType, MapFlags, pMappedResource);
    internal void Unmap(ID3D11Resource* pResource, uint Subresource) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11Resource*, uint, void>)lpVtbl[15])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pResource, Subresource);
    internal void PSSetConstantBuffers(uint StartSlot, uint NumBuffers, ID3D11Buffer** ppConstantBuffers) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, uint, uint, ID3D11Buffer**, void>)lpVtbl[16])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), StartSlot, NumBuffers, ppConstantBuffers);
    internal void IASetPrimitiveTopology(D3D_PRIMITIVE_TOPOLOGY Topology) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, D3D_PRIMITIVE_TOPOLOGY, void>)lpVtbl[24])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), Topology);
    internal void OMSetRenderTargets(uint NumViews, ID3D11RenderTargetView** ppRenderTargetViews, ID3D11DepthStencilView* pDepthStencilView) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, uint, ID3D11RenderTargetView**, ID3D11DepthStencilView*, void>)lpVtbl[33])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), NumViews, ppRenderTargetViews, pDepthStencilView);
    internal void RSSetViewports(uint NumViewports, D3D11_VIEWPORT* pViewports) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, uint, D3D11_VIEWPORT*, void>)lpVtbl[44])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), NumViewports, pViewports);
    internal void CopySubresourceRegion(ID3D11Resource* pDstResource, uint DstSubresource, uint DstX, uint DstY, uint DstZ, ID3D11Resource* pSrcResource, uint SrcSubresource, D3D11_BOX* pSrcBox) => ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext*, ID3D11Resource*, uint, uint, uint, uint, ID3D11Resource*, uint, D3D11_BOX*, void>)lpVtbl[46])((ID3D11DeviceContext*)Unsafe.AsPointer(ref this), pDstResource, DstSubresource, DstX, DstY, DstZ, pSrcResource, SrcSubresource, pSrcBox);

    [OverloadResolutionPriority(1)]
    internal HRESULT Map(ID3D11Resource* pResource, uint Subresource, D3D11_MAP MapType, uint MapFlags, out D3D11_MAPPED_SUBRESOURCE pMappedResource)
    {
        fixed (D3D11_MAPPED_SUBRESOURCE* pMappedResourceLocal = &pMappedResource)
            return Map(pResource, Subresource, MapType, MapFlags, pMappedResourceLocal);
    }
}

[Guid("EA82E40D-51DC-4F33-93D4-DB7C9125AE8C")]
internal unsafe partial struct ID3D11PixelShader
{
    private void** lpVtbl;

}

[Guid("DFDBA067-0B8D-4865-875B-D7B4516CC164")]
internal unsafe partial struct ID3D11RenderTargetView
{
    private void** lpVtbl;

}

[Guid("9FDAC92A-1876-48C3-AFAD-25B94F84A9B6")]
internal unsafe partial struct ID3D11DepthStencilView
{
    private void** lpVtbl;

}

internal unsafe partial struct ID3D11Asynchronous
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11Asynchronous*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11Asynchronous*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11Asynchronous*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11Asynchronous*)Unsafe.AsPointer(ref this), guid, pData);
}

internal unsafe partial struct ID3D11BlendState
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11BlendState*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11BlendState*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11BlendState*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11BlendState*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetDesc(D3D11_BLEND_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11BlendState*, D3D11_BLEND_DESC*, void>)lpVtbl[7])((ID3D11BlendState*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11Buffer
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11Buffer*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11Buffer*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Buffer*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11Buffer*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Buffer*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11Buffer*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Buffer*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11Buffer*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetType(D3D11_RESOURCE_DIMENSION* pResourceDimension) => ((delegate* unmanaged[Stdcall]<ID3D11Buffer*, D3D11_RESOURCE_DIMENSION*, void>)lpVtbl[7])((ID3D11Buffer*)Unsafe.AsPointer(ref this), pResourceDimension);
    internal void GetDesc(D3D11_BUFFER_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11Buffer*, D3D11_BUFFER_DESC*, void>)lpVtbl[10])((ID3D11Buffer*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11ClassInstance
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetDesc(D3D11_CLASS_INSTANCE_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, D3D11_CLASS_INSTANCE_DESC*, void>)lpVtbl[8])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), pDesc);
    internal void GetInstanceName(PSTR pInstanceName, nuint* pBufferLength) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, PSTR, nuint*, void>)lpVtbl[9])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), pInstanceName, pBufferLength);
    internal void GetTypeName(PSTR pTypeName, nuint* pBufferLength) => ((delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, PSTR, nuint*, void>)lpVtbl[10])((ID3D11ClassInstance*)Unsafe.AsPointer(ref this), pTypeName, pBufferLength);
}

internal unsafe partial struct ID3D11ClassLinkage
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11ClassLinkage*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11ClassLinkage*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11ClassLinkage*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11ClassLinkage*)Unsafe.AsPointer(ref this), guid, pData);
}

internal unsafe partial struct ID3D11CommandList
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11CommandList*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11CommandList*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11CommandList*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11CommandList*)Unsafe.AsPointer(ref this), guid, pData);
}

internal unsafe partial struct ID3D11SamplerState
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11SamplerState*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11SamplerState*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11SamplerState*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11SamplerState*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11SamplerState*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11SamplerState*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11SamplerState*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11SamplerState*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetDesc(D3D11_SAMPLER_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11SamplerState*, D3D11_SAMPLER_DESC*, void>)lpVtbl[7])((ID3D11SamplerState*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11ShaderResourceView
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11ShaderResourceView*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11ShaderResourceView*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ShaderResourceView*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11ShaderResourceView*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ShaderResourceView*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11ShaderResourceView*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11ShaderResourceView*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11ShaderResourceView*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetDesc(D3D11_SHADER_RESOURCE_VIEW_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11ShaderResourceView*, D3D11_SHADER_RESOURCE_VIEW_DESC*, void>)lpVtbl[8])((ID3D11ShaderResourceView*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11Texture1D
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11Texture1D*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11Texture1D*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture1D*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11Texture1D*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture1D*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11Texture1D*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture1D*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11Texture1D*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetType(D3D11_RESOURCE_DIMENSION* pResourceDimension) => ((delegate* unmanaged[Stdcall]<ID3D11Texture1D*, D3D11_RESOURCE_DIMENSION*, void>)lpVtbl[7])((ID3D11Texture1D*)Unsafe.AsPointer(ref this), pResourceDimension);
    internal void GetDesc(D3D11_TEXTURE1D_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11Texture1D*, D3D11_TEXTURE1D_DESC*, void>)lpVtbl[10])((ID3D11Texture1D*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11Texture2D
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11Texture2D*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal uint AddRef() => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, uint>)lpVtbl[1])((ID3D11Texture2D*)Unsafe.AsPointer(ref this));
    internal HRESULT GetPrivateData(Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11Texture2D*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11Texture2D*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11Texture2D*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetType(D3D11_RESOURCE_DIMENSION* pResourceDimension) => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, D3D11_RESOURCE_DIMENSION*, void>)lpVtbl[7])((ID3D11Texture2D*)Unsafe.AsPointer(ref this), pResourceDimension);
    internal void GetDesc(D3D11_TEXTURE2D_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11Texture2D*, D3D11_TEXTURE2D_DESC*, void>)lpVtbl[10])((ID3D11Texture2D*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11Texture3D
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11Texture3D*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(global::System.Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11Texture3D*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(global::System.Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11Texture3D*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11Texture3D*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetType(D3D11_RESOURCE_DIMENSION* pResourceDimension) => ((delegate* unmanaged[Stdcall]<ID3D11Texture3D*, D3D11_RESOURCE_DIMENSION*, void>)lpVtbl[7])((ID3D11Texture3D*)Unsafe.AsPointer(ref this), pResourceDimension);
    internal void GetDesc(D3D11_TEXTURE3D_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11Texture3D*, D3D11_TEXTURE3D_DESC*, void>)lpVtbl[10])((ID3D11Texture3D*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11UnorderedAccessView
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11UnorderedAccessView*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(global::System.Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11UnorderedAccessView*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(global::System.Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11UnorderedAccessView*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11UnorderedAccessView*)Unsafe.AsPointer(ref this), guid, pData);
    internal void GetDesc(D3D11_UNORDERED_ACCESS_VIEW_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, D3D11_UNORDERED_ACCESS_VIEW_DESC*, void>)lpVtbl[8])((ID3D11UnorderedAccessView*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct ID3D11VertexShader
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11VertexShader*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(global::System.Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11VertexShader*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(global::System.Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11VertexShader*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11VertexShader*)Unsafe.AsPointer(ref this), guid, pData);
}

internal unsafe partial struct ID3D11View
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((ID3D11View*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT GetPrivateData(global::System.Guid* guid, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[4])((ID3D11View*)Unsafe.AsPointer(ref this), guid, pDataSize, pData);
    internal HRESULT SetPrivateData(global::System.Guid* guid, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[5])((ID3D11View*)Unsafe.AsPointer(ref this), guid, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* guid, IUnknown* pData) => ((delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, IUnknown*, HRESULT>)lpVtbl[6])((ID3D11View*)Unsafe.AsPointer(ref this), guid, pData);
}
