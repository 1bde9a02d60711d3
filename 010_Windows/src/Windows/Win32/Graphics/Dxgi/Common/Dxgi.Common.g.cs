namespace Windows.Win32.Graphics.Dxgi.Common;

internal enum DXGI_FORMAT : uint
{
    DXGI_FORMAT_UNKNOWN = 0U,
    DXGI_FORMAT_B8G8R8A8_UNORM = 87U,
}

internal enum DXGI_MODE_ROTATION
{
    DXGI_MODE_ROTATION_UNSPECIFIED = 0,
    DXGI_MODE_ROTATION_IDENTITY = 1,
    DXGI_MODE_ROTATION_ROTATE90 = 2,
    DXGI_MODE_ROTATION_ROTATE180 = 3,
    DXGI_MODE_ROTATION_ROTATE270 = 4,
}

internal enum DXGI_MODE_SCANLINE_ORDER
{
    DXGI_MODE_SCANLINE_ORDER_UNSPECIFIED = 0,
    DXGI_MODE_SCANLINE_ORDER_PROGRESSIVE = 1,
    DXGI_MODE_SCANLINE_ORDER_UPPER_FIELD_FIRST = 2,
    DXGI_MODE_SCANLINE_ORDER_LOWER_FIELD_FIRST = 3,
}

internal enum DXGI_MODE_SCALING
{
    DXGI_MODE_SCALING_UNSPECIFIED = 0,
    DXGI_MODE_SCALING_CENTERED = 1,
    DXGI_MODE_SCALING_STRETCHED = 2,
}

internal struct DXGI_RATIONAL
{
    internal uint Numerator;
    internal uint Denominator;
}

internal struct DXGI_SAMPLE_DESC
{
    internal uint Count;
    internal uint Quality;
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

internal struct DXGI_RGB
{
    internal float Red;
    internal float Green;
    internal float Blue;
}

[global::System.Runtime.CompilerServices.InlineArray(1025)]
internal struct __DXGI_RGB_1025
{
    internal DXGI_RGB _0;
}

internal struct DXGI_GAMMA_CONTROL
{
    internal DXGI_RGB Scale;
    internal DXGI_RGB Offset;
    internal __DXGI_RGB_1025 GammaCurve;
}

internal unsafe struct DXGI_GAMMA_CONTROL_CAPABILITIES
{
    internal Foundation.BOOL ScaleAndOffsetSupported;
    internal float MaxConvertedValue;
    internal float MinConvertedValue;
    internal uint NumGammaControlPoints;
    internal fixed float ControlPointPositions[1025];
}
