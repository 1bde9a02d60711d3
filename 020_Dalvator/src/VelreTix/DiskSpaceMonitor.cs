using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Win32;

namespace VelreTix
{
	/// <summary>
	///   Monitors the free space on a disk volume
	/// </summary>
	public class DiskSpaceMonitor
	{
		/// <summary>
		///   The path to the disk volume, e.g. C:\
		/// </summary>
		public string DiskName { get; }

		public DiskSpaceMonitor(string path)
		{
			if (path is null)
				throw new ArgumentNullException(nameof(path));

			// Reduces any path to its volume root, e.g. C:\Videos\a.mp4 becomes C:\.
			DiskName = Path.GetPathRoot(path);
		}

		/// <summary>
		/// Calculates the amount of free space available to the caller on the disk volume specified in <see cref="DiskName"/>
		/// </summary>
		/// <returns>Free space in bytes</returns>
		public unsafe ulong GetFreeSpace()
		{
			// Receives the bytes free to the calling user, which can be less than the volume's
			// total free space when quotas apply.
			ulong freeBytesAvailable;
			if (!PInvoke.GetDiskFreeSpaceEx(DiskName, &freeBytesAvailable, null, null))
				throw new InvalidOperationException("GetDiskFreeSpaceEx(\"" + DiskName + "\") failed.", new Win32Exception());

			return freeBytesAvailable;
		}

		/// <summary>
		/// Wait until no more than <paramref name="diskSpaceThreshold"/> bytes are free on the disk volume
		/// </summary>
		public async Task WaitForLowDiskSpaceAsync(ulong diskSpaceThreshold, CancellationToken cancellationToken = default)
		{
			// Polls every 100 ms and completes once free space is at or below the threshold; a
			// failed query throws out of the wait, and cancellation ends it with an exception.
			while (GetFreeSpace() > diskSpaceThreshold)
				await Task.Delay(100, cancellationToken).ConfigureAwait(false);
		}
	}
}
