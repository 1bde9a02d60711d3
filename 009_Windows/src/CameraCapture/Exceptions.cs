/*
 * Exception types for failed Media Foundation and Win32 calls, plus an HRESULT extension. The
 * extension turns a failing code into a MediaFoundationException whose message names the call and
 * whose inner exception comes from Marshal.GetExceptionForHR.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace CameraCapture
{
    public class MediaFoundationException : Exception
    {
        public MediaFoundationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class WinApiException : Exception
    {
        public WinApiException(string message, Win32Exception inner)
            : base(message, inner)
        {
        }
    }

    internal static class HResultExtensions
    {
        internal static void ThrowOnFailure(this HRESULT hr, string message)
        {
            if (hr.Failed)
            {
                throw new MediaFoundationException(message, Marshal.GetExceptionForHR(hr));
            }
        }
    }
}
