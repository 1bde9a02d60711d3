using System;

namespace Windows.Win32;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal static class InlineArrayIndexerExtensions
{
    internal static ReadOnlySpan<char> SliceAtNull(this ReadOnlySpan<char> value)
    {
        unsafe
        {
            var length = MemoryExtensions.IndexOf(value, '\0');
            if (length >= 0)
            {
                return value.Slice(0, length);
            }

            return value;
        }
    }
}
