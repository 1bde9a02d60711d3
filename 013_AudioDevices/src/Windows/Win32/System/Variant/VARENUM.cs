namespace Windows.Win32.System.Variant;

internal enum VARENUM : ushort
{
    VT_LPWSTR = 31,
}
