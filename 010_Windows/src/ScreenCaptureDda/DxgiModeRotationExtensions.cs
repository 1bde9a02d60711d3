/*
 * Maps a DXGI output rotation to the program's Rotation value, with one case for each DXGI angle,
 * so callers can handle display orientation without using DXGI types.
 */
using Windows.Win32.Graphics.Dxgi.Common;

namespace ScreenCaptureDda
{
    internal static class DxgiModeRotationExtensions
    {
        public static Rotation ToRotation(this DXGI_MODE_ROTATION rotation)
        {
            switch (rotation)
            {
                case DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_IDENTITY:
                    return Rotation.None;

                case DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_ROTATE90:
                    return Rotation.CW90;

                case DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_ROTATE180:
                    return Rotation.CW180;

                case DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_ROTATE270:
                    return Rotation.CW270;

                // Any other value, including the unspecified rotation, is treated as no rotation
                // instead of raising an error.
                default:
                    return Rotation.None;
            }
        }
    }
}
