using System;
using System.Buffers;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// <see cref="MemoryHandle"/>的集合，统一释放<see cref="MemoryHandle"/>。
    /// </summary>
    public class MemoryHandleCollection : IDisposable
    {
        /// <summary>
        /// Stored as given and enumerated only when Dispose runs, so whatever the sequence yields
        /// at that moment is what gets released.
        /// </summary>
        private readonly IEnumerable<MemoryHandle> memoryHandles;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryHandleCollection"/> class.
        /// </summary>
        /// <param name="memoryHandles">构成<see cref="MemoryHandle"/>集合的数组。</param>
        public MemoryHandleCollection(IEnumerable<MemoryHandle> memoryHandles)
        {
            this.memoryHandles = memoryHandles ?? throw new ArgumentNullException(nameof(memoryHandles));
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Handles are disposed in enumeration order; an exception from one stops the rest.
            foreach (var handle in this.memoryHandles)
            {
                handle.Dispose();
            }
        }
    }
}
