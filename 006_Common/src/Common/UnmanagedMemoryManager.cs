using System;
using System.Buffers;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// 用<see cref="Memory{T}"/>的方式访问非托管的内存，且不必固定内存。
    /// 但该类内存的生命周期需要外部来控制，保证调用该实例的方法时内存依然有效。
    /// </summary>
    /// <typeparam name="T">非托管内存里元素的类型。</typeparam>
    public sealed unsafe class UnmanagedMemoryManager<T> : MemoryManager<T>
        where T : unmanaged
    {
        private readonly T* _pointer;
        private readonly int _length;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnmanagedMemoryManager{T}"/> class.
        /// </summary>
        /// <param name="span">非托管的区域。</param>
        public UnmanagedMemoryManager(Span<T> span)
        {
            // Pinning ends with the fixed block while the pointer is kept, so the span must point
            // at memory the GC does not move.
            fixed (T* pointer = &MemoryMarshal.GetReference(span))
            {
                this._pointer = pointer;
                this._length = span.Length;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnmanagedMemoryManager{T}"/> class.
        /// </summary>
        /// <param name="pointer">非托管内存的首地址。</param>
        /// <param name="length">数组长度。</param>
        public UnmanagedMemoryManager(T* pointer, int length)
        {
            // Only the length is checked; the pointer is stored as given.
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            this._pointer = pointer;
            this._length = length;
        }

        /// <inheritdoc/>
        public override Span<T> GetSpan() => new Span<T>(this._pointer, this._length);

        /// <inheritdoc/>
        public override MemoryHandle Pin(int elementIndex = 0)
        {
            // Index must lie in [0, length), so a zero-length manager cannot be pinned.
            if (elementIndex < 0 || elementIndex >= this._length) throw new ArgumentOutOfRangeException(nameof(elementIndex));
            // The handle carries only the address and no pinnable owner, so disposing it never
            // reaches Unpin; the memory's lifetime stays with the caller.
            return new MemoryHandle(this._pointer + elementIndex);
        }

        /// <inheritdoc/>
        public override void Unpin()
        {
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// 用来包非托管内存的<see cref="Memory{T}"/>或<see cref="ReadOnlyMemory{T}"/>。
    /// </summary>
    /// <typeparam name="T">元素的类型。</typeparam>
    public readonly unsafe struct UnmanagedPtr<T>
        where T : unmanaged
    {
        /// <summary>
        /// 非托管内存的首地址。
        /// </summary>
        public T* Ptr { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnmanagedPtr{T}"/> struct.
        /// </summary>
        /// <param name="ptr">非托管内存的首地址。</param>
        public UnmanagedPtr(T* ptr)
        {
            // Any pointer is accepted, including null; the struct only carries it.
            this.Ptr = ptr;
        }

        /// <summary>
        /// 隐式转换。
        /// </summary>
        /// <param name="ptr">非托管内存的首地址。</param>
        public static implicit operator UnmanagedPtr<T>(T* ptr) => new UnmanagedPtr<T>(ptr);
    }
}
