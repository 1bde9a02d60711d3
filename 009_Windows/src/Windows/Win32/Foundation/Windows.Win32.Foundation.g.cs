// Hand-written in the form CsWin32 emits: the Foundation types this assembly's interop uses.
#nullable enable
#pragma warning disable CS0649

namespace Windows.Win32.Foundation
{
	internal readonly partial struct HRESULT
	{
		internal static readonly HRESULT MF_E_NO_MORE_TYPES = (HRESULT)unchecked((int)0xC00D36B9);
	}

	internal readonly unsafe partial struct PWSTR
	{
		internal readonly char* Value;
		internal PWSTR(char* value) => this.Value = value;
		public static implicit operator char*(PWSTR value) => value.Value;
		public static implicit operator PWSTR(char* value) => new PWSTR(value);
		internal int Length => global::System.Runtime.InteropServices.MemoryMarshal.CreateReadOnlySpanFromNullTerminated(this.Value).Length;
		public override string? ToString() => this.Value is null ? null : new string(this.Value);
	}

	internal readonly unsafe partial struct PCWSTR
	{
		internal readonly char* Value;
		internal PCWSTR(char* value) => this.Value = value;
		public static explicit operator char*(PCWSTR value) => value.Value;
		public static implicit operator PCWSTR(char* value) => new PCWSTR(value);
	}

	internal readonly unsafe partial struct PSTR
	{
		internal readonly byte* Value;
	}

	internal readonly unsafe partial struct BSTR
	{
		internal readonly char* Value;
		public static implicit operator nint(BSTR value) => (nint)value.Value;
		public static explicit operator BSTR(nint value) => (BSTR)(char*)value;
		public static explicit operator BSTR(char* value) => new BSTR(value);
		internal BSTR(char* value) => this.Value = value;
	}

	internal readonly partial struct CHAR
	{
		internal readonly byte Value;
	}

	internal readonly partial struct VARIANT_BOOL
	{
		internal readonly short Value;
	}

	internal partial struct DECIMAL
	{
		internal ushort wReserved;
		internal byte scale;
		internal byte sign;
		internal uint Hi32;
		internal ulong Lo64;
	}

	internal readonly unsafe partial struct HANDLE
	{
		internal readonly void* Value;
		internal HANDLE(void* value) => this.Value = value;
	}

	internal readonly unsafe partial struct HWND
	{
		internal static readonly HWND HWND_MESSAGE = new HWND((void*)(-3));
		internal readonly void* Value;
		internal HWND(void* value) => this.Value = value;
		internal static HWND Null => default;
		internal bool IsNull => this.Value is null;
		public static implicit operator HANDLE(HWND value) => new HANDLE(value.Value);
	}

	internal readonly unsafe partial struct HINSTANCE
	{
		internal readonly void* Value;
		internal HINSTANCE(void* value) => this.Value = value;
	}

	internal readonly partial struct WPARAM
	{
		internal readonly nuint Value;
	}

	internal readonly partial struct LRESULT
	{
		internal readonly nint Value;
		internal LRESULT(nint value) => this.Value = value;
		public static explicit operator LRESULT(nint value) => new LRESULT(value);
	}
}

namespace Windows.Win32
{
	internal partial class SysFreeStringSafeHandle : global::System.Runtime.InteropServices.SafeHandle
	{
		internal SysFreeStringSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(0, ownsHandle) => this.SetHandle(preexistingHandle);
		public override bool IsInvalid => this.handle == 0;
		protected override bool ReleaseHandle()
		{
			PInvoke.SysFreeString((Foundation.BSTR)this.handle);
			return true;
		}
	}

	/// <summary>A C array whose length the native side decides; only the first element is declared.</summary>
	internal partial struct VariableLengthInlineArray<T> where T : unmanaged
	{
		internal T e0;
	}
}
