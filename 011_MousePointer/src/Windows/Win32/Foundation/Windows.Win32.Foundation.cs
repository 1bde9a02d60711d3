/*
 * Wraps a raw pointer to a null-terminated UTF-16 string for interop. Equality and hashing compare
 * pointer addresses, not text. Length scans for the terminator on every call, and ToString and
 * AsSpan turn a null pointer into null and an empty span.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Windows.Win32.Foundation;

[global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
[StructLayout(LayoutKind.Sequential)]
internal readonly struct PCWSTR : IEquatable<PCWSTR>
{
    internal readonly unsafe char* Value;

    internal unsafe PCWSTR(char* value)
    {
        this.Value = value;
    }

    public static unsafe explicit operator char*(PCWSTR value) => value.Value;

    public static unsafe implicit operator PCWSTR(char* value) => new PCWSTR(value);

    public unsafe bool Equals(PCWSTR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is PCWSTR other && this.Equals(other);

    /// <summary>
    /// Truncates the address to 32 bits on 64-bit processes, so distinct pointers can share a hash.
    /// </summary>
    public override unsafe int GetHashCode() => unchecked((int)(nint)this.Value);

    internal unsafe int Length
    {
        get
        {
            char* p = this.Value;
            if (p is null)
                return 0;

            while (*p != '\0')
                p++;

            // checked makes a string longer than int.MaxValue characters throw OverflowException
            // instead of wrapping.
            return checked((int)(p - this.Value));
        }
    }

    public override unsafe string? ToString()
    {
        if (this.Value is not null)
            return new string(this.Value);

        return default;
    }

    internal unsafe ReadOnlySpan<char> AsSpan()
    {
        if (this.Value is null)
            return default;

        return new ReadOnlySpan<char>(this.Value, this.Length);
    }

    private string? DebuggerDisplay => this.ToString();
}
