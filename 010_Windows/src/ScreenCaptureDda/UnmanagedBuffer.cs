/*
 * Owns one block of unmanaged memory that can only grow, and is reused for pointer shape data each
 * time a new shape arrives.
 */
using System;
using System.Runtime.InteropServices;
using Common;

namespace ScreenCaptureDda
{
    internal unsafe class UnmanagedBuffer : BaseDisposable
    {
        public byte* Ptr
        {
            get;
            private set;
        }

        public int Size
        {
            get;
            private set;
        }

        /// <summary>
        /// Growing frees the old block and allocates a new one, so existing contents are not kept.
        /// A request no larger than the current size keeps the block as it is.
        /// </summary>
        public void Enlarge(int newSize)
        {
            if (newSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(newSize), newSize, "New size must be positive.");
            }

            if (newSize > this.Size)
            {
                this.Free();
                this.Ptr = (byte*)Marshal.AllocHGlobal(newSize);
                this.Size = newSize;
            }
        }

        /// <summary>
        /// Resets Ptr and Size even if freeing throws, so a later Enlarge always allocates afresh.
        /// </summary>
        public void Free()
        {
            if (this.Ptr != null)
            {
                try
                {
                    Marshal.FreeHGlobal((nint)this.Ptr);
                }
                catch
                {
                }
                finally
                {
                    this.Ptr = null;
                    this.Size = 0;
                }
            }
        }

        /// <summary>
        /// Frees the block whatever the disposing flag, because the memory is unmanaged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Free();
        }
    }
}
