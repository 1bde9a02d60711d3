using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Foundation.Tests;

public class CommonTests
{
    [Fact]
    public void StoppedStopwatchHoldsItsTimeAndResumesFromIt()
    {
        var stopwatch = new StoppableStopwatch();
        stopwatch.Start();
        Thread.Sleep(20);
        stopwatch.Stop();
        long held = stopwatch.GetTimestamp(out bool isStarted);
        Thread.Sleep(50);

        Assert.False(isStarted);
        Assert.Equal(held, stopwatch.GetTimestamp());

        stopwatch.Start();
        long resumed = stopwatch.GetTimestamp();
        Assert.InRange(resumed, held, held + stopwatch.Frequency * 40 / 1000);
    }

    [Fact]
    public async Task EventHandlersRunOffTheRaisingThreadAndTheirErrorsAreLogged()
    {
        var logger = new ListLogger();
        var invoker = new AsyncEventInvoker<EventArgs>(logger, "Test");
        int raisingThread = Environment.CurrentManagedThreadId;
        int handlerThread = raisingThread;
        EventHandler<EventArgs> failing = (_, _) => throw new InvalidOperationException("boom");
        invoker.Subscribe(failing);
        invoker.Subscribe((_, _) => handlerThread = Environment.CurrentManagedThreadId);

        await invoker.InvokeAsync(this, EventArgs.Empty);

        Assert.NotEqual(raisingThread, handlerThread);
        Assert.IsType<InvalidOperationException>(Assert.Single(logger.Errors));
        invoker.Unsubscribe(failing);
        Assert.Single(invoker.Subscribers);
    }

    [Fact]
    public async Task EventsPastTheQueueOrTheirAgeAreDropped()
    {
        var started = new SemaphoreSlim(0);
        var gate = new ManualResetEventSlim();
        var seen = new List<int>();
        var invoker = new AsyncEventInvoker<int>(new ListLogger(), "Test", 2, TimeSpan.FromSeconds(1));
        invoker.Subscribe((_, e) => { started.Release(); gate.Wait(); seen.Add(e); });

        var first = invoker.InvokeAsync(null, 1);
        await started.WaitAsync();
        var dropped = invoker.InvokeAsync(null, 2);
        invoker.InvokeAsync(null, 3);
        var last = invoker.InvokeAsync(null, 4);
        await dropped;
        gate.Set();
        await Task.WhenAll(first, last);

        Assert.Equal(new[] { 1, 3, 4 }, seen);

        gate.Reset();
        var blocking = invoker.InvokeAsync(null, 5);
        await started.WaitAsync(); // the releases of 3 and 4, then of 5
        await started.WaitAsync();
        await started.WaitAsync();
        var stale = invoker.InvokeAsync(null, 6);
        await Task.Delay(1300);
        gate.Set();
        await Task.WhenAll(blocking, stale);
        Assert.Equal(new[] { 1, 3, 4, 5 }, seen);
    }

    [Fact]
    public void ClampRefusesAnEmptyRange()
    {
        Assert.Equal(10, 12.Clamp(0, 10));
        Assert.Throws<ArgumentException>(() => MathEx.Clamp(1, 5, 0));
    }

    private sealed class ListLogger : ILogger
    {
        public List<Exception> Errors { get; } = new();

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (exception != null) lock (Errors) Errors.Add(exception);
        }
    }
}
