using System;
using System.Collections.Generic;
using System.Linq;
using System.Buffers;
using Common;
using System.Runtime.CompilerServices;

namespace AudioVideoCore
{
    /// <summary>
    /// Allows management of uncompressed memory buffers containing decoded video data in various <see cref="PixelFormat">formats</see>.
    /// </summary>
    public class RawImage: BaseDisposable
    {
        /// <summary>
        /// Provides information about the actual data stored in this instance.
        /// </summary>
        /// <see cref="ImageFormat"/>
        public ImageFormat Format { get; }

        /// <summary>
        /// Data planes.
        /// </summary>
        /// <remarks>
        /// Different pixel formats have different number of planes, see <see cref="PixelFormatExtensions.GetPlaneCount"/>
        /// </remarks>
        public IReadOnlyList<Memory<byte>> Data { get; protected set; }

        /// <summary>
        /// Gets the stride of planes.
        /// </summary>
        /// <remarks>
        /// Stride is the length of one row of pixels in bytes including padding, if any.
        /// </remarks>
        public IReadOnlyList<int> Stride { get; protected set; }

        /// <summary>
        /// Constructs the instance from given plane <paramref name="data"/> and storage <paramref name="format"/> with custom layout specified by <paramref name="stride"/>.
        /// </summary>
        /// <param name="format">Information about actual data.</param>
        /// <param name="data">Plane data. The number of planes must correspond the number of planes required by the <paramref name="format"/>. See <see cref="PixelFormatExtensions.GetPlaneCount"/>.</param>
        /// <param name="stride">Number of bytes for each pixel row in each plane.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        public RawImage(ImageFormat format, IReadOnlyList<Memory<byte>> data, IReadOnlyList<int> stride)
        {
            if (format == null)
                throw new ArgumentNullException(nameof(format));
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (stride == null)
                throw new ArgumentNullException(nameof(stride));

            // GetPlaneCount throws for formats it does not know, before any plane checks run.
            int planeCount = format.PixelFormat.GetPlaneCount();

            if (data.Count != planeCount)
                throw new ArgumentException($"Invalid number of data planes for pixel format {format.PixelFormat}, expected: {planeCount}, actual: {data.Count}.", nameof(data));
            // Empty planes are rejected.
            if (data.Any(x => x.Length == 0))
                throw new ArgumentException("All data planes must have a non-zero size.", nameof(data));
            if (data.Count != stride.Count)
                throw new ArgumentException($"Data and stride lists must have the same size.", nameof(stride));
            if (stride.Any(x => x <= 0))
                throw new ArgumentException("All stride values must be positive.", nameof(stride));
            for (int i = 0; i < data.Count; i++)
            {
                // Each plane must be exactly its number of rows times its stride, with no extra tail.
                // Example: 640x480 BGRA with stride 2560 needs 1,228,800 bytes. The chroma planes
                // of the 4:2:0 formats (every plane after the first) hold half the rows, rounded up.
                int rows = i > 0 ? (format.Height + 1) / 2 : format.Height;
                if (rows * stride[i] != data[i].Length)
                    throw new ArgumentException("The sizes of all data planes must be equal to the plane height multiplied by the corresponding stride value.", nameof(stride));
            }

            Format = format;
            // The lists are kept by reference, not copied. Later changes by the caller show
            // through Data and Stride.
            Data = data;
            Stride = stride;
        }

        /// <summary>
        /// Constructs the instance from given plane data and storage <paramref name="format"/> with custom layout specified by <paramref name="stride"/>.
        /// </summary>
        /// <param name="format">Information about actual data.</param>
        /// <param name="data">Plane data. Does not take ownership. The image size must be equal to <paramref name="format"/> image size times <paramref name="stride"/>.</param>
        /// <param name="stride">Number of bytes for each pixel row.</param>
        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="ArgumentException"/>
        public unsafe RawImage(ImageFormat format, void* data, int stride)
        {
            if (format == null)
                throw new ArgumentNullException(nameof(format));
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            int planeCount = format.PixelFormat.GetPlaneCount();
            if (planeCount != 1)
                throw new ArgumentException($"Pixel format {format.PixelFormat} expects {planeCount} data planes but this constructor accepts only one data plane.", nameof(format));

            if (stride <= 0)
                throw new ArgumentOutOfRangeException(nameof(stride), stride, "Stride must be positive.");

            Format = format;
            // The pointer is wrapped as Height * stride bytes. That memory must stay valid for as
            // long as this image or its Data is in use.
            Data = new List<Memory<byte>> { new UnmanagedMemoryManager<byte>((byte*)data, format.Height * stride).Memory };
            Stride = new List<int> { stride };
        }

        /// <summary>
        /// Constructs the image with the specified <paramref name="format"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenience constructor for subclasses constructing their own data.
        /// </remarks>
        protected RawImage(ImageFormat format)
        {
            // Data and Stride stay null here. A subclass must set them through the protected
            // setters before they are read.
            Format = format ?? throw new ArgumentNullException(nameof(format));
        }

        /// <summary>
        /// Copies data from one image to another. Note that the function does not check image boundaries.
        /// </summary>
        /// <param name="srcData">Source image pixels.</param>
        /// <param name="srcStride">Source image stride (number of bytes in a pixel row).</param>
        /// <param name="dstData">Destination image pixels.</param>
        /// <param name="dstStride">Destination image stride (number of bytes in a pixel row).</param>
        /// <param name="rowSize">Number of bytes in a copied row.</param>
        /// <param name="rowCount">Number of rows to copy.</param>
        public static unsafe void CopyRegion(byte* srcData, int srcStride, byte* dstData, int dstStride, int rowSize, int rowCount)
        {
            if (srcData == null)
                throw new ArgumentNullException(nameof(srcData));
            if (dstData == null)
                throw new ArgumentNullException(nameof(dstData));
            // Negative strides are allowed so rows can be walked bottom-up. Only zero is rejected,
            // and the size checks below use the absolute value.
            if (srcStride == 0)
                throw new ArgumentOutOfRangeException(nameof(srcStride), "Source stride cannot be zero.");
            if (dstStride == 0)
                throw new ArgumentOutOfRangeException(nameof(dstStride), "Destination stride cannot be zero.");
            if (rowSize < 0)
                throw new ArgumentOutOfRangeException(nameof(rowSize), "Row size cannot be negative.");
            if (rowSize > Math.Abs(srcStride))
                throw new ArgumentOutOfRangeException(nameof(rowSize), "Row size cannot be greater than source stride.");
            if (rowSize > Math.Abs(dstStride))
                throw new ArgumentOutOfRangeException(nameof(rowSize), "Row size cannot be greater than destination stride.");
            if (rowCount < 0)
                throw new ArgumentOutOfRangeException(nameof(rowCount), "Row count cannot be negative.");

            // A zero row size copies nothing, and a zero row count skips the loop.
            if (rowSize == 0)
                return;

            // Runs exactly rowCount times.
            while(--rowCount >= 0)
            {
                Buffer.MemoryCopy(srcData, dstData, rowSize, rowSize);
                // Advancing by stride skips row padding, so bytes past rowSize in each destination
                // row are left untouched.
                srcData += srcStride;
                dstData += dstStride;
            }
        }
    }
}
