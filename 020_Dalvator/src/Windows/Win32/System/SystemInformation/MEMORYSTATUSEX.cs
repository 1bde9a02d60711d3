// Hand-written in the form CsWin32 generates (CsWin32 is not available).
namespace Windows.Win32.System.SystemInformation;

internal partial struct MEMORYSTATUSEX
{
    internal uint dwLength;
    internal uint dwMemoryLoad;
    internal ulong ullTotalPhys;
    internal ulong ullAvailPhys;
    internal ulong ullTotalPageFile;
    internal ulong ullAvailPageFile;
    internal ulong ullTotalVirtual;
    internal ulong ullAvailVirtual;
    internal ulong ullAvailExtendedVirtual;
}
