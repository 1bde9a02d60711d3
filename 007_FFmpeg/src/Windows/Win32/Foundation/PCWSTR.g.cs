using global::System;
using global::System.Collections.Generic;

namespace Windows.Win32.Foundation;

[global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
internal readonly unsafe struct PCWSTR : global::System.IEquatable<PCWSTR>
{
    internal readonly char* Value;

    /// <summary>Initializes a new instance of the <see cref="PCWSTR" /> struct.</summary>
    /// <param name="value">The value.</param>
    internal PCWSTR(char* value) => this.Value = value;

    /// <summary>Obtains the raw memory address of the current <see cref="PCWSTR" />.</summary>
    /// <param name="value">The <see cref="PCWSTR" /> instance the method is called on.</param>
    /// <returns>The raw memory address of the current <see cref="PCWSTR" />.</returns>
    public static explicit operator char*(PCWSTR value) => value.Value;

    /// <summary>Initializes a new instance of the <see cref="PCWSTR" /> struct.</summary>
    /// <param name="value">The memory address that should be used for the new <see cref="PCWSTR" />.</param>
    /// <returns>A new <see cref="PCWSTR" /> that wraps the specified memory address.</returns>
    public static implicit operator PCWSTR(char* value) => new PCWSTR(value);

    /// <summary>Returns a value that indicates whether two <see cref="PCWSTR" /> values are equal.</summary>
    /// <param name="other">The <see cref="PCWSTR" /> to compare with the current instance.</param>
    /// <returns><see langword="true" /> if the specified <see cref="PCWSTR" /> value is equal to the current instance; otherwise, <see langword="false" />.</returns>
    public bool Equals(PCWSTR other) => this.Value == other.Value;

    /// <summary>Returns a value that indicates whether the current instance is equal to a specified object.</summary>
    /// <param name="obj">The object to compare with the current instance.</param>
    /// <returns><see langword="true" /> if the specified object is equal to the current instance; otherwise <see langword="false" />.</returns>
    public override bool Equals(object? obj) => obj is PCWSTR other && this.Equals(other);

    /// <summary>Gets an <see cref="int" /> value that corresponds to the current instance.</summary>
    /// <returns>An <see cref="int" /> value that corresponds to the current instance.</returns>
    public override int GetHashCode() => unchecked((int)this.Value);

    /// <summary>Gets the length of this string by searching for the null terminator.</summary>
    internal int Length
    {
        get
        {
            var p = this.Value;
            if (p == null)
            {
                return 0;
            }

            while (*p != 0)
            {
                ++p;
            }

            return checked((int)(p - this.Value));
        }
    }

    /// <summary>Gets this instance cast as string.</summary>
    /// <returns>The instance as string.</returns>
    public override string? ToString()
    {
        return this.Value != null ? new string(this.Value) : null;
    }

    /// <summary>Gets this instance cast as a span.</summary>
    /// <returns>The instance as a span.</returns>
    internal ReadOnlySpan<char> AsSpan() => this.Value != null ? new ReadOnlySpan<char>(this.Value, this.Length) : default;

    private string? DebuggerDisplay => this.ToString();
}
