namespace Windows.Win32;

internal unsafe struct __char_32
{
    internal fixed char Value[32];

    public override readonly string ToString()
    {
        fixed (char* p = Value)
        {
            return new global::System.ReadOnlySpan<char>(p, 32).SliceAtNull().ToString();
        }
    }
}

internal unsafe struct __char_128
{
    internal fixed char Value[128];

    public override readonly string ToString()
    {
        fixed (char* p = Value)
        {
            return new global::System.ReadOnlySpan<char>(p, 128).SliceAtNull().ToString();
        }
    }
}
