/*
 * Backs a BGRA or BGRX image with a named memory-mapped region so that the same pixels can be
 * opened by name. One constructor creates a new region under a GUID-based name, and the other
 * opens an existing region and checks its size. Both hold a raw pointer into the view, exposed as
 * the single Data plane, until Dispose releases it.
 */
using Common;

using System;
using System.Buffers;

namespace AudioVideoCore {
    public class SharedMemoryRawImage : RawImage {
        readonly System.IO.MemoryMappedFiles.MemoryMappedFile memoryMappedFile;
        readonly System.IO.MemoryMappedFiles.MemoryMappedViewAccessor memoryMappedViewAccessor;
        public string SharedMemoryName { get; }

        public unsafe SharedMemoryRawImage(ImageFormat format) : base(format) {
            if (!format.PixelFormat.In(new[] { PixelFormat.BGRA, PixelFormat.BGRX })) {
                throw new ArgumentException($"Unsupported pixel format {format.PixelFormat}.", nameof(format));
            }

            try {
                // The GUID keeps names from colliding; passing SharedMemoryName to the second
                // constructor opens the same memory.
                SharedMemoryName = $"{nameof(SharedMemoryRawImage)}_{Guid.NewGuid()}";

                // Rows are packed at 4 bytes per pixel, so a 640 by 480 image needs 2560 times 480
                // = 1228800 bytes.
                var stride0 = format.Width * 4;
                var size = stride0 * format.Height;
                memoryMappedFile = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateNew(SharedMemoryName, size);
                memoryMappedViewAccessor = memoryMappedFile.CreateViewAccessor();

                byte* buffer = null;
                memoryMappedViewAccessor.SafeMemoryMappedViewHandle.AcquirePointer(ref buffer);

                Data = [new UnmanagedMemoryManager<byte>(buffer, size).Memory];
                Stride = [stride0];
            } catch {
                base.Dispose();
                throw;
            }
        }

        public unsafe SharedMemoryRawImage(ImageFormat format, string sharedMemoryName) : base(format) {
            if (format == null) {
                throw new ArgumentNullException(nameof(format));
            }

            if (!format.PixelFormat.In(new[] { PixelFormat.BGRA, PixelFormat.BGRX })) {
                throw new ArgumentException($"Unsupported pixel format {format.PixelFormat}.", nameof(format));
            }

            if (sharedMemoryName == null) {
                throw new ArgumentNullException(nameof(sharedMemoryName));
            }

            try {
                SharedMemoryName = sharedMemoryName;

                var stride0 = format.Width * 4;
                var size = stride0 * format.Height;
                memoryMappedFile = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(SharedMemoryName);
                memoryMappedViewAccessor = memoryMappedFile.CreateViewAccessor();

                // The view may be larger than the image, so only a smaller one is rejected.
                if (memoryMappedViewAccessor.Capacity < size) {
                    throw new InvalidOperationException("Shared memory size is less than image size.");
                }

                byte* buffer = null;
                memoryMappedViewAccessor.SafeMemoryMappedViewHandle.AcquirePointer(ref buffer);

                Data = [new UnmanagedMemoryManager<byte>(buffer, size).Memory];
                Stride = [stride0];
            } catch {
                base.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the raw handle without adding a reference, so the handle stays valid only while
        /// this object is not disposed.
        /// </summary>
        public IntPtr GetHandle() {
            return memoryMappedFile.SafeMemoryMappedFileHandle.DangerousGetHandle();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Data is set right after AcquirePointer, so a non-null Data means there is a
                // pointer to release.
                if (Data != null) {
                    memoryMappedViewAccessor.SafeMemoryMappedViewHandle.ReleasePointer();
                }

                memoryMappedViewAccessor?.Dispose();
                memoryMappedFile?.Dispose();
            }
        }
    }
}
