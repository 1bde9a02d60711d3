/*
 * Turns a failed HRESULT into a WinApiException that carries the given message and the system
 * exception for that code.
 */
using System.Runtime.InteropServices;
using Common;
using Windows.Win32.Foundation;

namespace ScreenCaptureWgc
{
	internal static class HResultExtensions
	{
		public static void ThrowOnFailure(this HRESULT hr, string message)
		{
			if (hr.Failed)
			{
				throw new WinApiException(message, Marshal.GetExceptionForHR((int)hr));
			}
		}
	}
}
