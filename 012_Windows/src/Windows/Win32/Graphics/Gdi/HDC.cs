/*
 * Wraps a GDI device-context handle. The capturer holds two at once: a screen DC from GetDC and a
 * memory DC from CreateCompatibleDC. It compares each against Null to detect failure and to choose
 * which ones to release.
 */
using System.Diagnostics;

using static System.FormattableString;

namespace Windows.Win32.Graphics.Gdi;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HDC : IEquatable<HDC>
{
    internal readonly void* Value;

    internal HDC(void* value)
    {
        Value = value;
    }

    internal HDC(nint value) : this((void *)value)
    {
    }

    /// <summary>
    /// This is default(HDC), a zero pointer, matching the value GetDC and CreateCompatibleDC return
    /// on failure.
    /// </summary>
    internal static HDC Null => default;

    internal bool IsNull => (nuint)(nint)Value == 0;

    public static implicit operator void*(HDC value) => value.Value;

    public static explicit operator HDC(void* value) => new(value);

    public static bool operator ==(HDC left, HDC right) => left.Value == right.Value;

    public static bool operator !=(HDC left, HDC right) => !(left == right);

    public bool Equals(HDC other) => Value == other.Value;

    public override bool Equals(object obj) => obj is HDC other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => Invariant($"0x{(nuint)Value:x}");

    public static implicit operator nint(HDC value) => (nint)value.Value;

    /// <summary>
    /// Explicit, so turning an arbitrary integer into a DC is always visible at the call site.
    /// </summary>
    public static explicit operator HDC(nint value) => new(value);

    public static explicit operator HDC(nuint value) => new((void*)value);
}
