/*
 * Runs a caller-supplied action on a WPF dispatcher no more often than a minimum interval, and
 * merges bursts of requests. Run only sets an auto-reset signal. A single background worker,
 * started by the constructor, waits for that signal, delays until the next allowed timestamp, then
 * invokes the action on the dispatcher and awaits it. Requests that arrive while the worker is
 * delaying or invoking collapse into one further run, because the signal holds at most one set.
 * Dispose marks the instance, cancels the worker and wakes it so it can exit.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using Nito.AsyncEx;

namespace Dalvator;

public sealed class ActionRateLimiter : IDisposable
{
	private readonly Dispatcher dispatcher;
	private readonly DispatcherPriority priority;
	private readonly Func<bool> action;
	private readonly bool executeImmediately;
	private readonly long intervalStopwatchTicks;
	private readonly AsyncAutoResetEvent signal;
	private readonly CancellationTokenSource cancelSource;
	private readonly Task workerTask;
	private volatile int disposed;

	public ActionRateLimiter(Dispatcher dispatcher, TimeSpan minInterval, Func<bool> action,
		DispatcherPriority priority = DispatcherPriority.Background, bool executeImmediately = true)
	{
		if (dispatcher == null) throw new ArgumentNullException(nameof(dispatcher));
		if (action == null) throw new ArgumentNullException(nameof(action));
		if (minInterval <= TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(minInterval));

		this.dispatcher = dispatcher;
		this.action = action;
		this.priority = priority;
		this.executeImmediately = executeImmediately;
		// The interval is converted to Stopwatch ticks and rounded up, so the spacing is never
		// shorter than requested; for example, 100 ms at a frequency of 10,000,000 gives 1,000,000
		// ticks.
		intervalStopwatchTicks = (long)Math.Ceiling(minInterval.TotalSeconds * Stopwatch.Frequency);

		signal = new AsyncAutoResetEvent(false);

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
		var token = cancelSource.Token;
		// Zero means nothing has been scheduled yet. Only the worker and the dispatcher callback
		// write this value, and the worker awaits that callback, so the two never run at the same
		// time.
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
					if (executeImmediately)
					{
						nextAllowedTimestamp = now;
					}
					else
					{
						nextAllowedTimestamp = now + intervalStopwatchTicks;
					}
				}

				while (true)
				{
					long now = Stopwatch.GetTimestamp();
					long remainingTicks = nextAllowedTimestamp - now;
					if (remainingTicks <= 0)
					{
						break;
					}

					var delay = TimeSpan.FromSeconds((double)remainingTicks / Stopwatch.Frequency);
					if (delay <= TimeSpan.Zero)
					{
						delay = TimeSpan.FromMilliseconds(1);
					}

					await Task.Delay(delay, token).ConfigureAwait(false);
				}
				
				// The timestamp is taken before the action runs, so the action's own duration
				// counts toward the interval. It is advanced only when the action returns true; a
				// false return or an exception leaves it unchanged, so the next signal can run at
				// once.
				await dispatcher.InvokeAsync(() =>
				{
					if (disposed != 0) return;
					long ts = Stopwatch.GetTimestamp();
					bool ok = false;
					try
					{
						ok = action();
					}
					catch
					{
						ok = false;
					}
					
					if (ok)
					{
						nextAllowedTimestamp = ts + intervalStopwatchTicks;
					}
				}, priority, token).Task.ConfigureAwait(false);
			}
			catch (OperationCanceledException) when (token.IsCancellationRequested)
			{
				break;
			}
			catch (InvalidOperationException) when (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
			{
				break;
			}
			catch
			{
				// ignored
			}
		}
	}

	public void Dispose()
	{
		if (Interlocked.Exchange(ref disposed, 1) == 1)
		{
			// Already disposed
			return;
		}

		cancelSource.Cancel();
		signal.Set();

		workerTask.ContinueWith(_ =>
		{
			cancelSource.Dispose();
		}, TaskScheduler.Default);
	}
}
