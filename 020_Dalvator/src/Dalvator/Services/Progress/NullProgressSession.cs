using System;
using System.Threading;
using Dalvator.Common;

namespace Dalvator.Services.Progress;

// Used when the caller does not want a UI. The token comes from the caller so cancellation still works.
internal sealed class NullProgressSession : IProgressSession
{
    private readonly CancellationToken token;

    public NullProgressSession(CancellationToken token) => this.token = token;

    /// <summary>
    /// Progress reports are discarded, but a non-null instance is still returned so callers need no
    /// null checks.
    /// </summary>
    public IProgress<int> Progress { get; } = new SynchronousProgress<int>(_ => { });
    public CancellationToken Token => token;
    public void UpdateMessage(string message) { }
    public void SetIndeterminate(bool value) { }
    public void Dispose() { }
}
