using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HWND : IEquatable<HWND>
{
    internal readonly unsafe void* Value;

    internal unsafe HWND(void* value)
    {
        Value = value;
    }

    internal unsafe HWND(nint value) : this((void*)value)
    {
    }

    internal static HWND Null => default;

    internal unsafe bool IsNull => Value == null;

    public static implicit operator void*(HWND value) => value.Value;

    public static explicit operator HWND(void* value) => new(value);

    public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

    public static bool operator !=(HWND left, HWND right) => left.Value != right.Value;

    public bool Equals(HWND other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HWND other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => string.Format("0x{0:x}", unchecked((ulong)Value));

    public static implicit operator nint(HWND value) => (nint)value.Value;

    public static explicit operator HWND(nint value) => new(value.ToPointer());

    public static explicit operator HWND(nuint value) => new(value.ToPointer());

    public static implicit operator HANDLE(HWND value) => new(value.Value);
}
