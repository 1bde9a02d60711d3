using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi;

/// <summary>
/// Header followed by a colour table whose length depends on the allocation; on the stack it has
/// room for exactly one entry.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal struct BITMAPINFO
{
    internal BITMAPINFOHEADER bmiHeader;

    internal unsafe VariableLengthInlineArray<RGBQUAD> bmiColors;

    /// <summary>
    /// Gets the allocation size needed for the given number of elements.
    /// </summary>
    /// <param name="count">The number of elements intended to be used.</param>
    /// <returns>The allocation size that is needed to house the specified number of instances.</returns>
    internal static unsafe int SizeOf(int count)
    {
        // The base size already includes one RGBQUAD, so only entries beyond the first are added.
        // For example, a count of 256 gives the base size plus 255 × 4 bytes.
        int sizeOf = sizeof(BITMAPINFO);

        if (count > 1)
        {
            // Checked arithmetic makes an overflowing count throw instead of wrapping to a small
            // size.
            sizeOf += checked((count - 1) * sizeof(RGBQUAD));
        }
        else if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        return sizeOf;
    }
}
