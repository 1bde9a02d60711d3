/*
 * Disposable progress session exposing integer progress, a cancellation token, and message and
 * indeterminate updates.
 */
using System;
using System.Threading;

namespace Dalvator.Services.Progress;

public interface IProgressSession : IDisposable
{
    IProgress<int> Progress { get; }

    CancellationToken Token { get; }

    void UpdateMessage(string message);

    void SetIndeterminate(bool value);
}
