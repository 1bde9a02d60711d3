using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Windows.Win32.Foundation;

/// <inheritdoc cref="HANDLE" />
[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HANDLE : global::System.IEquatable<HANDLE>
{
    /// <summary>
    /// Pointer-sized, so that it matches a native handle on both 32-bit and 64-bit processes.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="HANDLE" /> struct.</summary>
    /// <param name="value">The value with which to intialize the struct.</param>
    internal HANDLE(void* value)
    {
        this.Value = value;
    }

    /// <summary>
    /// nint goes through void* without any change to the bits.
    /// </summary>
    internal HANDLE(nint value)
        : this((void*)value)
    {
    }

    /// <summary>
    /// The all-zero handle; IsNull checks only for this value.
    /// </summary>
    internal static HANDLE Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator void*(HANDLE value) => value.Value;

    public static explicit operator HANDLE(void* value) => new HANDLE(value);

    /// <summary>
    /// Compares the raw pointers only.
    /// </summary>
    public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

    public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

    /// <inheritdoc/>
    public bool Equals(HANDLE other) => this.Value == other.Value;

    /// <inheritdoc/>
    public override bool Equals(object? obj) => obj is HANDLE other && this.Equals(other);

    /// <inheritdoc/>
    public override int GetHashCode() => ((int)this.Value);

    /// <inheritdoc/>
    public override string ToString() => $"0x{(nuint)this.Value:x}";

    /// <summary>Converts a <see cref="HANDLE" /> to a native-sized integer.</summary>
    /// <param name="value">The value to convert.</param>
    public static implicit operator nint(HANDLE value) => new IntPtr(value.Value);

    /// <summary>Converts an <see cref="IntPtr" /> to a <see cref="HANDLE" />.</summary>
    /// <param name="value">The value to convert.</param>
    public static explicit operator HANDLE(IntPtr value) => new HANDLE(value.ToPointer());

    /// <summary>Converts a <see cref="UIntPtr" /> to a <see cref="HANDLE" />.</summary>
    /// <param name="value">The value to convert.</param>
    public static explicit operator HANDLE(UIntPtr value) => new HANDLE(value.ToPointer());
}
