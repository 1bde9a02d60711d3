/*
 * Holds BGRA or BGRX pixels in one unmanaged block from Marshal.AllocHGlobal. The block is either
 * freshly allocated with packed rows or copied from a caller's pointer using the caller's stride,
 * and it is freed on dispose.
 */
using Common;

using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AudioVideoCore {
    public class UnmanagedRawImage : RawImage {
        public unsafe UnmanagedRawImage(ImageFormat format) : base(format) {
            if (!format.PixelFormat.In(new[] { PixelFormat.BGRA, PixelFormat.BGRX })) {
                throw new ArgumentException($"Unsupported pixel format {format.PixelFormat}.", nameof(format));
            }

            try {
                var stride0 = format.Width * 4;
                var size = format.Height * stride0;

                // AllocHGlobal does not clear memory, so pixel values are undefined until they are
                // written.
                var buffer = (byte*)Marshal.AllocHGlobal(size);

                Data = [new UnmanagedMemoryManager<byte>(buffer, size).Memory];
                Stride = [stride0];
            } catch {
                base.Dispose();
                throw;
            }
        }

        public unsafe UnmanagedRawImage(ImageFormat format, void* srcData, int stride) : base(format) {
            if (!format.PixelFormat.In(new[] { PixelFormat.BGRA, PixelFormat.BGRX })) {
                throw new ArgumentException($"Unsupported pixel format {format.PixelFormat}.", nameof(format));
            }

            if (srcData == null) {
                throw new ArgumentNullException(nameof(srcData));
            }

            if (stride <= 0) {
                throw new ArgumentException("Stride value must be positive.", nameof(stride));
            }

            try {
                // Copies Height times stride bytes, including any row padding; for example, 100
                // rows at a stride of 4096 take 409600 bytes.
                var size = format.Height * stride;

                var buffer = (byte*)Marshal.AllocHGlobal(size);

                new ReadOnlySpan<byte>(srcData, size).CopyTo(new Span<byte>(buffer, size));

                Data = [new UnmanagedMemoryManager<byte>(buffer, size).Memory];
                Stride = [stride];
            } catch {
                base.Dispose();
                throw;
            }
        }

        protected override unsafe void Dispose(bool disposing) {
            if (Data != null) {
                // Recovers the block's address from the pinned Data plane and frees it.
                using var handle = Data[0].Pin();
                Marshal.FreeHGlobal((IntPtr)handle.Pointer);
            }
        }
    }
}
