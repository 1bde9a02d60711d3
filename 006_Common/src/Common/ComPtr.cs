using System;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// 用来控制COM对象生命周期的包装类型。
    /// </summary>
    /// <typeparam name="T">COM对象的类型。</typeparam>
    public struct ComPtr<T> : IDisposable
        where T : unmanaged
    {
        /// <summary>
        /// 原始COM对象的指针。
        /// </summary>
        public unsafe T* Ptr { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComPtr{T}"/> struct.
        /// </summary>
        /// <param name="ptr">原始COM对象的指针。</param>
        public unsafe ComPtr(T* ptr)
        {
            // The constructor rejects null, but default(ComPtr<T>) still holds a null Ptr, and
            // Dispose accepts that.
            if (ptr == null) throw new ArgumentNullException(nameof(ptr));
            this.Ptr = ptr;
        }

        /// <summary>
        /// 隐式转换为<see cref="ComPtr{T}"/>。
        /// </summary>
        /// <param name="ptr">原始COM对象的指针。</param>
        public static unsafe implicit operator ComPtr<T>(T* ptr)
        {
            return new ComPtr<T>(ptr);
        }

        /// <summary>
        /// 隐式转换为指针。
        /// </summary>
        public static unsafe implicit operator T*(ComPtr<T> comPtr)
        {
            return comPtr.Ptr;
        }

        /// <inheritdoc/>
        public unsafe void Dispose()
        {
            // The null check makes a second Dispose on the same instance a no-op. Each copy of the
            // struct has its own Ptr, so nulling it affects only this instance.
            if (this.Ptr != null)
            {
                // Releases one COM reference.
                Marshal.Release((IntPtr)this.Ptr);
                this.Ptr = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
