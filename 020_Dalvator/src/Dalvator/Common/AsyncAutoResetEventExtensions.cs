/*
 * Adds a timed, cancellable wait to Nito's AsyncAutoResetEvent that returns true when the event is
 * signaled and false when the timeout elapses first, while cancellation of the caller's own token
 * still throws.
 */
namespace Dalvator.Common
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Nito.AsyncEx;

    public static class AsyncAutoResetEventExtensions
    {
        public static async Task<bool> WaitAsync(this AsyncAutoResetEvent ev, TimeSpan timeout, CancellationToken cancellationToken)
        {
            if (ev == null)
            {
                throw new ArgumentNullException(nameof(ev));
            }

            // Timeout.InfiniteTimeSpan is -1 ms, so it has to be exempted from the negative check.
            if (timeout < TimeSpan.Zero && timeout != Timeout.InfiniteTimeSpan)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout));
            }

            // Early return for zero timeout
            if (timeout == TimeSpan.Zero)
            {
                // A zero timeout never touches the event, so it returns false even when the event
                // is already set, and no signal is consumed.
                cancellationToken.ThrowIfCancellationRequested();
                return false;
            }

            // Early return for infinite timeout
            if (timeout == Timeout.InfiniteTimeSpan)
            {
                await ev.WaitAsync(cancellationToken);
                return true;
            }

            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                cts.CancelAfter(timeout);
                try
                {
                    await ev.WaitAsync(cts.Token);
                    return true;
                }
                catch (OperationCanceledException)
                    when (!cancellationToken.IsCancellationRequested)
                {
                    // Reached only when the linked token fired but the caller's token did not,
                    // which means CancelAfter expired; a cancellation by the caller skips this
                    // filter and propagates as an exception.
                    return false;
                }
            }
        }
    }
}
