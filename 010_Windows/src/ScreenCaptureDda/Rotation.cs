/*
 * Defines the four clockwise rotation steps in quarter turns.
 */
namespace ScreenCaptureDda
{
    internal enum Rotation
    {
        None = 0,
        CW90 = 1,
        CW180 = 2,
        CW270 = 3
    }
}
