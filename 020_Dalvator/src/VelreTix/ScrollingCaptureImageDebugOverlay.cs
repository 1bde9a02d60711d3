/*
 * Overlays debug marks on a ScrollingCaptureImage by writing packed pixels straight into its rows
 * through pointers from GetRowPointerUnchecked. DrawAddedFragmentDebugDecorations is the only
 * public entry point. It may draw a translucent line across the first row of a newly added
 * fragment, and it may draw a dark label near that fragment's top-left corner showing its index in
 * a tiny built-in digit font. Lines, label backgrounds and digit pixels all reach the image
 * through DrawHorizontalLine or DrawFilledRectangle. Both bounds-check against the cached width
 * and the caller's imageHeight, and both call BlendColor for translucent colors.
 */
using System;

namespace VelreTix;

/// <summary>
/// Draws fragment-boundary debug decorations onto a <see cref="ScrollingCaptureImage"/>. It draws a boundary
/// line at the top of each added fragment and a fragment-index label inside the fragment.
/// </summary>
/// <remarks>
/// Pixels are packed <see cref="uint"/> values with alpha in the most significant byte, followed by red,
/// green and blue.
/// </remarks>
internal sealed class ScrollingCaptureImageDebugOverlay
{
    // Packed debug colors (alpha in the most significant byte).
    private const uint FragmentBoundaryLineColor = 0x20_ff0000;
    private const uint FragmentLabelBackgroundColor = 0xa0_000000;
    private const uint FragmentLabelTextColor = 0xffffffff;

    /// <summary>
    /// Label layout sizes, in pixels: the margin places the label away from the fragment's top-left
    /// corner, the padding surrounds the digits, and each digit is a 3-by-5 grid of cells, each
    /// drawn as a FragmentDigitScale-sized square.
    /// </summary>
    private const int FragmentLabelMargin = 2;
    private const int FragmentLabelPadding = 2;
    private const int FragmentDigitWidth = 3;
    private const int FragmentDigitHeight = 5;
    private const int FragmentDigitSpacing = 1;
    private const int FragmentDigitScale = 1;

    /// <summary>
    /// Rows of this image are written through unchecked pointers, so the clipping in the draw
    /// methods is what keeps every write inside the pixel buffer.
    /// </summary>
    private readonly ScrollingCaptureImage image;
    /// <summary>
    /// Read once here and then used as the row length by every drawing loop.
    /// </summary>
    private readonly int width;

    public ScrollingCaptureImageDebugOverlay(ScrollingCaptureImage image)
    {
        this.image = image ?? throw new ArgumentNullException(nameof(image));
        this.width = image.Width;
    }

    /// <summary>
    /// Draws a boundary line at the top row of an added fragment (if requested) and, if a fragment index is
    /// given, a label with that index inside the fragment.
    /// </summary>
    public void DrawAddedFragmentDebugDecorations(
        int fragmentTopY,
        int imageHeight,
        bool drawFragmentBoundaryLine,
        int? fragmentIndex)
    {
        // The line covers row fragmentTopY, the first row of the new fragment, so it marks where
        // it joins the earlier content; the label below is drawn whether or not the line is.
        if (drawFragmentBoundaryLine && fragmentTopY > 0) // Note: if fragmentTopY = 0, then no boundary line will be drawn.
        {
            DrawHorizontalLine(fragmentTopY, imageHeight, FragmentBoundaryLineColor);
        }

        if (fragmentIndex is not null)
        {
            DrawFragmentLabel(fragmentTopY, imageHeight, fragmentIndex.Value);
        }
    }

    private unsafe void DrawHorizontalLine(int y, int imageHeight, uint color)
    {
        // The unsigned casts reject both negative y and y at or beyond imageHeight in one
        // comparison, which is needed before taking an unchecked row pointer.
        if ((uint)y >= (uint)imageHeight)
        {
            return;
        }

        byte alpha = (byte)(color >> 24);
        if (alpha == 0)
        {
            return;
        }

        uint* row = (uint*)image.GetRowPointerUnchecked(y);

        // An opaque color needs no blending, so the pixel is simply overwritten with alpha forced
        // to 255, giving the same result as BlendColor's opaque branch.
        if (alpha == 255)
        {
            uint lineColor = 0xff00_0000u | (color & 0x00ff_ffffu);
            // This debug row is the boundary between the previously added pixels and the newly added fragment part.
            for (int x = 0; x < width; x++)
            {
                row[x] = lineColor;
            }
            return;
        }

        // Translucent colors, such as the boundary line color, are mixed with each existing pixel
        // in the row.
        for (int x = 0; x < width; x++)
        {
            row[x] = BlendColor(row[x], color);
        }
    }

