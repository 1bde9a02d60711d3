using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Common
{
    /// <summary>
    /// Raises an event off the raising thread: <see cref="InvokeAsync"/> only queues the event, so
    /// a hook or capture thread returns at once, and one background loop calls the subscribers in
    /// the order the events were raised. A handler's exception is logged, not thrown.
    /// <para>
    /// maxPendingEvents (30 by default) bounds the queue: while the handlers lag behind, the oldest
    /// pending event is dropped for the newest. maxEventAge drops an event that waited longer than
    /// that before its turn (a stale audio level is of no use); zero keeps every event.
    /// </para>
    /// </summary>
    public class AsyncEventInvoker<TEventArgs>
    {
        private const int DefaultMaxPendingEvents = 30;

        private readonly ILogger logger;
        private readonly string eventName;
        private readonly TimeSpan maxEventAge;
        private readonly Channel<PendingEvent> pendingEvents;
        private readonly object subscribersLock = new();
        private ImmutableList<EventHandler<TEventArgs>> subscribers = ImmutableList<EventHandler<TEventArgs>>.Empty;

        public AsyncEventInvoker(ILogger logger, string eventName)
            : this(logger, eventName, DefaultMaxPendingEvents)
        {
        }

        public AsyncEventInvoker(ILogger logger, string eventName, int maxPendingEvents)
            : this(logger, eventName, maxPendingEvents, TimeSpan.Zero)
        {
        }

        public AsyncEventInvoker(ILogger logger, string eventName, int maxPendingEvents, TimeSpan maxEventAge)
        {
            this.logger = logger;
            this.eventName = eventName;
            this.maxEventAge = maxEventAge;
            pendingEvents = Channel.CreateBounded<PendingEvent>(
                new BoundedChannelOptions(maxPendingEvents) { FullMode = BoundedChannelFullMode.DropOldest, SingleReader = true },
                dropped => dropped.Completion.TrySetResult());
            Task.Run(InvokePendingEventsAsync);
        }

        public IReadOnlyList<EventHandler<TEventArgs>> Subscribers => subscribers;

        public void Subscribe(EventHandler<TEventArgs>? handler)
        {
            if (handler == null) return;
            lock (subscribersLock) subscribers = subscribers.Add(handler);
        }

        public void Unsubscribe(EventHandler<TEventArgs>? handler)
        {
            if (handler == null) return;
            lock (subscribersLock) subscribers = subscribers.Remove(handler);
        }

        /// <summary>
        /// Queues the event and returns at once. The task completes when the subscribers have run,
        /// or the event was dropped.
        /// </summary>
        public Task InvokeAsync(object? sender, TEventArgs e)
        {
            var pendingEvent = new PendingEvent(sender, e, Stopwatch.GetTimestamp());
            pendingEvents.Writer.TryWrite(pendingEvent);
            return pendingEvent.Completion.Task;
        }

        private async Task InvokePendingEventsAsync()
        {
            await foreach (var pendingEvent in pendingEvents.Reader.ReadAllAsync())
            {
                if (maxEventAge == TimeSpan.Zero || Stopwatch.GetElapsedTime(pendingEvent.Timestamp) <= maxEventAge)
                {
                    foreach (var handler in subscribers)
                    {
                        try
                        {
                            handler(pendingEvent.Sender, pendingEvent.EventArgs);
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "{eventName} event handler failed", eventName);
                        }
                    }
                }
                else
                {
                    logger.LogDebug("{eventName} event dropped: older than {maxEventAge}", eventName, maxEventAge);
                }

                pendingEvent.Completion.TrySetResult();
            }
        }

        private sealed record PendingEvent(object? Sender, TEventArgs EventArgs, long Timestamp)
        {
            public TaskCompletionSource Completion { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
