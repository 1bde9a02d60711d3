using System;
using System.Buffers;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AudioVideoCore
{
    /// <summary>
    /// Provides extension methods for <see cref="RawImage"/>.
    /// </summary>
    public static class RawImageExtensions
    {
        /// <summary>
        /// Draws <paramref name="image"/> onto the <paramref name="baseImage"/> starting at the given <paramref name="point"/>.
        /// </summary>
        /// <param name="baseImage">The base image.</param>
        /// <param name="image">The image to draw on the base image.</param>
        /// <param name="point">The left top corner of the image location at the base image.</param>
        /// <exception cref="ArgumentException"/>
        public static unsafe void DrawImage(this RawImage baseImage, RawImage image, Point point)
        {
            // baseImage is checked by the Bitmap overload this calls.
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            if (image.Format.PixelFormat != PixelFormat.BGRA)
                throw new ArgumentException($"Pixel format of image must be {PixelFormat.BGRA}.", nameof(image));
            using MemoryHandle imageHandle = image.Data[0].Pin();
            using Bitmap imageBitmap = new Bitmap(image.Format.Width, image.Format.Height, image.Stride[0], System.Drawing.Imaging.PixelFormat.Format32bppArgb, new IntPtr(imageHandle.Pointer));
            // The Bitmap reads the pinned buffer in place. Both using declarations last to the end
            // of the method and are disposed in reverse order, so the Bitmap is released before
            // the pin.
            baseImage.DrawImage(imageBitmap, point);
        }

        /// <summary>
        /// Draws <paramref name="bitmap"/> onto the <paramref name="baseImage"/> starting at the given <paramref name="point"/>.
        /// </summary>
        /// <param name="baseImage">The base image.</param>
        /// <param name="bitmap">The bitmap to draw on the base image.</param>
        /// <param name="point">The left top corner of the bitmap location at the base image.</param>
        /// <exception cref="ArgumentException"/>
        public static unsafe void DrawImage(this RawImage baseImage, Bitmap bitmap, Point point)
        {
            if (baseImage == null)
                throw new ArgumentNullException(nameof(baseImage));
            if (bitmap == null)
                throw new ArgumentNullException(nameof(bitmap));
            // BGRA matches the in-memory byte order GDI+ uses for 32-bit pixels on little-endian
            // systems, so the buffer can be wrapped directly.
            if (baseImage.Format.PixelFormat != PixelFormat.BGRA)
                throw new ArgumentException($"Pixel format of base image must be {PixelFormat.BGRA}.", nameof(baseImage));
            if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                throw new ArgumentException($"Pixel format of bitmap must be {System.Drawing.Imaging.PixelFormat.Format32bppArgb}.", nameof(bitmap));

            using MemoryHandle baseImageHandle = baseImage.Data[0].Pin();
            using Bitmap baseBitmap = new Bitmap(baseImage.Format.Width, baseImage.Format.Height, baseImage.Stride[0], System.Drawing.Imaging.PixelFormat.Format32bppRgb, new IntPtr(baseImageHandle.Pointer));
            using Graphics graphics = Graphics.FromImage(baseBitmap);
            // Drawing writes straight into baseImage's memory, blending the bitmap's alpha. The
            // base is wrapped without alpha, and parts of the bitmap outside it are clipped.
            graphics.DrawImage(bitmap, point);
        }

        /// <summary>
        /// Performs bitwise XOR operation between the <paramref name="image"/> and the <paramref name="baseImage"/>. The <paramref name="point"/> 
        /// determines the location of the left top corner of the image on the base image.
        /// </summary>
        /// <param name="baseImage">The image with this instance will be updated.</param>
        /// <param name="image">The other image.</param>
        /// <param name="point">Location of the part of this image to process in the <paramref name="baseImage"/>.</param>
        public static unsafe void XorImage(this RawImage baseImage, RawImage image, Point point)
        {
            if (baseImage == null)
                throw new ArgumentNullException(nameof(baseImage));
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            if (baseImage.Format.PixelFormat != PixelFormat.BGRA)
                throw new ArgumentException($"Pixel format of base image must be {PixelFormat.BGRA}.", nameof(baseImage));
            if (image.Format.PixelFormat != PixelFormat.BGRA)
                throw new ArgumentException($"Pixel format of image must be {PixelFormat.BGRA}.", nameof(image));

            Rectangle baseRect = new Rectangle(0, 0, baseImage.Format.Width, baseImage.Format.Height);
            Rectangle srcRect = new Rectangle(point.X, point.Y, image.Format.Width, image.Format.Height);
            // Only the overlap of the two rectangles is processed, so the image may extend past
            // any edge of the base. No overlap returns early.
            Rectangle workRect = Rectangle.Intersect(baseRect, srcRect);
            if (workRect.IsEmpty)
                return;

            using MemoryHandle baseHandle = baseImage.Data[0].Pin();
            using MemoryHandle srcHandle = image.Data[0].Pin();

            byte* baseData = (byte*)baseHandle.Pointer + workRect.Top * baseImage.Stride[0] + workRect.Left * 4;
            // A negative coordinate means the image starts outside the base, so its first -Y rows
            // and -X pixels are skipped. Example: point (-3, 2) starts at base row 2, column 0 and
            // image row 0, column 3.
            byte* srcData = (byte*)srcHandle.Pointer + (point.Y < 0 ? -point.Y : 0) * image.Stride[0] + (point.X < 0 ? -point.X : 0) * 4;

            for (int y = 0; y < workRect.Height; y++)
            {
                for (int x = 0; x < workRect.Width; x++)
                {
                    // All 32 bits are XORed, alpha included. Applying the same image at the same
                    // point again restores the base.
                    int* ptr = (int*)baseData + x;
                    *ptr = (int)((uint)*ptr ^ *((uint*)srcData + x));
                }
                // Each pointer advances by its own image's stride, since the two images can have
                // different row lengths.
                baseData += baseImage.Stride[0];
                srcData += image.Stride[0];
            }

        }
    }
}
