/*
 * Paints optional debug marks straight into a ScrollingCaptureImage's row memory after a fragment
 * is appended: a translucent horizontal line at the fragment's top row and a small label with the
 * fragment number. Digits come from 3-by-5 bit patterns drawn over a translucent dark box, and
 * every pixel write is clipped to the image width and the height passed in. Colors are 32-bit
 * values with alpha in the top byte; opaque colors are written directly, others are blended, and
 * each written pixel ends with alpha 255. AddFragment calls it while the image lock is held.
 */
using System;

namespace Dalvator
{
	internal sealed class ScrollingCaptureImageDebugOverlay
	{
		/// <summary>
		/// The top byte is 0x20, 32 of 255, so the line only tints the row it covers.
		/// </summary>
		private const uint FragmentBoundaryLineColor = 0x20FF0000;
		private const uint FragmentLabelBackgroundColor = 0xA0000000;
		private const uint FragmentLabelTextColor = 0xFFFFFFFF;

		/// <summary>
		/// Label layout in pixels: margin from the left edge and the fragment top, padding inside
		/// the box, and the size and gap of each digit.
		/// </summary>
		private const int FragmentLabelMargin = 2;
		private const int FragmentLabelPadding = 2;
		private const int FragmentDigitWidth = 3;
		private const int FragmentDigitHeight = 5;
		private const int FragmentDigitSpacing = 1;
		private const int FragmentDigitScale = 1;

		private readonly ScrollingCaptureImage image;
		/// <summary>
		/// Copied once; the image's width never changes.
		/// </summary>
		private readonly int width;

		public ScrollingCaptureImageDebugOverlay(ScrollingCaptureImage image)
		{
			this.image = image ?? throw new ArgumentNullException(nameof(image));
			this.width = image.Width;
		}

		public void DrawAddedFragmentDebugDecorations(int fragmentTopY, int imageHeight,
			bool drawFragmentBoundaryLine, int? fragmentIndex)
		{
			// No boundary line for a fragment that starts at row 0.
			if (drawFragmentBoundaryLine && fragmentTopY > 0) DrawHorizontalLine(fragmentTopY, imageHeight, FragmentBoundaryLineColor);
			if (fragmentIndex != null) DrawFragmentLabel(fragmentTopY, imageHeight, fragmentIndex.Value);
		}

		private unsafe void DrawHorizontalLine(int y, int imageHeight, uint color)
		{
			// The unsigned comparison rejects negative rows and rows at or past imageHeight in one
			// test.
			if ((uint)y >= (uint)imageHeight) return;

			byte alpha = (byte)(color >> 24);
			if (alpha == 0) return;

			uint* row = (uint*)image.GetRowPointerUnchecked(y);
			if (alpha == 255)
			{
				// Opaque color: the low three bytes are kept and alpha is forced to 255, skipping
				// the blend.
				uint xbgr = 0xFF000000 | (color & 0x00FFFFFF);
				for (int x = 0; x < width; x++) row[x] = xbgr;
				return;
			}

			for (int x = 0; x < width; x++) row[x] = BlendColor(row[x], color);
		}

		/// <summary>
		/// For index 42: two digits, text width 2 * 3 + 1 = 7, an 11-by-9 box at x 2 and
		/// fragmentTopY + 2, digits starting at x 4; the divisor 10 yields 4, then 2. A label near
		/// the image bottom is clipped by DrawFilledRectangle.
		/// </summary>
		private void DrawFragmentLabel(int fragmentTopY, int imageHeight, int fragmentIndex)
		{
			int digitCount = GetDigitCount(fragmentIndex);
			int textWidth = digitCount * FragmentDigitWidth + (digitCount - 1) * FragmentDigitSpacing;
			int textHeight = FragmentDigitHeight;
			int backgroundX = FragmentLabelMargin;
			int backgroundY = fragmentTopY + FragmentLabelMargin;
			int backgroundWidth = textWidth + FragmentLabelPadding * 2;
			int backgroundHeight = textHeight + FragmentLabelPadding * 2;
			DrawFilledRectangle(backgroundX, backgroundY, backgroundWidth, backgroundHeight,
				imageHeight, FragmentLabelBackgroundColor);

			int x = backgroundX + FragmentLabelPadding;
			int y = backgroundY + FragmentLabelPadding;
			int decimalDivisor = GetHighestDecimalDivisor(fragmentIndex);
			int remainingValue = fragmentIndex;
			// Takes digits from the most significant; index 0 still draws one digit because the
			// divisor starts at 1.
			while (decimalDivisor > 0)
			{
				int digit = remainingValue / decimalDivisor;
				remainingValue %= decimalDivisor;
				DrawDigit(digit, x, y, imageHeight, FragmentLabelTextColor);
				x += FragmentDigitWidth + FragmentDigitSpacing;
				decimalDivisor /= 10;
			}
		}

		private void DrawDigit(int digit, int x, int y, int imageHeight, uint color)
		{
			for (int row = 0; row < FragmentDigitHeight; row++)
			{
				int rowBits = GetDigitRowBits(digit, row);
				for (int column = 0; column < FragmentDigitWidth; column++)
				{
					// Bit 2 of a row pattern is the left column, bit 0 the right.
					int mask = 1 << (FragmentDigitWidth - 1 - column);
					if ((rowBits & mask) != 0) DrawFilledRectangle(
						x + column, y + row, FragmentDigitScale, FragmentDigitScale, imageHeight, color);
				}
			}
		}

