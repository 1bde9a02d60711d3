using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;

namespace Windows.Win32.Graphics.Direct3D11;

internal enum D3D11_USAGE
{
    D3D11_USAGE_DEFAULT = 0,
    D3D11_USAGE_IMMUTABLE = 1,
    D3D11_USAGE_DYNAMIC = 2,
    D3D11_USAGE_STAGING = 3,
}

[global::System.Flags]
internal enum D3D11_BIND_FLAG : uint
{
    D3D11_BIND_VERTEX_BUFFER = 0x1U,
    D3D11_BIND_INDEX_BUFFER = 0x2U,
    D3D11_BIND_CONSTANT_BUFFER = 0x4U,
    D3D11_BIND_SHADER_RESOURCE = 0x8U,
    D3D11_BIND_STREAM_OUTPUT = 0x10U,
    D3D11_BIND_RENDER_TARGET = 0x20U,
    D3D11_BIND_DEPTH_STENCIL = 0x40U,
    D3D11_BIND_UNORDERED_ACCESS = 0x80U,
}

[global::System.Flags]
internal enum D3D11_CPU_ACCESS_FLAG : uint
{
    D3D11_CPU_ACCESS_WRITE = 0x10000U,
    D3D11_CPU_ACCESS_READ = 0x20000U,
}

[global::System.Flags]
internal enum D3D11_CREATE_DEVICE_FLAG : uint
{
    D3D11_CREATE_DEVICE_SINGLETHREADED = 0x1U,
    D3D11_CREATE_DEVICE_DEBUG = 0x2U,
    D3D11_CREATE_DEVICE_BGRA_SUPPORT = 0x20U,
}

internal enum D3D11_MAP
{
    D3D11_MAP_READ = 1,
    D3D11_MAP_WRITE = 2,
    D3D11_MAP_READ_WRITE = 3,
    D3D11_MAP_WRITE_DISCARD = 4,
    D3D11_MAP_WRITE_NO_OVERWRITE = 5,
}

internal enum D3D11_RESOURCE_DIMENSION
{
    D3D11_RESOURCE_DIMENSION_UNKNOWN = 0,
    D3D11_RESOURCE_DIMENSION_BUFFER = 1,
    D3D11_RESOURCE_DIMENSION_TEXTURE1D = 2,
    D3D11_RESOURCE_DIMENSION_TEXTURE2D = 3,
    D3D11_RESOURCE_DIMENSION_TEXTURE3D = 4,
}

internal enum D3D11_RTV_DIMENSION
{
    D3D11_RTV_DIMENSION_UNKNOWN = 0,
    D3D11_RTV_DIMENSION_BUFFER = 1,
    D3D11_RTV_DIMENSION_TEXTURE1D = 2,
    D3D11_RTV_DIMENSION_TEXTURE1DARRAY = 3,
    D3D11_RTV_DIMENSION_TEXTURE2D = 4,
    D3D11_RTV_DIMENSION_TEXTURE2DARRAY = 5,
    D3D11_RTV_DIMENSION_TEXTURE2DMS = 6,
    D3D11_RTV_DIMENSION_TEXTURE2DMSARRAY = 7,
    D3D11_RTV_DIMENSION_TEXTURE3D = 8,
}

internal enum D3D11_DSV_DIMENSION
{
    D3D11_DSV_DIMENSION_UNKNOWN = 0,
    D3D11_DSV_DIMENSION_TEXTURE1D = 1,
    D3D11_DSV_DIMENSION_TEXTURE1DARRAY = 2,
    D3D11_DSV_DIMENSION_TEXTURE2D = 3,
    D3D11_DSV_DIMENSION_TEXTURE2DARRAY = 4,
    D3D11_DSV_DIMENSION_TEXTURE2DMS = 5,
    D3D11_DSV_DIMENSION_TEXTURE2DMSARRAY = 6,
}

internal enum D3D11_UAV_DIMENSION
{
    D3D11_UAV_DIMENSION_UNKNOWN = 0,
    D3D11_UAV_DIMENSION_BUFFER = 1,
    D3D11_UAV_DIMENSION_TEXTURE1D = 2,
    D3D11_UAV_DIMENSION_TEXTURE1DARRAY = 3,
    D3D11_UAV_DIMENSION_TEXTURE2D = 4,
    D3D11_UAV_DIMENSION_TEXTURE2DARRAY = 5,
    D3D11_UAV_DIMENSION_TEXTURE3D = 8,
}

internal enum D3D11_FILL_MODE
{
    D3D11_FILL_WIREFRAME = 2,
    D3D11_FILL_SOLID = 3,
}

