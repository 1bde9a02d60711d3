/*
 * Turns a failed HRESULT into a WinApiException with the given message, wrapping the framework
 * exception for that code; AudioCapturer reads InnerException.HResult from it.
 */
using Common;
using Windows.Win32.Foundation;
using System.Runtime.InteropServices;

namespace AudioCapture;

internal static class HResultExtensions
{
    public static void ThrowOnFailure(this HRESULT hr, string message)
    {
        if (hr.Failed)
        {
            throw new WinApiException(message, Marshal.GetExceptionForHR(hr));
        }
    }
}
