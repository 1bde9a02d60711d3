/*
 * Disposable type that also exposes its disposed state and dispose lock.
 */
using System;

namespace Common
{
    public interface ISafeDisposable : IDisposable
    {
        bool IsDisposed { get; }

        object DisposeLockObject { get; }
    }
}
