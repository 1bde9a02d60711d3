/*
 * Explicit values fix each member's number, and FullHD60fps is numbered after UHD4K.
 */
namespace VelreTix;

public enum VideoQuality
{
    SD = 0,
    HD = 1,
    FullHD = 2,
    UHD4K = 3,
    FullHD60fps = 4
}
