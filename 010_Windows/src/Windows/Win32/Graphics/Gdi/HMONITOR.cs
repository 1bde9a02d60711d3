using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
namespace Windows.Win32.Graphics.Gdi;

/// <summary>
/// Represents a handle to a display monitor.
/// </summary>
/// <remarks>
/// <para>The <b>HMONITOR</b> handle is an opaque handle that the system uses to refer to a display monitor.</para>
/// <para></para>
/// <para><a href="https://learn.microsoft.com/windows/win32/gdi/hmonitor">Read more on docs.microsoft.com</a>.</para>
/// </remarks>
[DebuggerDisplay("{Value}")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly unsafe struct HMONITOR : IEquatable<HMONITOR>
{
	internal readonly void* Value;

	internal HMONITOR(void* value)
	{
		Value = value;
	}

	internal HMONITOR(nint value) : this((void*)value)
	{
	}

	internal static HMONITOR Null => default;

	internal bool IsNull => (nuint)Value == 0;

	public static implicit operator void*(HMONITOR value) => value.Value;

	public static explicit operator HMONITOR(void* value) => new HMONITOR(value);

	public static bool operator ==(HMONITOR left, HMONITOR right) => left.Value == right.Value;

	public static bool operator !=(HMONITOR left, HMONITOR right) => !(left == right);

	public bool Equals(HMONITOR other) => Value == other.Value;

	public override bool Equals(object obj) => obj is HMONITOR other && Equals(other);

	public override int GetHashCode() => unchecked((int)Value);

	public override string ToString() => string.Format("0x{0:x}", (nuint)Value);

	public static implicit operator nint(HMONITOR value) => (nint)value.Value;

	public static explicit operator HMONITOR(nint value) => new HMONITOR((void*)value);

	public static explicit operator HMONITOR(nuint value) => new HMONITOR((void*)value);
}