    private void DrawFragmentLabel(int fragmentTopY, int imageHeight, int fragmentIndex)
    {
        // Example for index 12: digitCount is 2, bytesCount is (3 + 1) * 2 - 1 = 7, so the label
        // is 7 + 4 = 11 pixels wide and 5 + 4 = 9 pixels high, with its top-left at (2,
        // fragmentTopY + 2).
        int digitCount = GetDigitCount(fragmentIndex);
        int bytesCount = ((FragmentDigitWidth + FragmentDigitSpacing) * digitCount) - FragmentDigitSpacing;
        int bitsCount = FragmentDigitHeight;

        int labelX = FragmentLabelMargin;
        int labelY = fragmentTopY + FragmentLabelMargin;
        int labelWidth = bytesCount + (FragmentLabelPadding * 2);
        int labelHeight = bitsCount + (FragmentLabelPadding * 2);

        // The background is drawn before the digits so the text pixels land on top of it; clipping
        // in DrawFilledRectangle trims a label that runs past the image edges.
        DrawFilledRectangle(
            labelX,
            labelY,
            labelWidth,
            labelHeight,
            imageHeight,
            FragmentLabelBackgroundColor);

        int digitX = labelX + FragmentLabelPadding;
        int digitY = labelY + FragmentLabelPadding;

        // The divisor walks from the highest power of ten down to 1, so digits come out most
        // significant first; for 305 the divisor goes 100, 10, 1 and the digits are 3, 0, 5. Zero
        // gives divisor 1 and one digit 0. A negative index gives divisor 1 and a negative digit,
        // for which GetDigitRowBits returns 0, so no text pixels are drawn.
        for (int digitIndex = GetHighestDecimalDivisor(fragmentIndex); digitIndex > 0; digitIndex /= 10)
        {
            int digit = fragmentIndex / digitIndex;
            fragmentIndex %= digitIndex;

            DrawDigit(digit, digitX, digitY, imageHeight, FragmentLabelTextColor);
            digitX += FragmentDigitWidth + FragmentDigitSpacing;
        }
    }

    private void DrawDigit(int digit, int x, int y, int imageHeight, uint color)
    {
        for (int yOffset = 0; yOffset < FragmentDigitHeight; yOffset++)
        {
            // Each glyph row is a 3-bit mask in which the highest bit is the leftmost column.
            int rowBits = GetDigitRowBits(digit, yOffset);

            for (int xOffset = 0; xOffset < FragmentDigitWidth; xOffset++)
            {
                // For xOffset 0 the mask is 1 << 2 = 4, for 1 it is 2, and for 2 it is 1, so
                // columns read left to right from the high bit down.
                int bit = 1 << (FragmentDigitWidth - 1 - xOffset);
                bool isBitSet = (rowBits & bit) != 0;

                if (!isBitSet)
                {
                    continue;
                }

                // Each set cell is drawn as a small rectangle so that the scale constant and
                // clipping to the image are handled in one place.
                DrawFilledRectangle(
                    x + xOffset,
                    y + yOffset,
                    FragmentDigitScale,
                    FragmentDigitScale,
                    imageHeight,
                    color);
            }
        }
    }

    private unsafe void DrawFilledRectangle(
        int x,
        int y,
        int rectWidth,
        int rectHeight,
        int imageHeight,
        uint color)
    {
        // Empty or negative sizes draw nothing.
        if (rectWidth <= 0 || rectHeight <= 0)
        {
            return;
        }

        byte alpha = (byte)(color >> 24);
        if (alpha == 0)
        {
            return;
        }

        // The rectangle is clipped to the image: for x = -1 and rectWidth = 3, left becomes 0 and
        // right becomes 2, so only the two visible columns are written.
        int left = Math.Max(0, x);
        int top = Math.Max(0, y);
        int right = Math.Min(width, x + rectWidth);
        int bottom = Math.Min(imageHeight, y + rectHeight);

        // A rectangle lying entirely outside the image leaves nothing to write after clipping.
        if (left >= right || top >= bottom)
        {
            return;
        }

        // Opaque fill writes the color directly, with alpha forced to 255.
        if (alpha == 255)
        {
            uint fillColor = 0xff00_0000u | (color & 0x00ff_ffffu);

            for (int rowY = top; rowY < bottom; rowY++)
            {
                uint* row = (uint*)image.GetRowPointerUnchecked(rowY);

                for (int rowX = left; rowX < right; rowX++)
                {
                    row[rowX] = fillColor;
                }
            }

            return;
        }

        // Translucent fill, used for the label background, blends each covered pixel.
        for (int rowY = top; rowY < bottom; rowY++)
        {
            uint* row = (uint*)image.GetRowPointerUnchecked(rowY);

            for (int rowX = left; rowX < right; rowX++)
            {
                row[rowX] = BlendColor(row[rowX], color);
            }
        }
    }

