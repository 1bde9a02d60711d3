using System.Runtime.InteropServices;

namespace Windows.Win32;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct __char_32
{
    private const int SpanLength = 32;
    internal unsafe fixed char Value[SpanLength];

    internal readonly int Length => SpanLength;

    internal readonly unsafe void CopyTo(Span<char> target, int length = SpanLength)
    {
        fixed (char* pThis = Value)
        {
            ReadOnlySpan<char> source = new(pThis, SpanLength);
            source = source.Slice(0, length);
            source.CopyTo(target);
        }
    }

    internal readonly unsafe char[] ToArray(int length = SpanLength)
    {
        fixed (char* pThis = Value)
        {
            ReadOnlySpan<char> source = new(pThis, SpanLength);
            source = source.Slice(0, length);
            return source.ToArray();
        }
    }

    internal readonly unsafe bool Equals(ReadOnlySpan<char> value)
    {
        fixed (char* pThis = Value)
        {
            ReadOnlySpan<char> span = new(pThis, SpanLength);
            return value.Length != SpanLength ? span.SliceAtNull().SequenceEqual(value) : span.SequenceEqual(value);
        }
    }

    internal readonly bool Equals(string value) => Equals(value.AsSpan());

    internal readonly unsafe string ToString(int length)
    {
        fixed (char* pThis = Value)
        {
            ReadOnlySpan<char> source = new(pThis, SpanLength);
            source = source.Slice(0, length);
            return source.ToString();
        }
    }

    public override readonly unsafe string ToString()
    {
        fixed (char* pThis = Value)
        {
            return new ReadOnlySpan<char>(pThis, SpanLength).SliceAtNull().ToString();
        }
    }

    public static implicit operator __char_32(string value) => value.AsSpan();

    public static unsafe implicit operator __char_32(ReadOnlySpan<char> value)
    {
        __char_32 result = default;
        var target = new Span<char>(result.Value, SpanLength);
        value.CopyTo(target);
        var valueLength = value.Length;
        target.Slice(valueLength).Clear();

        return result;
    }
}
