using System;
using System.Diagnostics;

namespace Windows.Win32.Foundation;

/// <inheritdoc cref="BOOL" />
[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly struct BOOL : global::System.IEquatable<BOOL>
{
    /// <summary>
    /// Stored as a 32-bit int so that the struct matches the native 4-byte BOOL, which is wider
    /// than a managed bool.
    /// </summary>
    internal readonly int Value;

    /// <summary>Initializes a new instance of the <see cref="BOOL" /> struct.</summary>
    /// <param name="value">The value with which to intialize the struct.</param>
    internal BOOL(int value)
    {
        this.Value = value;
    }

    /// <summary>
    /// Gives the raw int unchanged, so values other than 0 and 1 survive a round trip.
    /// </summary>
    public static implicit operator int(BOOL value) => value.Value;

    public static explicit operator BOOL(int value) => new BOOL(value);

    /// <summary>
    /// Compares the raw ints, so BOOL 2 and BOOL 1 are unequal even though both convert to true.
    /// </summary>
    public static bool operator ==(BOOL left, BOOL right) => left.Value == right.Value;

    public static bool operator !=(BOOL left, BOOL right) => !(left == right);

    /// <inheritdoc/>
    public bool Equals(BOOL other) => this.Value == other.Value;

    /// <inheritdoc/>
    public override bool Equals(object? obj) => obj is BOOL other && this.Equals(other);

    /// <inheritdoc/>
    public override int GetHashCode() => this.Value.GetHashCode();

    /// <inheritdoc/>
    public override string ToString() => $"0x{this.Value:x}";

    /// <summary>Initializes a new instance of the <see cref="BOOL" /> struct.</summary>
    /// <param name="value">The value with which to intialize the struct.</param>
    internal BOOL(bool value)
    {
        // Always stores exactly 1 or 0.
        Value = value ? 1 : 0;
    }

    /// <summary>Converts a <see cref="global::Windows.Win32.Foundation.BOOL"/> to a <see cref="bool"/>; any nonzero value is <see langword="true"/>.</summary>
    /// <param name="value">The value to convert to a <see cref="bool"/>.</param>
    public static implicit operator bool(BOOL value) => value.Value != 0;

    /// <summary>Converts a <see cref="bool" /> to a <see cref="BOOL"/>.</summary>
    /// <param name="value">The <see cref="bool" /> value to assign.</param>
    public static implicit operator BOOL(bool value) => new BOOL(value);
}