    /// <summary>
    /// Alpha-blends a packed debug <paramref name="srcColor"/> (alpha in the most significant byte) over
    /// the destination <paramref name="dstColor"/>, returning a fully-opaque packed value.
    /// </summary>
    private static uint BlendColor(uint dstColor, uint srcColor)
    {
        // A fully transparent source leaves the destination unchanged, including its own alpha.
        byte alpha = (byte)(srcColor >> 24);
        if (alpha == 0)
        {
            return dstColor;
        }

        byte red = (byte)(srcColor >> 16);
        byte green = (byte)(srcColor >> 8);
        byte blue = (byte)(srcColor >> 0);

        if (alpha == 255)
        {
            return 0xff00_0000u | (((uint)red) << 16) | (((uint)green) << 8) | blue;
        }

        // Each channel becomes (dst * (255 - a) + src * a + 127) / 255, and the +127 rounds to
        // nearest instead of truncating. Example for the boundary color, alpha 32 and red 255,
        // over a black pixel: red = (0 * 223 + 255 * 32 + 127) / 255 = 8287 / 255 = 32.
        int inverseAlpha = 255 - alpha;

        byte dstBlue = (byte)(dstColor >> 0);
        byte dstGreen = (byte)(dstColor >> 8);
        byte dstRed = (byte)(dstColor >> 16);

        byte outBlue = (byte)(((dstBlue * inverseAlpha) + (blue * alpha) + 127) / 255);
        byte outGreen = (byte)(((dstGreen * inverseAlpha) + (green * alpha) + 127) / 255);
        byte outRed = (byte)(((dstRed * inverseAlpha) + (red * alpha) + 127) / 255);

        // The result is always opaque, whatever the destination's alpha was.
        return 0xff00_0000u | (((uint)outRed) << 16) | (((uint)outGreen) << 8) | outBlue;
    }

    /// <summary>
    /// Counts decimal digits of a non-negative value: 0 to 9 give 1, 305 gives 3. Any negative
    /// value gives 1.
    /// </summary>
    private static int GetDigitCount(int value)
    {
        int count = 1;

        while (value >= 10)
        {
            value /= 10;
            count++;
        }

        return count;
    }

    /// <summary>
    /// Returns the power of ten matching the leading digit, such as 100 for 305 and 1 for 0 to 9,
    /// for use as the starting divisor in DrawFragmentLabel.
    /// </summary>
    private static int GetHighestDecimalDivisor(int value)
    {
        int divisor = 1;

        while (value >= 10)
        {
            value /= 10;
            divisor *= 10;
        }

        return divisor;
    }

    /// <summary>
    /// Glyph lookup: returns the 3-bit mask for one of five rows of a decimal digit. Any digit
    /// outside 0 to 9 or any row outside 0 to 4 yields 0, which draws nothing.
    /// </summary>
    private static int GetDigitRowBits(int digit, int row)
    {
        return digit switch
        {
            0 => row switch
            {
                0 => 0b111,
                1 => 0b101,
                2 => 0b101,
                3 => 0b101,
                4 => 0b111,
                _ => 0,
            },
            1 => row switch
            {
                0 => 0b010,
                1 => 0b110,
                2 => 0b010,
                3 => 0b010,
                4 => 0b111,
                _ => 0,
            },
            2 => row switch
            {
                0 => 0b111,
                1 => 0b001,
                2 => 0b111,
                3 => 0b100,
                4 => 0b111,
                _ => 0,
            },
            3 => row switch
            {
                0 => 0b111,
                1 => 0b001,
                2 => 0b111,
                3 => 0b001,
                4 => 0b111,
                _ => 0,
            },
            4 => row switch
            {
                0 => 0b101,
                1 => 0b101,
                2 => 0b111,
                3 => 0b001,
                4 => 0b001,
                _ => 0,
            },
            5 => row switch
            {
                0 => 0b111,
                1 => 0b100,
                2 => 0b111,
                3 => 0b001,
                4 => 0b111,
                _ => 0,
            },
            6 => row switch
            {
                0 => 0b111,
                1 => 0b100,
                2 => 0b111,
                3 => 0b101,
                4 => 0b111,
                _ => 0,
            },
            7 => row switch
            {
                0 => 0b111,
                1 => 0b001,
                2 => 0b001,
                3 => 0b001,
                4 => 0b001,
                _ => 0,
            },
            8 => row switch
            {
                0 => 0b111,
                1 => 0b101,
                2 => 0b111,
                3 => 0b101,
                4 => 0b111,
                _ => 0,
            },
            9 => row switch
            {
                0 => 0b111,
                1 => 0b101,
                2 => 0b111,
                3 => 0b001,
                4 => 0b111,
                _ => 0,
            },
            _ => 0,
        };
    }
}
