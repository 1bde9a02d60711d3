namespace Windows.Win32.Foundation;

internal readonly unsafe partial struct PWSTR
{
    internal readonly char* Value;

    internal PWSTR(char* value) => Value = value;

    public static implicit operator char*(PWSTR value) => value.Value;

    public static implicit operator PWSTR(char* value) => new(value);

    public override string? ToString() => Value != null ? new string(Value) : null;
}

internal partial struct PROPERTYKEY
{
    internal global::System.Guid fmtid;

    internal uint pid;
}
