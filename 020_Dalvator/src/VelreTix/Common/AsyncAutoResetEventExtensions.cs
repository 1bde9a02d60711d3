using Nito.AsyncEx;

namespace VelreTix.Common;

using System;
using System.Threading;
using System.Threading.Tasks;

public static class AsyncAutoResetEventExtensions
{
    /// <summary>
    /// Waits for the AsyncAutoResetEvent to become signaled or until the specified timeout elapses.
    /// Returns true if signaled, false if timed out.
    /// Throws OperationCanceledException if cancellation is requested.
    /// </summary>
    public static async Task<bool> WaitAsync(this AsyncAutoResetEvent ev, TimeSpan timeout, CancellationToken cancellationToken)
    {
        if (ev == null) throw new ArgumentNullException(nameof(ev));

        // Only the infinite-timeout sentinel may be negative.
        if (timeout < TimeSpan.Zero && timeout != Timeout.InfiniteTimeSpan)
            throw new ArgumentOutOfRangeException(nameof(timeout));

        // Support "immediate" poll semantics (timeout = 0)
        if (timeout == TimeSpan.Zero)
        {
            // A zero timeout never consumes a signal; it only checks cancellation.
            cancellationToken.ThrowIfCancellationRequested();
            return false;
        }

        // Fast path: infinite timeout, just wait until signaled or canceled
        if (timeout == Timeout.InfiniteTimeSpan)
        {
            await ev.WaitAsync(cancellationToken);
            return true;
        }

        // Combines the caller's token with an internal timer so one wait can end for either
        // reason.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        cts.CancelAfter(timeout);

        try
        {
            await ev.WaitAsync(cts.Token);
            return true;
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            // Timed out due to our internal cts timer
            return false;
        }
        // If the original token caused cancellation, the exception propagates
    }
}
