/*
 * Wraps a raw Win32 handle pointer as its own type, so it cannot be mixed up with other handle
 * kinds. Null is the zero default and equality compares only the pointer. Conversions to and from
 * void*, nint and nuint let it reach native calls.
 */
using System.Diagnostics;

using static System.FormattableString;

namespace Windows.Win32.Foundation;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HANDLE : IEquatable<HANDLE>
{
    internal readonly void* Value;

    internal HANDLE(void* value)
    {
        Value = value;
    }

    internal HANDLE(nint value) : this((void *)value)
    {
    }

    internal static HANDLE Null => default;

    internal bool IsNull => (nuint)(nint)Value == 0;

    public static implicit operator void*(HANDLE value) => value.Value;

    public static explicit operator HANDLE(void* value) => new(value);

    public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

    public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

    public bool Equals(HANDLE other) => Value == other.Value;

    public override bool Equals(object obj) => obj is HANDLE other && Equals(other);

    /// <summary>
    /// On 64-bit processes the pointer is truncated to 32 bits, so distinct handles may share a
    /// hash code but still compare unequal.
    /// </summary>
    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => Invariant($"0x{(nuint)Value:x}");

    public static implicit operator nint(HANDLE value) => (nint)value.Value;

    public static explicit operator HANDLE(nint value) => new(value);

    public static explicit operator HANDLE(nuint value) => new((void*)value);
}
