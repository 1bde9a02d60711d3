using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32.Graphics.Dxgi
{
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
        internal HMONITOR Monitor;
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

    internal struct DXGI_FRAME_STATISTICS
    {
        internal uint PresentCount;
        internal uint PresentRefreshCount;
        internal uint SyncRefreshCount;
        internal long SyncQPCTime;
        internal long SyncGPUTime;
    }

    [Flags]
    internal enum DXGI_ADAPTER_FLAG { }

    [Flags]
    internal enum DXGI_MAP_FLAGS : uint { }

    [Flags]
    internal enum DXGI_USAGE : uint { }

    internal enum DXGI_SWAP_EFFECT { }

    [Flags]
    internal enum DXGI_SWAP_CHAIN_FLAG { }
}

namespace Windows.Win32.Graphics.Dxgi.Common
{
    internal struct DXGI_SAMPLE_DESC
    {
        internal uint Count;
        internal uint Quality;
    }

    internal struct DXGI_RATIONAL
    {
        internal uint Numerator;
        internal uint Denominator;
    }

    internal struct DXGI_MODE_DESC
    {
        internal uint Width;
        internal uint Height;
        internal DXGI_RATIONAL RefreshRate;
        internal DXGI_FORMAT Format;
        internal DXGI_MODE_SCANLINE_ORDER ScanlineOrdering;
        internal DXGI_MODE_SCALING Scaling;
    }

    internal enum DXGI_FORMAT
    {
        DXGI_FORMAT_B8G8R8A8_UNORM = 87,
    }

    internal enum DXGI_MODE_ROTATION
    {
        DXGI_MODE_ROTATION_UNSPECIFIED = 0,
        DXGI_MODE_ROTATION_IDENTITY = 1,
        DXGI_MODE_ROTATION_ROTATE90 = 2,
        DXGI_MODE_ROTATION_ROTATE180 = 3,
        DXGI_MODE_ROTATION_ROTATE270 = 4,
    }

    internal enum DXGI_MODE_SCANLINE_ORDER { }

    internal enum DXGI_MODE_SCALING { }
}
