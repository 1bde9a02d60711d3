namespace Windows.Win32.Foundation;

internal readonly partial struct HRESULT
{
    internal static readonly HRESULT E_ACCESSDENIED = (HRESULT)0x80070005;
    internal static readonly HRESULT DXGI_ERROR_NOT_FOUND = (HRESULT)0x887A0002;
    internal static readonly HRESULT DXGI_ERROR_UNSUPPORTED = (HRESULT)0x887A0004;
    internal static readonly HRESULT DXGI_ERROR_ACCESS_LOST = (HRESULT)0x887A0026;
    internal static readonly HRESULT DXGI_ERROR_WAIT_TIMEOUT = (HRESULT)0x887A0027;
}

internal readonly unsafe struct HMODULE
{
    internal readonly void* Value;

    internal HMODULE(void* value) => Value = value;
}

internal readonly unsafe struct HWND
{
    internal readonly void* Value;
}

internal readonly unsafe struct PSTR
{
    internal readonly byte* Value;
}

internal readonly unsafe struct PCSTR
{
    internal readonly byte* Value;
}

internal struct LUID
{
    internal uint LowPart;
    internal int HighPart;
}
