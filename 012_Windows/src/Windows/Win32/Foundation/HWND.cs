/*
 * Wraps a window handle pointer, with the same zero-default Null, pointer equality and conversions
 * as HANDLE. The capturer passes only HWND.Null, to GetDC and ReleaseDC, meaning the whole screen
 * rather than one window.
 */
using System.Diagnostics;

using static System.FormattableString;

namespace Windows.Win32.Foundation;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HWND : IEquatable<HWND>
{
    internal readonly void* Value;

    internal HWND(void* value)
    {
        Value = value;
    }

    internal HWND(nint value) : this((void *)value)
    {
    }

    internal static HWND Null => default;

    internal bool IsNull => (nuint)(nint)Value == 0;

    public static implicit operator void*(HWND value) => value.Value;

    public static explicit operator HWND(void* value) => new(value);

    public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

    public static bool operator !=(HWND left, HWND right) => !(left == right);

    public bool Equals(HWND other) => Value == other.Value;

    public override bool Equals(object obj) => obj is HWND other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    /// <summary>
    /// Prints lowercase hex, so a value of 4096 shows as 0x1000.
    /// </summary>
    public override string ToString() => Invariant($"0x{(nuint)Value:x}");

    public static implicit operator nint(HWND value) => (nint)value.Value;

    public static explicit operator HWND(nint value) => new(value);

    public static explicit operator HWND(nuint value) => new((void*)value);

    /// <summary>
    /// Widening to HANDLE is implicit because a window handle is a handle; neither struct defines a
    /// conversion back.
    /// </summary>
    public static implicit operator HANDLE(HWND value) => new(value.Value);
}
