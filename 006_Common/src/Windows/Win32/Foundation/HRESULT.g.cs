using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[global::System.Diagnostics.DebuggerDisplay("{" + nameof(Value) + "}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly partial struct HRESULT : global::System.IEquatable<HRESULT>
{
    internal readonly int Value;

    internal HRESULT(int value) => Value = value;

    public static implicit operator int(HRESULT value) => value.Value;

    public static explicit operator HRESULT(int value) => new(value);

    public static bool operator ==(HRESULT left, HRESULT right) => left.Value == right.Value;

    public static bool operator !=(HRESULT left, HRESULT right) => !(left == right);

    public bool Equals(HRESULT other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HRESULT other && Equals(other);

    public override int GetHashCode() => Value.GetHashCode();

    public override string ToString() => string.Format(global::System.Globalization.CultureInfo.InvariantCulture, "0x{0:X8}", Value);

    public static implicit operator uint(HRESULT value) => (uint)value.Value;

    public static explicit operator HRESULT(uint value) => new((int)value);

    internal bool Succeeded => Value >= 0;

    internal bool Failed => Value < 0;

    /// <summary>Throws an exception if this HRESULT represents a failure.</summary>
    internal HRESULT ThrowOnFailure(nint errorInfo = default)
    {
        global::System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(Value, errorInfo);
        return this;
    }
}
