/*
 * Reports the free space on the volume that holds a path. It can also wait, by polling, until that
 * space drops to a threshold.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Windows.Win32;

namespace Dalvator;

public class DiskSpaceMonitor
{
    public string DiskName { get; }

    public DiskSpaceMonitor(string path)
    {
        if (path == null) throw new ArgumentNullException(nameof(path));
        // Keeps only the root of the path, so C:\Videos\a.mp4 gives C:\.
        DiskName = System.IO.Path.GetPathRoot(path);
    }

    public unsafe ulong GetFreeSpace()
    {
        ulong freeBytes;
        var succeeded = PInvoke.GetDiskFreeSpaceEx(DiskName, &freeBytes, null, null);
        if (!succeeded) throw new InvalidOperationException($"GetDiskFreeSpaceEx(\"{DiskName}\") failed.", new Win32Exception());
        return freeBytes;
    }

    public async Task WaitForLowDiskSpaceAsync(ulong diskSpaceThreshold, CancellationToken cancellationToken = default)
    {
        while (GetFreeSpace() > diskSpaceThreshold)
        {
            // Polls every 100 ms and returns once free bytes are at or below the threshold.
            // Cancelling ends the wait with an exception from Task.Delay.
            await Task.Delay(100, cancellationToken).ConfigureAwait(false);
        }
    }
}
