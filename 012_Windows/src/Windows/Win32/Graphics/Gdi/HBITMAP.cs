/*
 * Wraps a GDI bitmap handle with a zero-default Null and pointer equality. The capturer compares
 * its bitmap against Null to detect a failed CreateCompatibleBitmap and to decide whether cleanup
 * needs DeleteObject.
 */
using System.Diagnostics;

using Windows.Win32.Foundation;

using static System.FormattableString;

namespace Windows.Win32.Graphics.Gdi;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HBITMAP : IEquatable<HBITMAP>
{
    internal readonly void* Value;

    internal HBITMAP(void* value)
    {
        Value = value;
    }

    internal HBITMAP(nint value) : this((void *)value)
    {
    }

    internal static HBITMAP Null => default;

    /// <summary>
    /// Gives the same answer as comparing with Null, since Null is the zero default.
    /// </summary>
    internal bool IsNull => (nuint)(nint)Value == 0;

    public static implicit operator void*(HBITMAP value) => value.Value;

    public static explicit operator HBITMAP(void* value) => new(value);

    public static bool operator ==(HBITMAP left, HBITMAP right) => left.Value == right.Value;

    public static bool operator !=(HBITMAP left, HBITMAP right) => !(left == right);

    public bool Equals(HBITMAP other) => Value == other.Value;

    public override bool Equals(object obj) => obj is HBITMAP other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => Invariant($"0x{(nuint)Value:x}");

    public static implicit operator nint(HBITMAP value) => (nint)value.Value;

    public static explicit operator HBITMAP(nint value) => new(value);

    public static explicit operator HBITMAP(nuint value) => new((void*)value);

    /// <summary>
    /// Implicit widening to HGDIOBJ lets a bitmap go straight to SelectObject and DeleteObject,
    /// which take the general object type.
    /// </summary>
    public static implicit operator HGDIOBJ(HBITMAP value) => new(value.Value);
}
