using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HANDLE : IEquatable<HANDLE>
{
    internal readonly unsafe void* Value;

    internal unsafe HANDLE(void* value)
    {
        Value = value;
    }

    internal unsafe HANDLE(nint value) : this((void*)value)
    {
    }

    internal static HANDLE Null => default;

    internal unsafe bool IsNull => Value == null;

    public static implicit operator void*(HANDLE value) => value.Value;

    public static explicit operator HANDLE(void* value) => new(value);

    public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

    public static bool operator !=(HANDLE left, HANDLE right) => left.Value != right.Value;

    public bool Equals(HANDLE other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HANDLE other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => string.Format("0x{0:x}", unchecked((ulong)Value));

    public static implicit operator nint(HANDLE value) => (nint)value.Value;

    public static explicit operator HANDLE(nint value) => new(value.ToPointer());

    public static explicit operator HANDLE(nuint value) => new(value.ToPointer());
}
