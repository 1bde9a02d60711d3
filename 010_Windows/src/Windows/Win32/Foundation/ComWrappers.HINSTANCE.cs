using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Windows.Win32.Foundation;

/// <inheritdoc cref="HINSTANCE" />
[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HINSTANCE : global::System.IEquatable<HINSTANCE>
{
    /// <summary>
    /// Pointer-sized, matching a native module instance handle.
    /// </summary>
    internal readonly void* Value;

    /// <summary>Initializes a new instance of the <see cref="HINSTANCE" /> struct.</summary>
    /// <param name="value">The value with which to intialize the struct.</param>
    internal HINSTANCE(void* value)
    {
        this.Value = value;
    }

    /// <summary>
    /// Reinterprets the integer as a pointer, with no checks.
    /// </summary>
    internal HINSTANCE(nint value)
        : this((void*)value)
    {
    }

    /// <summary>The <see cref="HINSTANCE"/> equivalent of <see langword="null" />.</summary>
    /// <remarks>In terms of the underlying value, this is the same as calling <c>HINSTANCE.Null</c> in C# or <c>reinterpret_cast&lt;HINSTANCE&gt;(nullptr)</c> in C++.</remarks>
    internal static HINSTANCE Null => default;

    /// <summary>Gets a value that indicates whether this instance is equivalent to the <see cref="Null"/> value.</summary>
    internal bool IsNull => Value == default;

    /// <summary>
    /// Hands out the raw pointer; no ownership is implied.
    /// </summary>
    public static implicit operator void*(HINSTANCE value) => value.Value;

    public static explicit operator HINSTANCE(void* value) => new HINSTANCE(value);

    /// <summary>
    /// Equality compares the raw pointer value only.
    /// </summary>
    public static bool operator ==(HINSTANCE left, HINSTANCE right) => left.Value == right.Value;

    public static bool operator !=(HINSTANCE left, HINSTANCE right) => !(left == right);

    /// <inheritdoc/>
    public bool Equals(HINSTANCE other) => this.Value == other.Value;

    /// <inheritdoc/>
    public override bool Equals(object? obj) => obj is HINSTANCE other && this.Equals(other);

    /// <inheritdoc/>
    public override int GetHashCode() => ((int)this.Value);

    /// <inheritdoc/>
    public override string ToString() => $"0x{(nuint)this.Value:x}";

    /// <summary>Converts a <see cref="HINSTANCE" /> to a native-sized integer.</summary>
    /// <param name="value">The value to convert.</param>
    public static implicit operator nint(HINSTANCE value) => new IntPtr(value.Value);

    /// <summary>Converts an <see cref="IntPtr" /> to a <see cref="HINSTANCE" />.</summary>
    /// <param name="value">The value to convert.</param>
    public static explicit operator HINSTANCE(IntPtr value) => new HINSTANCE(value.ToPointer());

    /// <summary>Converts a <see cref="UIntPtr" /> to a <see cref="HINSTANCE" />.</summary>
    /// <param name="value">The value to convert.</param>
    public static explicit operator HINSTANCE(UIntPtr value) => new HINSTANCE(value.ToPointer());

    /// <summary>Converts a <see cref="global::Windows.Win32.Foundation.HINSTANCE"/> to a <see cref="global::Windows.Win32.Foundation.HMODULE"/>.</summary>
    /// <param name="value">The value to convert.</param>
    public static implicit operator HMODULE(HINSTANCE value) => new HMODULE(value.Value);
}
