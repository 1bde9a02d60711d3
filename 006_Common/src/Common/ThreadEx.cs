/*
 * Runs a delegate on an MTA thread: directly when the caller already is one, otherwise on a
 * thread-pool thread through Task.Run, blocking until it ends. GetResult rethrows the delegate's
 * exception itself rather than wrapping it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common
{
    public static class ThreadEx
    {
        public static void RunInMTA(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
            {
                action();
            }
            else
            {
                Task.Run(action).GetAwaiter().GetResult();
            }
        }

        public static TResult RunInMTA<TResult>(Func<TResult> function)
        {
            if (function == null)
            {
                throw new ArgumentNullException(nameof(function));
            }

            return Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA
                ? function()
                : Task.Run(function).GetAwaiter().GetResult();
        }
    }
}
