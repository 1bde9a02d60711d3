/*
 * Raster-operation codes for BitBlt; the capturer uses SRCCOPY, which copies source pixels
 * unchanged.
 */
namespace Windows.Win32.Graphics.Gdi;

[Flags]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal enum ROP_CODE : uint
{
    BLACKNESS = 0x00000042u,
    NOTSRCERASE = 0x001100A6u,
    NOTSRCCOPY = 0x00330008u,
    SRCERASE = 0x00440328u,
    DSTINVERT = 0x00550009u,
    PATINVERT = 0x005A0049u,
    SRCINVERT = 0x00660046u,
    SRCAND = 0x008800C6u,
    MERGEPAINT = 0x00BB0226u,
    MERGECOPY = 0x00C000CAu,
    SRCCOPY = 0x00CC0020u,
    SRCPAINT = 0x00EE0086u,
    PATCOPY = 0x00F00021u,
    PATPAINT = 0x00FB0A09u,
    WHITENESS = 0x00FF0062u,
    /// <summary>
    /// CAPTUREBLT and NOMIRRORBITMAP are single high bits that can be OR'ed with an operation,
    /// hence Flags.
    /// </summary>
    CAPTUREBLT = 0x40000000u,
    NOMIRRORBITMAP = 0x80000000u,
}
