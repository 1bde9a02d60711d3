using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HDC : IEquatable<HDC>
{
    internal readonly unsafe void* Value;

    internal unsafe HDC(void* value)
    {
        Value = value;
    }

    internal unsafe HDC(nint value) : this((void*)value)
    {
    }

    internal static HDC Null => default;

    internal unsafe bool IsNull => Value == null;

    public static implicit operator void*(HDC value) => value.Value;

    public static explicit operator HDC(void* value) => new(value);

    public static bool operator ==(HDC left, HDC right) => left.Value == right.Value;

    public static bool operator !=(HDC left, HDC right) => left.Value != right.Value;

    public bool Equals(HDC other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HDC other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => string.Format("0x{0:x}", unchecked((ulong)Value));

    public static implicit operator nint(HDC value) => (nint)value.Value;

    public static explicit operator HDC(nint value) => new(value.ToPointer());

    public static explicit operator HDC(nuint value) => new(value.ToPointer());
}
