using global::Windows.Win32.Graphics.Direct3D;
using global::Windows.Win32.Graphics.Dxgi.Common;

namespace Windows.Win32.Graphics.Direct3D11
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal struct D3D11_DEPTH_STENCIL_VIEW_DESC
    {
        internal DXGI_FORMAT Format;
        internal D3D11_DSV_DIMENSION ViewDimension;
        internal uint Flags;
        internal _Anonymous_e__Union Anonymous;
        [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
        internal struct _Anonymous_e__Union
        {
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX1D_DSV Texture1D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX1D_ARRAY_DSV Texture1DArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2D_DSV Texture2D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2D_ARRAY_DSV Texture2DArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2DMS_DSV Texture2DMS;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2DMS_ARRAY_DSV Texture2DMSArray;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal struct D3D11_RASTERIZER_DESC
    {
        internal D3D11_FILL_MODE FillMode;
        internal D3D11_CULL_MODE CullMode;
        internal Foundation.BOOL FrontCounterClockwise;
        internal int DepthBias;
        internal float DepthBiasClamp;
        internal float SlopeScaledDepthBias;
        internal Foundation.BOOL DepthClipEnable;
        internal Foundation.BOOL ScissorEnable;
        internal Foundation.BOOL MultisampleEnable;
        internal Foundation.BOOL AntialiasedLineEnable;
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal struct D3D11_RENDER_TARGET_VIEW_DESC
    {
        internal DXGI_FORMAT Format;
        internal D3D11_RTV_DIMENSION ViewDimension;
        internal _Anonymous_e__Union Anonymous;
        [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
        internal struct _Anonymous_e__Union
        {
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_BUFFER_RTV Buffer;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX1D_RTV Texture1D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX1D_ARRAY_RTV Texture1DArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2D_RTV Texture2D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2D_ARRAY_RTV Texture2DArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2DMS_RTV Texture2DMS;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2DMS_ARRAY_RTV Texture2DMSArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX3D_RTV Texture3D;
        }
    }

    [global::System.FlagsAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal enum D3D11_RESOURCE_MISC_FLAG : int
    {
        D3D11_RESOURCE_MISC_GENERATE_MIPS = 0x1,
        D3D11_RESOURCE_MISC_SHARED = 0x2,
        D3D11_RESOURCE_MISC_TEXTURECUBE = 0x4,
        D3D11_RESOURCE_MISC_DRAWINDIRECT_ARGS = 0x10,
        D3D11_RESOURCE_MISC_BUFFER_ALLOW_RAW_VIEWS = 0x20,
        D3D11_RESOURCE_MISC_BUFFER_STRUCTURED = 0x40,
        D3D11_RESOURCE_MISC_RESOURCE_CLAMP = 0x80,
        D3D11_RESOURCE_MISC_SHARED_KEYEDMUTEX = 0x100,
        D3D11_RESOURCE_MISC_GDI_COMPATIBLE = 0x200,
        D3D11_RESOURCE_MISC_SHARED_NTHANDLE = 0x800,
        D3D11_RESOURCE_MISC_RESTRICTED_CONTENT = 0x1000,
        D3D11_RESOURCE_MISC_RESTRICT_SHARED_RESOURCE = 0x2000,
        D3D11_RESOURCE_MISC_RESTRICT_SHARED_RESOURCE_DRIVER = 0x4000,
        D3D11_RESOURCE_MISC_GUARDED = 0x8000,
        D3D11_RESOURCE_MISC_TILE_POOL = 0x20000,
        D3D11_RESOURCE_MISC_TILED = 0x40000,
        D3D11_RESOURCE_MISC_HW_PROTECTED = 0x80000,
        D3D11_RESOURCE_MISC_SHARED_DISPLAYABLE = 0x100000,
        D3D11_RESOURCE_MISC_SHARED_EXCLUSIVE_WRITER = 0x200000,
        D3D11_RESOURCE_MISC_NO_SHADER_ACCESS = 0x400000,
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal struct D3D11_SHADER_RESOURCE_VIEW_DESC
    {
        internal DXGI_FORMAT Format;
        internal D3D_SRV_DIMENSION ViewDimension;
        internal _Anonymous_e__Union Anonymous;
        [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
        internal struct _Anonymous_e__Union
        {
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_BUFFER_SRV Buffer;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX1D_SRV Texture1D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX1D_ARRAY_SRV Texture1DArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2D_SRV Texture2D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2D_ARRAY_SRV Texture2DArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2DMS_SRV Texture2DMS;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX2DMS_ARRAY_SRV Texture2DMSArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEX3D_SRV Texture3D;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEXCUBE_SRV TextureCube;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_TEXCUBE_ARRAY_SRV TextureCubeArray;
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            internal D3D11_BUFFEREX_SRV BufferEx;
        }
    }
}
