/*
 * IProgress that invokes the callback at once on the reporting thread, unlike Progress<T>, which
 * posts to a captured synchronization context.
 */
using System;

namespace Dalvator.Common
{
    public sealed class SynchronousProgress<T> : IProgress<T>
    {
        private readonly Action<T> _callback;

        public SynchronousProgress(Action<T> callback)
        {
            _callback = callback;
        }

        void IProgress<T>.Report(T data)
        {
            _callback.Invoke(data);
        }
    }
}