		private unsafe void DrawFilledRectangle(int x, int y, int rectWidth, int rectHeight, int imageHeight, uint color)
		{
			if (rectWidth <= 0 || rectHeight <= 0) return;

			byte alpha = (byte)(color >> 24);
			if (alpha == 0) return;

			// Clips to columns 0 through width - 1 and rows 0 through imageHeight - 1; a rectangle
			// fully outside draws nothing.
			int left = Math.Max(0, x);
			int top = Math.Max(0, y);
			int right = Math.Min(width, x + rectWidth);
			int bottom = Math.Min(imageHeight, y + rectHeight);
			if (left >= right || top >= bottom) return;

			if (alpha == 255)
			{
				uint xbgr = 0xFF000000 | (color & 0x00FFFFFF);
				for (int rectY = top; rectY < bottom; rectY++)
				{
					uint* row = (uint*)image.GetRowPointerUnchecked(rectY);
					for (int rectX = left; rectX < right; rectX++) row[rectX] = xbgr;
				}
				return;
			}

			for (int rectY = top; rectY < bottom; rectY++)
			{
				uint* row = (uint*)image.GetRowPointerUnchecked(rectY);
				for (int rectX = left; rectX < right; rectX++) row[rectX] = BlendColor(row[rectX], color);
			}
		}

		/// <summary>
		/// Blends byte by byte, pairing each destination byte with the source byte at the same bit
		/// position, as (dst * (255 - a) + src * a + 127) / 255. With a = 0xA0 (160), dst 200 and
		/// src 0: (200 * 95 + 127) / 255 = 75. The result always has alpha 255.
		/// </summary>
		private static uint BlendColor(uint dstColor, uint srcColor)
		{
			byte srcAlpha = (byte)(srcColor >> 24);
			if (srcAlpha == 0) return dstColor;

			byte srcRed = (byte)(srcColor >> 16);
			byte srcGreen = (byte)(srcColor >> 8);
			byte srcBlue = (byte)srcColor;
			if (srcAlpha == 255) return 0xFF000000 | ((uint)srcRed << 16) | ((uint)srcGreen << 8) | srcBlue;

			int dstAlpha = 255 - srcAlpha;
			byte dstRed = (byte)dstColor;
			byte dstGreen = (byte)(dstColor >> 8);
			byte dstBlue = (byte)(dstColor >> 16);
			byte blendedBlue = (byte)((dstRed * dstAlpha + srcBlue * srcAlpha + 127) / 255);
			byte blendedGreen = (byte)((dstGreen * dstAlpha + srcGreen * srcAlpha + 127) / 255);
			byte blendedRed = (byte)((dstBlue * dstAlpha + srcRed * srcAlpha + 127) / 255);
			return 0xFF000000 | ((uint)blendedRed << 16) | ((uint)blendedGreen << 8) | blendedBlue;
		}

		/// <summary>
		/// Counts the decimal digits of a non-negative value: 305 gives 3, 0 gives 1.
		/// </summary>
		private static int GetDigitCount(int value)
		{
			int digitCount = 1;
			while (value >= 10)
			{
				value /= 10;
				digitCount++;
			}
			return digitCount;
		}

		/// <summary>
		/// Largest power of ten not above the value: 305 gives 100, 7 gives 1.
		/// </summary>
		private static int GetHighestDecimalDivisor(int value)
		{
			int highestDecimalDivisor = 1;
			while (value >= 10)
			{
				value /= 10;
				highestDecimalDivisor *= 10;
			}
			return highestDecimalDivisor;
		}

		/// <summary>
		/// Returns a 3-bit row mask for digits 0 to 9 and rows 0 to 4; any other digit or row gives
		/// 0, leaving it blank.
		/// </summary>
		private static int GetDigitRowBits(int digit, int row)
		{
			switch (digit)
			{
				case 0: return row switch
				{
					0 => 0b111,
					1 => 0b101,
					2 => 0b101,
					3 => 0b101,
					4 => 0b111,
					_ => 0
				};
				case 1: return row switch
				{
					0 => 0b010,
					1 => 0b110,
					2 => 0b010,
					3 => 0b010,
					4 => 0b111,
					_ => 0
				};
				case 2: return row switch
				{
					0 => 0b111,
					1 => 0b001,
					2 => 0b111,
					3 => 0b100,
					4 => 0b111,
					_ => 0
				};
				case 3: return row switch
				{
					0 => 0b111,
					1 => 0b001,
					2 => 0b111,
					3 => 0b001,
					4 => 0b111,
					_ => 0
				};
				case 4: return row switch
				{
					0 => 0b101,
					1 => 0b101,
					2 => 0b111,
					3 => 0b001,
					4 => 0b001,
					_ => 0
				};
				case 5: return row switch
				{
					0 => 0b111,
					1 => 0b100,
					2 => 0b111,
					3 => 0b001,
					4 => 0b111,
					_ => 0
				};
				case 6: return row switch
				{
					0 => 0b111,
					1 => 0b100,
					2 => 0b111,
					3 => 0b101,
					4 => 0b111,
					_ => 0
				};
				case 7: return row switch
				{
					0 => 0b111,
					1 => 0b001,
					2 => 0b001,
					3 => 0b001,
					4 => 0b001,
					_ => 0
				};
				case 8: return row switch
				{
					0 => 0b111,
					1 => 0b101,
					2 => 0b111,
					3 => 0b101,
					4 => 0b111,
					_ => 0
				};
				case 9: return row switch
				{
					0 => 0b111,
					1 => 0b101,
					2 => 0b111,
					3 => 0b001,
					4 => 0b111,
					_ => 0
				};
			}
			return 0;
		}
	}
}
