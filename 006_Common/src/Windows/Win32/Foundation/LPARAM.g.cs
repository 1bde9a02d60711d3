using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[global::System.Diagnostics.DebuggerDisplay("{" + nameof(Value) + "}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly partial struct LPARAM : global::System.IEquatable<LPARAM>
{
    internal readonly nint Value;

    internal LPARAM(nint value) => Value = value;

    public static implicit operator nint(LPARAM value) => value.Value;

    public static implicit operator LPARAM(nint value) => new(value);

    public static bool operator ==(LPARAM left, LPARAM right) => left.Value == right.Value;

    public static bool operator !=(LPARAM left, LPARAM right) => !(left == right);

    public bool Equals(LPARAM other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is LPARAM other && Equals(other);

    public override int GetHashCode() => Value.GetHashCode();

    public override string ToString() => string.Format("0x{0:x}", Value);
}
