/*
 * Ties a shown progress window and its view model to a linked cancellation source, forwarding
 * progress, message and indeterminate state to the view model and closing the window on dispose.
 */
using System.Threading;
using Dalvator.Common;

namespace Dalvator.Services.Progress;

internal sealed class RealProgressSession : IProgressSession
{
    private readonly ProgressWindow window;
    private readonly ProgressWindowVM vm;
    private readonly CancellationTokenSource cts;
    private int disposed;

    public RealProgressSession(ProgressWindow window, ProgressWindowVM vm, CancellationTokenSource cts)
    {
        this.window = window;
        this.vm = vm;
        this.cts = cts;
        Progress = new SynchronousProgress<int>(value => vm.Progress = value);
    }

    public System.IProgress<int> Progress { get; }
    public CancellationToken Token => cts.Token;
    public void UpdateMessage(string message) => vm.Message = message;
    public void SetIndeterminate(bool value) => vm.IsIndeterminate = value;

    public void Dispose()
    {
        // Only the first Dispose call, even among concurrent calls, gets past this exchange.
        if (Interlocked.Exchange(ref disposed, 1) != 0) return;
        try
        {
            // Closes on the window's own thread; errors are swallowed so the source below is still
            // disposed.
            if (window.Dispatcher.CheckAccess())
                window.ForceClose();
            else
                window.Dispatcher.Invoke(window.ForceClose);
        }
        catch
        {
        }
        cts.Dispose();
    }
}