internal enum D3D11_CULL_MODE
{
    D3D11_CULL_NONE = 1,
    D3D11_CULL_FRONT = 2,
    D3D11_CULL_BACK = 3,
}

internal enum D3D11_BLEND
{
    D3D11_BLEND_ZERO = 1,
    D3D11_BLEND_ONE = 2,
    D3D11_BLEND_SRC_ALPHA = 5,
    D3D11_BLEND_INV_SRC_ALPHA = 6,
}

internal enum D3D11_BLEND_OP
{
    D3D11_BLEND_OP_ADD = 1,
    D3D11_BLEND_OP_SUBTRACT = 2,
    D3D11_BLEND_OP_REV_SUBTRACT = 3,
    D3D11_BLEND_OP_MIN = 4,
    D3D11_BLEND_OP_MAX = 5,
}

internal enum D3D11_FILTER
{
    D3D11_FILTER_MIN_MAG_MIP_POINT = 0,
    D3D11_FILTER_MIN_MAG_MIP_LINEAR = 0x15,
}

internal enum D3D11_TEXTURE_ADDRESS_MODE
{
    D3D11_TEXTURE_ADDRESS_WRAP = 1,
    D3D11_TEXTURE_ADDRESS_MIRROR = 2,
    D3D11_TEXTURE_ADDRESS_CLAMP = 3,
    D3D11_TEXTURE_ADDRESS_BORDER = 4,
    D3D11_TEXTURE_ADDRESS_MIRROR_ONCE = 5,
}

