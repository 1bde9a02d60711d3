using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
namespace Windows.Win32;

/// <summary>
/// Provides extension methods that enable spans and array patterns on the <see cref="__char_128"/> type.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal static class InlineArrayIndexerExtensions
{
	/// <summary>
	/// Slices a <see cref="ReadOnlySpan{Char}"/> at the first NULL character.
	/// </summary>
	/// <param name="value">The span of characters.</param>
	/// <returns>
	/// A <see cref="ReadOnlySpan{Char}"/> of characters up to but not including the first NULL character.
	/// If no NULL characters are found, returns the whole span.
	/// </returns>
	internal static ReadOnlySpan<char> SliceAtNull(this ReadOnlySpan<char> value)
	{
		var span = value;
		var length = span.IndexOf('\0');

		return length >= 0 ? span.Slice(0, length) : value;
	}
}
