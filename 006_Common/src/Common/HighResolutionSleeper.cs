/*
 * Lets many instances sleep with finer timing than the ordinary sleep call by sharing one static
 * MultimediaTimer, created and started with an argument of 1. Each Sleep pushes its instance's
 * node onto a lock-free static stack and blocks on its event. Each timer callback detaches the
 * whole stack and signals every node, and Sleep repeats this until a Stopwatch deadline passes.
 * The first instance constructed creates the timer and the last one disposed disposes it, counted
 * under a static lock.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Common
{
    // An high precision sleeper using multimedia timer.
    public class HighResolutionSleeper : SafeDisposable
    {
        /// <summary>
        /// Node of the static wait stack; Next points to the node that was at the head before this
        /// one was pushed.
        /// </summary>
        private class SleepNode
        {
            public EventWaitHandle WaitHandle;
            public SleepNode Next;

            public SleepNode(EventWaitHandle waitHandle)
            {
                this.WaitHandle = waitHandle;
            }
        }

        /// <summary>
        /// Guards objectCount and timer; sleepQueue itself is changed only through Interlocked
        /// calls.
        /// </summary>
        private static readonly object staticLockObject = new Object();
        private static int objectCount = 0;
        private static MultimediaTimer timer = null;
        private static SleepNode sleepQueue = null;
        private readonly SleepNode sleepNode;
        /// <summary>
        /// Held for the whole of a Sleep call, so Dispose can wait on it for that sleep to end.
        /// </summary>
        private readonly Object sleepLockObject = new Object();

        public HighResolutionSleeper()
        {
            this.sleepNode = new SleepNode(new AutoResetEvent(false));

            lock (HighResolutionSleeper.staticLockObject)
            {
                HighResolutionSleeper.objectCount++;
                if (HighResolutionSleeper.objectCount == 1)
                {
                    HighResolutionSleeper.timer = new MultimediaTimer(HighResolutionSleeper.TimerCallback, null);
                    HighResolutionSleeper.timer.Start(1);
                }
            }
        }

        public void Sleep(int millisecondsTimeout)
        {
            if (millisecondsTimeout < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(millisecondsTimeout));
            }

            // Multiplying before dividing keeps precision: with Frequency 10,000,000 and 5 ms the
            // deadline is 50,000 ticks ahead.
            long endTick = Stopwatch.GetTimestamp() + Stopwatch.Frequency * millisecondsTimeout / 1000;

            // Does not wait: a second concurrent Sleep on the same instance throws, unless the
            // instance is already disposed, in which case it returns.
            if (!Monitor.TryEnter(this.sleepLockObject))
            {
                if (this.IsDisposed)
                {
                    return;
                }
                else
                {
                    throw new InvalidOperationException("Operation is already running.");
                }
            }

            try
            {
                if (this.IsDisposed)
                {
                    return;
                }

                // The loop body runs at least once, so even a zero timeout waits for one timer
                // callback.
                do
                {
                    this.SleepInternal();
                }
                while (Stopwatch.GetTimestamp() < endTick && !this.IsDisposed);
            }
            finally
            {
                Monitor.Exit(this.sleepLockObject);
            }
        }

        public void Sleep(TimeSpan timeout)
        {
            // The cast truncates toward zero, so 1.9 ms sleeps 1 ms and -0.5 ms becomes 0 and is
            // accepted.
            long millisecondsTimeout = (long)timeout.TotalMilliseconds;
            if (millisecondsTimeout < 0 || millisecondsTimeout > Int32.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout));
            }

            this.Sleep((int)millisecondsTimeout);
        }

        private void SleepInternal()
        {
            do
            {
                // Reads the current head as this node's Next, then swaps this node in only if the
                // head is still that value; it retries if another sleeper pushed or the callback
                // cleared the stack in between.
                this.sleepNode.Next = Interlocked.CompareExchange(ref sleepQueue, null, null);
            } while (Interlocked.CompareExchange(ref sleepQueue, this.sleepNode, this.sleepNode.Next) != this.sleepNode.Next);

            // The event resets itself on release, so the next pass blocks again until the next
            // callback.
            this.sleepNode.WaitHandle.WaitOne();
            this.sleepNode.Next = null;
        }

        private static void TimerCallback(object? state)
        {
            // Detaching the stack atomically means nodes pushed from now on wait for the next
            // callback.
            SleepNode? node = Interlocked.Exchange(ref sleepQueue, null);
            while (node is not null)
            {
                SleepNode current = node;
                // Next is read before Set because the woken thread clears Next and may push the
                // node again.
                node = node.Next;
                current.WaitHandle.Set();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The empty lock blocks until any running Sleep releases sleepLockObject.
                lock (this.sleepLockObject)
                {
                    // Waits until a running sleep has finished.
                }

                this.sleepNode.WaitHandle.Dispose();
                this.sleepNode.WaitHandle = null!;
                this.sleepNode.Next = null;
            }

            lock (HighResolutionSleeper.staticLockObject)
            {
                HighResolutionSleeper.objectCount--;
                // The last instance to go disposes the shared timer and drops any nodes still
                // queued.
                if (HighResolutionSleeper.objectCount == 0)
                {
                    HighResolutionSleeper.timer.Dispose();
                    HighResolutionSleeper.timer = null!;
                    Interlocked.Exchange(ref HighResolutionSleeper.sleepQueue, null);
                }
            }
        }
    }
}
