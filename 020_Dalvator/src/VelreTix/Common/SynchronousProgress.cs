using System;

namespace VelreTix.Common;

/// <summary>
/// A synchronous alternative to Progress(Of T), by ignoring the SynchronizationContext
/// </summary>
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
