using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Windows.Win32;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal unsafe struct __char_32
{
    /// <summary>The length of the array.</summary>
    private const int SpanLength = 32;

    /// <summary>
    /// Fixed buffer of 32 UTF-16 chars laid out inline, so the struct matches a native WCHAR[32]
    /// field in size.
    /// </summary>
    internal fixed char Value[SpanLength];

    /// <summary>Gets the length of this inline array.</summary>
    internal readonly int Length => SpanLength;

    /// <summary>Copies the elements of the current inline array into the target span.</summary>
    /// <param name="target">The destination for copies.</param>
    /// <param name="length">The number of elements to copy.</param>
    internal readonly void CopyTo(Span<char> target, int length = SpanLength)
    {
        fixed (char* pThis = this.Value)
        {
            // Slice throws if length is negative or exceeds 32.
            new ReadOnlySpan<char>(pThis, SpanLength).Slice(0, length).CopyTo(target);
        }
    }

    /// <summary>Copies the elements of the current inline array into a new array.</summary>
    /// <param name="length">The number of elements to copy.</param>
    /// <returns>The new array containing the copied values.</returns>
    internal readonly char[] ToArray(int length = SpanLength)
    {
        fixed (char* pThis = this.Value)
        {
            return new ReadOnlySpan<char>(pThis, SpanLength).Slice(0, length).ToArray();
        }
    }

    /// <summary>Tests if the inline array is equal to a given span.</summary>
    /// <param name="value">The span.</param>
    /// <returns><see langword="true" /> if the inline array is equal to the given span, <see langword="false" /> if not.</returns>
    internal readonly bool Equals(ReadOnlySpan<char> value)
    {
        fixed (char* pThis = this.Value)
        {
            var span = new ReadOnlySpan<char>(pThis, SpanLength);
            // A span of any other length is compared against the text up to the first null, so
            // "abc" matches a buffer holding "abc" followed by zeros.
            if (value.Length != SpanLength)
            {
                return span.SliceAtNull().SequenceEqual(value);
            }

            // A span of exactly 32 chars is compared against all 32 chars, nulls included.
            return span.SequenceEqual(value);
        }
    }

    /// <summary>Tests if the inline array is equal to a given string.</summary>
    /// <param name="value">The string.</param>
    /// <returns><see langword="true" /> if the inline array is equal to the given string, <see langword="false" /> if not.</returns>
    internal readonly bool Equals(string value) => this.Equals(value.AsSpan());

    /// <summary>Creates a string from the inline array.</summary>
    /// <returns>The string.</returns>
    internal readonly string ToString(int length)
    {
        fixed (char* pThis = this.Value)
        {
            return new ReadOnlySpan<char>(pThis, SpanLength).Slice(0, length).ToString();
        }
    }

    /// <summary>Creates a string from the inline array.</summary>
    /// <returns>The string.</returns>
    public override readonly string ToString()
    {
        fixed (char* pThis = this.Value)
        {
            // Stops at the first null; a buffer with no null gives all 32 chars.
            return new ReadOnlySpan<char>(pThis, SpanLength).SliceAtNull().ToString();
        }
    }

    /// <summary>Defines an implicit conversion of a given string to an inline array.</summary>
    /// <returns>The inline array representation of the given string.</returns>
    public static implicit operator __char_32(string value) => value.AsSpan();

    /// <summary>Defines an implicit conversion of a given span to an inline array.</summary>
    /// <returns>The inline array representation of the given span.</returns>
    public static unsafe implicit operator __char_32(ReadOnlySpan<char> value)
    {
        __char_32 result;
        // Skipping zero-initialisation is sound only because every char is then either copied or
        // cleared below.
        Unsafe.SkipInit(out result);
        var resultSpan = new Span<char>(result.Value, SpanLength);
        // Throws if the input is longer than 32 chars; no null terminator is kept when it is
        // exactly 32.
        value.CopyTo(resultSpan);
        var remainder = SpanLength - value.Length;
        // Zeroes the tail so the stored text ends in a null whenever it is shorter than 32.
        resultSpan.Slice(value.Length, remainder).Clear();
        return result;
    }
}
