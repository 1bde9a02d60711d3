/*
 * Throttles a UI action. Run only signals a background worker, which waits until the next allowed
 * time and then invokes the action on the dispatcher at the given priority. Signals that arrive
 * while the worker is busy or waiting collapse into one, because an auto-reset event is either set
 * or not. A true result from the action starts a new interval; false or an exception lets the next
 * signal run without delay. Dispose cancels the worker and releases the cancellation source once
 * the worker has ended.
 */
using Nito.AsyncEx;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace VelreTix;

public sealed class ActionRateLimiter : IDisposable
{
    public ActionRateLimiter(Dispatcher dispatcher, TimeSpan minInterval, Func<bool> action, DispatcherPriority priority = DispatcherPriority.Background, bool executeImmediately = true)
    {
        this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        this.action = action ?? throw new ArgumentNullException(nameof(action));
        this.priority = priority;
        this.executeImmediately = executeImmediately;

        if (minInterval <= TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(minInterval));
        }

        // The interval in Stopwatch ticks, rounded up. For example, with a Frequency of
        // 10,000,000, a 50 ms interval is 500,000 ticks.
        intervalStopwatchTicks = (long)Math.Ceiling(minInterval.TotalSeconds * Stopwatch.Frequency);

        signal = new AsyncAutoResetEvent(set: false);
        cancelSource = new CancellationTokenSource();
        workerTask = Task.Run(WorkerAsync);
    }

    public void Run()
    {
        if (disposed != 0)
        {
            return;
        }

        signal.Set();
    }

    private async Task WorkerAsync()
    {
        CancellationToken token = cancelSource.Token;
        // Zero means no run has been scheduled yet, so the first signal sets the baseline.
        long nextAllowedTimestamp = 0;

        while (true)
        {
            try
            {
                await signal.WaitAsync(token).ConfigureAwait(false);

                if (disposed != 0)
                {
                    break;
                }

                if (nextAllowedTimestamp == 0)
                {
                    long now = Stopwatch.GetTimestamp();
                    // With executeImmediately false, the very first run waits one full interval
                    // after its signal.
                    nextAllowedTimestamp = executeImmediately ? now : now + intervalStopwatchTicks;
                }

                while (true)
                {
                    long now = Stopwatch.GetTimestamp();
                    // The remaining wait is recomputed from the clock on every pass. The loop
                    // exits only once that wait is zero or negative.
                    long waitTicks = nextAllowedTimestamp - now;
                    if (waitTicks <= 0)
                    {
                        break;
                    }

                    // Используем секунды, затем конвертируем в TimeSpan для точности на субсекундных интервалах
                    double waitSeconds = waitTicks / (double)Stopwatch.Frequency;
                    var delay = TimeSpan.FromSeconds(waitSeconds);

                    // Минимум 1 мс, чтобы не крутиться вхолостую
                    if (delay <= TimeSpan.Zero)
                    {
                        delay = TimeSpan.FromMilliseconds(1);
                    }

                    await Task.Delay(delay, token).ConfigureAwait(false);
                }

                await dispatcher.InvokeAsync(() =>
                {
                    if (disposed != 0)
                    {
                        return;
                    }

                    // The timestamp is taken before the action runs, so the interval is measured
                    // from the action's start, not its end.
                    long now = Stopwatch.GetTimestamp();
                    bool updateNext = false;
                    try
                    {
                        updateNext = action();
                    }
                    catch
                    {
                        updateNext = false;
                    }

                    // Only a true result moves the next allowed time. For example, with a 1 s
                    // interval, a successful run at t=10 s makes a signal at t=10.3 s wait until
                    // t=11 s.
                    if (updateNext)
                    {
                        nextAllowedTimestamp = now + intervalStopwatchTicks;
                    }
                }, priority, token).Task.ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                break;
            }
            catch (InvalidOperationException) when (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                // A dispatcher that is shutting down makes InvokeAsync fail, and that ends the
                // worker for good.
                break;
            }
            catch
            {
                // Подавляем все исключения, кроме отмены
            }
        }
    }

    public void Dispose()
    {
        if (Interlocked.Exchange(ref disposed, 1) == 1)
        {
            return;
        }

        cancelSource.Cancel();
        // Set wakes a worker that is blocked in WaitAsync. Either way the worker then sees the
        // flag or the canceled token and exits.
        signal.Set();

        // The token source is disposed only after the worker finishes, so its token is never used
        // after disposal.
        _ = workerTask.ContinueWith(_ => cancelSource.Dispose(), TaskScheduler.Default);
    }

    private readonly Dispatcher dispatcher;
    private readonly DispatcherPriority priority;
    private readonly Func<bool> action;
    private readonly bool executeImmediately;
    private readonly long intervalStopwatchTicks;
    private readonly AsyncAutoResetEvent signal;
    private readonly CancellationTokenSource cancelSource;
    private readonly Task workerTask;
    private volatile int disposed; // 0/1
}
