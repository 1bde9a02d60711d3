namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly struct BOOL : global::System.IEquatable<BOOL>
{
    internal readonly int Value;

    /// <summary>Initializes a new instance of the <see cref="BOOL" /> struct.</summary>
    /// <param name="value">The value.</param>
    internal BOOL(int value) => this.Value = value;

    /// <summary>Performs an implicit conversion from <see cref="BOOL" /> to <see langword="int" />.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result of the conversion.</returns>
#pragma warning disable CA2225 // Operator overloads have named alternates
    public static implicit operator int(BOOL value) => value.Value;
#pragma warning restore CA2225 // Operator overloads have named alternates

    /// <summary>Performs an explicit conversion from <see langword="int" /> to <see cref="BOOL" />.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result of the conversion.</returns>
    public static explicit operator BOOL(int value) => new BOOL(value);

    /// <summary>Returns a value that indicates whether two <see cref="BOOL" /> values are equal.</summary>
    /// <param name="left">The first value to compare.</param>
    /// <param name="right">The second value to compare.</param>
    /// <returns><c>true</c> if <c>left</c> and <c>right</c> are equal; otherwise, <c>false</c>.</returns>
    public static bool operator ==(BOOL left, BOOL right) => left.Value == right.Value;

    /// <summary>Returns a value that indicates whether two <see cref="BOOL" /> values are not equal.</summary>
    /// <param name="left">The first value to compare.</param>
    /// <param name="right">The second value to compare.</param>
    /// <returns><c>true</c> if <c>left</c> and <c>right</c> are not equal; otherwise, <c>false</c>.</returns>
    public static bool operator !=(BOOL left, BOOL right) => !(left == right);

    /// <inheritdoc />
    public bool Equals(BOOL other) => this.Value == other.Value;

    /// <inheritdoc />
    public override bool Equals(object obj) => obj is BOOL value && this.Equals(value);

    /// <inheritdoc />
    public override int GetHashCode() => this.Value.GetHashCode();

    /// <inheritdoc />
    public override string ToString() => $"0x{this.Value:x}";

    /// <summary>Initializes a new instance of the <see cref="BOOL" /> struct.</summary>
    /// <param name="value">The value.</param>
    internal BOOL(bool value) => this.Value = value ? 1 : 0;

#pragma warning disable CA2225 // Operator overloads have named alternates
    /// <summary>Performs an implicit conversion from <see cref="BOOL"/> to <see cref="bool"/>.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result of the conversion.</returns>
    public static implicit operator bool(BOOL value) => value.Value is not 0;

    /// <summary>Performs an implicit conversion from <see cref="bool"/> to <see cref="BOOL"/>.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result of the conversion.</returns>
    public static implicit operator BOOL(bool value) => new BOOL(value);
#pragma warning restore CA2225 // Operator overloads have named alternates
}
