/*
 * Turns a failed HRESULT into a COMException that carries the caller's message and wraps the
 * exception mapped from that HRESULT.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace VelreTix;

internal static class HResultExtensions
{
    internal static void ThrowOnFailure(this HRESULT hr, string message)
    {
        if (hr.Failed)
        {
            throw new COMException(message, Marshal.GetExceptionForHR(hr));
        }
    }
}
