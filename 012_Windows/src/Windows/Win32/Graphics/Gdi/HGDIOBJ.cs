/*
 * Wraps a general GDI object handle, the type SelectObject and DeleteObject take and return.
 * Bitmaps reach it through HBITMAP's implicit conversion, and no conversion back to HBITMAP is
 * defined.
 */
using System.Diagnostics;

using static System.FormattableString;

namespace Windows.Win32.Graphics.Gdi;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HGDIOBJ : IEquatable<HGDIOBJ>
{
    internal readonly void* Value;

    internal HGDIOBJ(void* value)
    {
        Value = value;
    }

    internal HGDIOBJ(nint value) : this((void *)value)
    {
    }

    /// <summary>
    /// SelectObject returns this zero value on failure, which the capturer treats as an error
    /// before it relies on the old selection.
    /// </summary>
    internal static HGDIOBJ Null => default;

    internal bool IsNull => (nuint)(nint)Value == 0;

    public static implicit operator void*(HGDIOBJ value) => value.Value;

    public static explicit operator HGDIOBJ(void* value) => new(value);

    /// <summary>
    /// Compares pointers only, so a bitmap widened from HBITMAP equals an HGDIOBJ made from the
    /// same value.
    /// </summary>
    public static bool operator ==(HGDIOBJ left, HGDIOBJ right) => left.Value == right.Value;

    public static bool operator !=(HGDIOBJ left, HGDIOBJ right) => !(left == right);

    public bool Equals(HGDIOBJ other) => Value == other.Value;

    public override bool Equals(object obj) => obj is HGDIOBJ other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => Invariant($"0x{(nuint)Value:x}");

    public static implicit operator nint(HGDIOBJ value) => (nint)value.Value;

    public static explicit operator HGDIOBJ(nint value) => new(value);

    public static explicit operator HGDIOBJ(nuint value) => new((void*)value);
}
