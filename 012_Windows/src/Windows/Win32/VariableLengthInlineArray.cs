using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Windows.Win32;

/// <summary>
/// Represents an inline array at the end of a Win32 structure whose actual length is determined by the allocation.
/// </summary>
internal struct VariableLengthInlineArray<T> where T : unmanaged
{
    /// <summary>
    /// Only the first element is declared; further elements live in memory allocated past the
    /// struct, sized by the caller.
    /// </summary>
    internal T e0;

    /// <summary>
    /// No bounds check: the index must stay within the length that was actually allocated.
    /// </summary>
    internal ref T this[int index]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [UnscopedRef]
        get => ref Unsafe.Add(ref e0, index);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [UnscopedRef]
    internal unsafe Span<T> AsSpan(int length)
    {
        // The span is only valid while the containing struct stays at the same address, such as on
        // the stack or in pinned memory.
        fixed (T* p = &e0)
        {
            return new Span<T>(p, length);
        }
    }
}
