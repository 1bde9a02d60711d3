/*
 * Ties a shown progress window to its view model and cancellation source for the length of one
 * operation. Progress, message and indeterminate updates go straight to the view model. Dispose
 * closes the window and frees the token source.
 */
using System;
using System.Threading;

namespace VelreTix.Services.Progress;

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
        // Progress values are written to the view model on the reporting thread, with no
        // SynchronizationContext post.
        Progress = new Common.SynchronousProgress<int>(value => vm.Progress = value);
    }

    public IProgress<int> Progress { get; }

    public CancellationToken Token => cts.Token;

    public void UpdateMessage(string message) => vm.Message = message;

    public void SetIndeterminate(bool value) => vm.IsIndeterminate = value;

    public void Dispose()
    {
        // Interlocked.Exchange lets only the first of several, even concurrent, Dispose calls do
        // the work.
        if (System.Threading.Interlocked.Exchange(ref disposed, 1) != 0) return;

        try
        {
            // The window can only be closed on its own dispatcher thread.
            if (window.Dispatcher.CheckAccess())
            {
                window.ForceClose();
            }
            else
            {
                window.Dispatcher.Invoke(window.ForceClose);
            }
        }
        catch { }

        // Runs even if closing the window threw, because that exception is swallowed above.
        cts.Dispose();
    }
}
