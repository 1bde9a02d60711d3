using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

[DebuggerDisplay("{" + nameof(Value) + "}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HMONITOR : IEquatable<HMONITOR>
{
    internal readonly unsafe void* Value;

    internal unsafe HMONITOR(void* value)
    {
        Value = value;
    }

    internal unsafe HMONITOR(nint value) : this((void*)value)
    {
    }

    internal static HMONITOR Null => default;

    internal unsafe bool IsNull => Value == null;

    public static implicit operator void*(HMONITOR value) => value.Value;

    public static explicit operator HMONITOR(void* value) => new(value);

    public static bool operator ==(HMONITOR left, HMONITOR right) => left.Value == right.Value;

    public static bool operator !=(HMONITOR left, HMONITOR right) => left.Value != right.Value;

    public bool Equals(HMONITOR other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HMONITOR other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public override string ToString() => string.Format("0x{0:x}", unchecked((ulong)Value));

    public static implicit operator nint(HMONITOR value) => (nint)value.Value;

    public static explicit operator HMONITOR(nint value) => new(value.ToPointer());

    public static explicit operator HMONITOR(nuint value) => new(value.ToPointer());
}
