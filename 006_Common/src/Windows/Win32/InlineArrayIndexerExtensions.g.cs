using System.CodeDom.Compiler;

namespace Windows.Win32;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal static class InlineArrayIndexerExtensions
{
    internal static ReadOnlySpan<char> SliceAtNull(this ReadOnlySpan<char> value)
    {
        var indexOfNull = value.IndexOf('\0');
        return indexOfNull >= 0 ? value.Slice(0, indexOfNull) : value;
    }
}