internal enum D3D11_COMPARISON_FUNC
{
    D3D11_COMPARISON_NEVER = 1,
    D3D11_COMPARISON_LESS = 2,
    D3D11_COMPARISON_EQUAL = 3,
    D3D11_COMPARISON_LESS_EQUAL = 4,
    D3D11_COMPARISON_GREATER = 5,
    D3D11_COMPARISON_NOT_EQUAL = 6,
    D3D11_COMPARISON_GREATER_EQUAL = 7,
    D3D11_COMPARISON_ALWAYS = 8,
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

internal unsafe struct D3D11_MAPPED_SUBRESOURCE
{
    internal void* pData;
    internal uint RowPitch;
    internal uint DepthPitch;
}

internal unsafe struct D3D11_SUBRESOURCE_DATA
{
    internal void* pSysMem;
    internal uint SysMemPitch;
    internal uint SysMemSlicePitch;
}

internal struct D3D11_VIEWPORT
{
    internal float TopLeftX;
    internal float TopLeftY;
    internal float Width;
    internal float Height;
    internal float MinDepth;
    internal float MaxDepth;
}

internal struct D3D11_RENDER_TARGET_BLEND_DESC
{
    internal BOOL BlendEnable;
    internal D3D11_BLEND SrcBlend;
    internal D3D11_BLEND DestBlend;
    internal D3D11_BLEND_OP BlendOp;
    internal D3D11_BLEND SrcBlendAlpha;
    internal D3D11_BLEND DestBlendAlpha;
    internal D3D11_BLEND_OP BlendOpAlpha;
    internal byte RenderTargetWriteMask;
}

internal struct D3D11_BLEND_DESC
{
    internal BOOL AlphaToCoverageEnable;
    internal BOOL IndependentBlendEnable;
    internal __D3D11_RENDER_TARGET_BLEND_DESC_8 RenderTarget;
}

internal unsafe struct D3D11_SAMPLER_DESC
{
    internal D3D11_FILTER Filter;
    internal D3D11_TEXTURE_ADDRESS_MODE AddressU;
    internal D3D11_TEXTURE_ADDRESS_MODE AddressV;
    internal D3D11_TEXTURE_ADDRESS_MODE AddressW;
    internal float MipLODBias;
    internal uint MaxAnisotropy;
    internal D3D11_COMPARISON_FUNC ComparisonFunc;
    internal fixed float BorderColor[4];
    internal float MinLOD;
    internal float MaxLOD;
}

internal struct D3D11_CLASS_INSTANCE_DESC
{
    internal uint InstanceId;
    internal uint InstanceIndex;
    internal uint TypeId;
    internal uint ConstantBuffer;
    internal uint BaseConstantBufferOffset;
    internal uint BaseTexture;
    internal uint BaseSampler;
    internal BOOL Created;
}

internal struct D3D11_UNORDERED_ACCESS_VIEW_DESC
{
    internal DXGI_FORMAT Format;
    internal D3D11_UAV_DIMENSION ViewDimension;
    internal _Anonymous_e__Union Anonymous;

    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
    internal struct _Anonymous_e__Union
    {
        [global::System.Runtime.InteropServices.FieldOffset(0)]
        internal D3D11_BUFFER_UAV Buffer;
        [global::System.Runtime.InteropServices.FieldOffset(0)]
        internal D3D11_TEX1D_UAV Texture1D;
        [global::System.Runtime.InteropServices.FieldOffset(0)]
        internal D3D11_TEX1D_ARRAY_UAV Texture1DArray;
        [global::System.Runtime.InteropServices.FieldOffset(0)]
        internal D3D11_TEX2D_UAV Texture2D;
        [global::System.Runtime.InteropServices.FieldOffset(0)]
        internal D3D11_TEX2D_ARRAY_UAV Texture2DArray;
        [global::System.Runtime.InteropServices.FieldOffset(0)]
        internal D3D11_TEX3D_UAV Texture3D;
    }
}

// Members of the view descriptions' unions.
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct D3D11_BUFFER_SRV
{
    [global::System.Runtime.InteropServices.FieldOffset(0)] internal uint FirstElement;
    [global::System.Runtime.InteropServices.FieldOffset(0)] internal uint ElementOffset;
    [global::System.Runtime.InteropServices.FieldOffset(4)] internal uint NumElements;
    [global::System.Runtime.InteropServices.FieldOffset(4)] internal uint ElementWidth;
}

[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct D3D11_BUFFER_RTV
{
    [global::System.Runtime.InteropServices.FieldOffset(0)] internal uint FirstElement;
    [global::System.Runtime.InteropServices.FieldOffset(0)] internal uint ElementOffset;
    [global::System.Runtime.InteropServices.FieldOffset(4)] internal uint NumElements;
    [global::System.Runtime.InteropServices.FieldOffset(4)] internal uint ElementWidth;
}

internal struct D3D11_BUFFEREX_SRV { internal uint FirstElement; internal uint NumElements; internal uint Flags; }
internal struct D3D11_BUFFER_UAV { internal uint FirstElement; internal uint NumElements; internal uint Flags; }
internal struct D3D11_TEX1D_SRV { internal uint MostDetailedMip; internal uint MipLevels; }
internal struct D3D11_TEX1D_ARRAY_SRV { internal uint MostDetailedMip; internal uint MipLevels; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2D_SRV { internal uint MostDetailedMip; internal uint MipLevels; }
internal struct D3D11_TEX2D_ARRAY_SRV { internal uint MostDetailedMip; internal uint MipLevels; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2DMS_SRV { internal uint UnusedField_NothingToDefine; }
internal struct D3D11_TEX2DMS_ARRAY_SRV { internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX3D_SRV { internal uint MostDetailedMip; internal uint MipLevels; }
internal struct D3D11_TEXCUBE_SRV { internal uint MostDetailedMip; internal uint MipLevels; }
internal struct D3D11_TEXCUBE_ARRAY_SRV { internal uint MostDetailedMip; internal uint MipLevels; internal uint First2DArrayFace; internal uint NumCubes; }
internal struct D3D11_TEX1D_RTV { internal uint MipSlice; }
internal struct D3D11_TEX1D_ARRAY_RTV { internal uint MipSlice; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2D_RTV { internal uint MipSlice; }
internal struct D3D11_TEX2D_ARRAY_RTV { internal uint MipSlice; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2DMS_RTV { internal uint UnusedField_NothingToDefine; }
internal struct D3D11_TEX2DMS_ARRAY_RTV { internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX3D_RTV { internal uint MipSlice; internal uint FirstWSlice; internal uint WSize; }
internal struct D3D11_TEX1D_DSV { internal uint MipSlice; }
internal struct D3D11_TEX1D_ARRAY_DSV { internal uint MipSlice; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2D_DSV { internal uint MipSlice; }
internal struct D3D11_TEX2D_ARRAY_DSV { internal uint MipSlice; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2DMS_DSV { internal uint UnusedField_NothingToDefine; }
internal struct D3D11_TEX2DMS_ARRAY_DSV { internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX1D_UAV { internal uint MipSlice; }
internal struct D3D11_TEX1D_ARRAY_UAV { internal uint MipSlice; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX2D_UAV { internal uint MipSlice; }
internal struct D3D11_TEX2D_ARRAY_UAV { internal uint MipSlice; internal uint FirstArraySlice; internal uint ArraySize; }
internal struct D3D11_TEX3D_UAV { internal uint MipSlice; internal uint FirstWSlice; internal uint WSize; }
