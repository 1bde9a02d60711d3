using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;

namespace Windows.Win32.Graphics.Dxgi;

[global::System.Flags]
internal enum DXGI_ENUM_MODES : uint
{
    DXGI_ENUM_MODES_INTERLACED = 1U,
    DXGI_ENUM_MODES_SCALING = 2U,
    DXGI_ENUM_MODES_STEREO = 4U,
    DXGI_ENUM_MODES_DISABLED_STEREO = 8U,
}

[global::System.Flags]
internal enum DXGI_USAGE : uint
{
    DXGI_USAGE_SHADER_INPUT = 0x10U,
    DXGI_USAGE_RENDER_TARGET_OUTPUT = 0x20U,
    DXGI_USAGE_BACK_BUFFER = 0x40U,
    DXGI_USAGE_SHARED = 0x80U,
    DXGI_USAGE_READ_ONLY = 0x100U,
    DXGI_USAGE_DISCARD_ON_PRESENT = 0x200U,
    DXGI_USAGE_UNORDERED_ACCESS = 0x400U,
}

internal enum DXGI_SWAP_EFFECT
{
    DXGI_SWAP_EFFECT_DISCARD = 0,
    DXGI_SWAP_EFFECT_SEQUENTIAL = 1,
    DXGI_SWAP_EFFECT_FLIP_SEQUENTIAL = 3,
    DXGI_SWAP_EFFECT_FLIP_DISCARD = 4,
}

[global::System.Flags]
internal enum DXGI_SWAP_CHAIN_FLAG
{
    DXGI_SWAP_CHAIN_FLAG_NONPREROTATED = 1,
    DXGI_SWAP_CHAIN_FLAG_ALLOW_MODE_SWITCH = 2,
    DXGI_SWAP_CHAIN_FLAG_GDI_COMPATIBLE = 4,
}

[global::System.Flags]
internal enum DXGI_ADAPTER_FLAG : uint
{
    DXGI_ADAPTER_FLAG_NONE = 0U,
    DXGI_ADAPTER_FLAG_REMOTE = 1U,
    DXGI_ADAPTER_FLAG_SOFTWARE = 2U,
}

[global::System.Flags]
internal enum DXGI_MAP_FLAGS : uint
{
    DXGI_MAP_READ = 1U,
    DXGI_MAP_WRITE = 2U,
    DXGI_MAP_DISCARD = 4U,
}

internal enum DXGI_OUTDUPL_POINTER_SHAPE_TYPE
{
    DXGI_OUTDUPL_POINTER_SHAPE_TYPE_MONOCHROME = 1,
    DXGI_OUTDUPL_POINTER_SHAPE_TYPE_COLOR = 2,
    DXGI_OUTDUPL_POINTER_SHAPE_TYPE_MASKED_COLOR = 4,
}

internal struct DXGI_ADAPTER_DESC
{
    internal __char_128 Description;
    internal uint VendorId;
    internal uint DeviceId;
    internal uint SubSysId;
    internal uint Revision;
    internal nuint DedicatedVideoMemory;
    internal nuint DedicatedSystemMemory;
    internal nuint SharedSystemMemory;
    internal LUID AdapterLuid;
}

internal struct DXGI_OUTPUT_DESC
{
    internal __char_32 DeviceName;
    internal RECT DesktopCoordinates;
    internal BOOL AttachedToDesktop;
    internal DXGI_MODE_ROTATION Rotation;
    internal Gdi.HMONITOR Monitor;
}

internal struct DXGI_MODE_DESC1
{
    internal uint Width;
    internal uint Height;
    internal DXGI_RATIONAL RefreshRate;
    internal DXGI_FORMAT Format;
    internal DXGI_MODE_SCANLINE_ORDER ScanlineOrdering;
    internal DXGI_MODE_SCALING Scaling;
    internal BOOL Stereo;
}

internal struct DXGI_FRAME_STATISTICS
{
    internal uint PresentCount;
    internal uint PresentRefreshCount;
    internal uint SyncRefreshCount;
    internal long SyncQPCTime;
    internal long SyncGPUTime;
}

internal struct DXGI_SURFACE_DESC
{
    internal uint Width;
    internal uint Height;
    internal DXGI_FORMAT Format;
    internal DXGI_SAMPLE_DESC SampleDesc;
}

internal unsafe struct DXGI_MAPPED_RECT
{
    internal int Pitch;
    internal byte* pBits;
}

internal struct DXGI_OUTDUPL_DESC
{
    internal DXGI_MODE_DESC ModeDesc;
    internal DXGI_MODE_ROTATION Rotation;
    internal BOOL DesktopImageInSystemMemory;
}

internal struct DXGI_OUTDUPL_POINTER_POSITION
{
    internal global::System.Drawing.Point Position;
    internal BOOL Visible;
}

internal struct DXGI_OUTDUPL_FRAME_INFO
{
    internal long LastPresentTime;
    internal long LastMouseUpdateTime;
    internal uint AccumulatedFrames;
    internal BOOL RectsCoalesced;
    internal BOOL ProtectedContentMaskedOut;
    internal DXGI_OUTDUPL_POINTER_POSITION PointerPosition;
    internal uint TotalMetadataBufferSize;
    internal uint PointerShapeBufferSize;
}

internal struct DXGI_OUTDUPL_POINTER_SHAPE_INFO
{
    internal uint Type;
    internal uint Width;
    internal uint Height;
    internal uint Pitch;
    internal global::System.Drawing.Point HotSpot;
}

internal struct DXGI_OUTDUPL_MOVE_RECT
{
    internal global::System.Drawing.Point SourcePoint;
    internal RECT DestinationRect;
}
