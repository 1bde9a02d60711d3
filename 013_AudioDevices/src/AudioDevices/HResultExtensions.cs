/*
 * Turns a failed HRESULT into a WinApiException with the given message and the HRESULT's own
 * exception as inner exception; success returns silently.
 */
using Common;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace AudioDevices
{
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
}
