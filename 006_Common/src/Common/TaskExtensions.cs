/*
 * Awaits a task with a time limit and optional cancellation, rethrowing the task's own outcome
 * when it finishes in time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// Task的扩展方法。
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// 如果try完成的时间不超过timeout的时间，直接返回该try。
        /// 否则抛异常。如果但token已取消，抛出OperationCanceledException，否则抛出timeoutException。
        /// </summary>
        public static async Task WaitAsync(this Task task, TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Linking to the caller's token makes the delay end early on cancellation. WhenAny
            // then returns the delay task, and the check below throws OperationCanceledException
            // instead of TimeoutException.
            using (var delayCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (await Task.WhenAny(task, Task.Delay(timeout, delayCts.Token)).ConfigureAwait(false) != task)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    throw new TimeoutException();
                }
                // Cancelling stops the pending delay timer once the task has finished first.
                delayCts.Cancel();
                // Rethrows the task's exception, if it has one.
                await task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// 如果try完成的时间不超过timeout的时间，直接返回该try。
        /// 否则抛异常。如果但token已取消，抛出OperationCanceledException，否则抛出timeoutException。
        /// </summary>
        public static async Task<TResult> WaitAsync<TResult>(this Task<TResult> task, TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            await WaitAsync((Task)task, timeout, cancellationToken).ConfigureAwait(false);
            // The task is already complete here, so this only unwraps its result.
            return await task.ConfigureAwait(false);
        }
    }
}
