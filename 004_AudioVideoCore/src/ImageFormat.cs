/*
 * Describes a picture's size and pixel format as an immutable value whose constructor rejects a
 * non-positive width or height and an unset format. Equality compares all three fields, so two
 * separately built instances with the same values are equal and hash alike, and the operators also
 * accept null on either side.
 */
using System;
using System.Drawing;

namespace AudioVideoCore
{
    public class ImageFormat : IEquatable<ImageFormat>
    {
        public int Width { get; }
        public int Height { get; }
        public PixelFormat PixelFormat { get; }

        public ImageFormat(int width, int height, PixelFormat pixelFormat)
        {
            if (width <= 0)
                throw new ArgumentOutOfRangeException(nameof(width));
            if (height <= 0)
                throw new ArgumentOutOfRangeException(nameof(height));
            // None is rejected so that every instance has a format whose plane layout can be
            // looked up.
            if (pixelFormat == PixelFormat.None)
                throw new ArgumentException("Pixel format must be specified.", nameof(pixelFormat));

            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
        }

        public ImageFormat(Size size, PixelFormat pixelFormat)
            : this(size.Width, size.Height, pixelFormat)
        {
        }

        public bool Equals(ImageFormat other)
        {
            return other != null &&
                    Width == other.Width && Height == other.Height && PixelFormat == other.PixelFormat;
        }

        public override bool Equals(object obj) => Equals(obj as ImageFormat);

        public override int GetHashCode() => Width.GetHashCode() ^ Height.GetHashCode() ^ PixelFormat.GetHashCode();

        public static bool operator ==(ImageFormat left, ImageFormat right)
        {
            // When left is null, the result is true only if right is also null; otherwise the
            // field-wise Equals decides.
            return left?.Equals(right) ?? right is null;
        }

        public static bool operator !=(ImageFormat left, ImageFormat right)
        {
            return !(left == right);
        }

        public override string ToString() => $"{Width}x{Height}/{PixelFormat}";
    }
}
