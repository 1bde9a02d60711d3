using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

#pragma warning disable 1591

namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] // Struct with no behavior
[StructLayout(LayoutKind.Sequential)]
internal partial struct ICONINFOEXW
{
	/// <summary>
	/// Sequential layout is passed to GetIconInfoEx by pointer, so field order and sizes must match
	/// the native struct. cbSize must be set to sizeof before the call.
	/// </summary>
	public uint cbSize;
	public BOOL fIcon;
	/// <summary>
	/// The hotspot is unsigned and is cast to int when turned into a Point.
	/// </summary>
	public uint xHotspot;
	public uint yHotspot;
	/// <summary>
	/// Created by the call, so the caller must delete it. For monochrome cursors it holds both
	/// halves at double height.
	/// </summary>
	public Windows.Win32.Graphics.Gdi.HBITMAP hbmMask;
	/// <summary>
	/// Null for monochrome cursors, which is how the monochrome case is detected.
	/// </summary>
	public Windows.Win32.Graphics.Gdi.HBITMAP hbmColor;
	public ushort wResID;
	/// <summary>
	/// Fixed buffers of 260 chars each. Reading them with new string(char*) stops at the first
	/// terminator.
	/// </summary>
	public unsafe fixed char szModName[260 /*MAX_PATH*/];
	public unsafe fixed char szResName[260 /*MAX_PATH*/];
}

[global::System.Diagnostics.DebuggerDisplay("{Value}")]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal readonly partial struct HCURSOR : global::System.IEquatable<HCURSOR>
{
	/// <summary>
	/// <para>Gets the value of the current instance</para>
	/// </summary>
	internal readonly unsafe void* Value;

	/// <summary>
	/// <para>Initializes a new instance of the type</para>
	/// </summary>
	/// <param name="value"><para>The value</para></param>
	internal unsafe HCURSOR(void* value)
	{
		// Stores the raw handle without ownership, so the owner decides whether to destroy it, as
		// MousePointerInfo does only for its copy.
		Value = value;
	}

	/// <summary>
	/// <para>Initializes a new instance of the type</para>
	/// </summary>
	/// <param name="value"><para>The value</para></param>
	internal unsafe HCURSOR(nint value)
		: this((void*)value) { }

	/// <summary>
	/// <para>Creates an instance containing the value Null</para>
	/// </summary>
	internal static Windows.Win32.UI.WindowsAndMessaging.HCURSOR Null => new Windows.Win32.UI.WindowsAndMessaging.HCURSOR();

	/// <summary>
	/// <para>Determines whether the current instance is Null</para>
	/// </summary>
	internal unsafe bool IsNull => (nuint)Value == 0;

	/// <summary>
	/// <para>See the related API method.</para>
	/// </summary>
	/// <param name="value"><para>A <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" /> instance.</para></param>
	/// <returns><para>The value represented as a <see cref="void*" />.</para></returns>
	public static unsafe implicit operator void*(Windows.Win32.UI.WindowsAndMessaging.HCURSOR value) => value.Value;

	/// <summary>
	/// <para>See the related API method.</para>
	/// </summary>
	/// <param name="value"><para>A <see cref="void*" /> value.</para></param>
	/// <returns><para>The value wrapped as a <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" />.</para></returns>
	public static unsafe explicit operator Windows.Win32.UI.WindowsAndMessaging.HCURSOR(void* value) => new Windows.Win32.UI.WindowsAndMessaging.HCURSOR(value);

	/// <summary>
	/// <para>Determines whether two <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" /> values are equal.</para>
	/// </summary>
	/// <param name="left"><para>The first value to compare.</para></param>
	/// <param name="right"><para>The second value to compare.</para></param>
	/// <returns><para><see langword="true" /> if <paramref name="left" /> is equal to <paramref name="right" />; otherwise, <see langword="false" />.</para></returns>
	public static unsafe bool operator ==(Windows.Win32.UI.WindowsAndMessaging.HCURSOR left, Windows.Win32.UI.WindowsAndMessaging.HCURSOR right) => left.Value == right.Value;

	/// <summary>
	/// <para>Determines whether two <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" /> values are not equal.</para>
	/// </summary>
	/// <param name="left"><para>The first value to compare.</para></param>
	/// <param name="right"><para>The second value to compare.</para></param>
	/// <returns><para><see langword="true" /> if <paramref name="left" /> is not equal to <paramref name="right" />; otherwise, <see langword="false" />.</para></returns>
	public static bool operator !=(Windows.Win32.UI.WindowsAndMessaging.HCURSOR left, Windows.Win32.UI.WindowsAndMessaging.HCURSOR right) => !(left == right);

	/// <summary>
	/// <para>Determines whether the current instance is equal to another instance of the same type.</para>
	/// </summary>
	/// <param name="other"><para>An object to compare with the current instance.</para></param>
	/// <returns><para><see langword="true" /> if the current instance is equal to <paramref name="other" />; otherwise, <see langword="false" />.</para></returns>
	public unsafe bool Equals(HCURSOR other) => Value == other.Value;

	/// <summary>
	/// <para>Determines whether the specified object is equal to the current instance.</para>
	/// </summary>
	/// <param name="obj"><para>The object to compare with the current instance.</para></param>
	/// <returns><para><see langword="true" /> if the specified object is equal to the current instance; otherwise, <see langword="false" />.</para></returns>
	public override bool Equals(object? obj) => obj is Windows.Win32.UI.WindowsAndMessaging.HCURSOR other && Equals(other);

	/// <summary>
	/// <para>Returns the hash code for the current instance.</para>
	/// </summary>
	/// <returns><para>A 32-bit signed integer hash code.</para></returns>
	public override unsafe int GetHashCode() => unchecked((int)((nint)Value));

	/// <summary>
	/// <para>Returns the string representation of the current instance.</para>
	/// </summary>
	/// <returns><para>The string representation of the current instance.</para></returns>
	public override unsafe string ToString() => string.Format("0x{0:x}", (nuint)Value);

	/// <summary>
	/// <para>See the related API method.</para>
	/// </summary>
	/// <param name="value"><para>A <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" /> instance.</para></param>
	/// <returns><para>The value represented as a <see cref="System.IntPtr" />.</para></returns>
	public static unsafe implicit operator global::System.IntPtr(Windows.Win32.UI.WindowsAndMessaging.HCURSOR value) => new global::System.IntPtr(value.Value);

	/// <summary>
	/// <para>See the related API method.</para>
	/// </summary>
	/// <param name="value"><para>A <see cref="System.IntPtr" /> value.</para></param>
	/// <returns><para>The value wrapped as a <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" />.</para></returns>
	public static unsafe explicit operator Windows.Win32.UI.WindowsAndMessaging.HCURSOR(global::System.IntPtr value) => new Windows.Win32.UI.WindowsAndMessaging.HCURSOR(value.ToPointer());

	/// <summary>
	/// <para>See the related API method.</para>
	/// </summary>
	/// <param name="value"><para>A <see cref="System.UIntPtr" /> value.</para></param>
	/// <returns><para>The value wrapped as a <see cref="Windows.Win32.UI.WindowsAndMessaging.HCURSOR" />.</para></returns>
	public static unsafe explicit operator Windows.Win32.UI.WindowsAndMessaging.HCURSOR(global::System.UIntPtr value) => new Windows.Win32.UI.WindowsAndMessaging.HCURSOR(value.ToPointer());
}
