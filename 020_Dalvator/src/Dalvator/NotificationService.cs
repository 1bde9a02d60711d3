/*
 * Queues notification requests and publishes them through MediatR one at a time on a background
 * task. ShowMessage and ShowError only write a ShowNotification with its icon and optional options
 * builder to an unbounded channel, then return at once. The loop started in the constructor drains
 * the channel and logs publish failures, so one failure does not stop the rest.
 * NotificationOptions is a fluent builder whose With methods return the same instance.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using Dalvator.Notifications;
using H.NotifyIcon.Core;

namespace Dalvator
{
    public class NotificationOptions
    {
        public IBaseRequest? Command { get; private set; }

        public NotificationOptions WithCommand(IBaseRequest? command)
        {
            Command = command;
            return this;
        }

        public bool RespectSilentMode { get; private set; }

        public NotificationOptions WithRespectSilentMode(bool value)
        {
            RespectSilentMode = value;
            return this;
        }
    }

    public class NotificationService
    {
        private readonly IPublisher publisher;
        private readonly ILogger logger;
        private readonly Channel<ShowNotification> notificationQueue;

        public NotificationService(IPublisher publisher, ILogger<NotificationService> logger)
        {
            this.publisher = publisher;
            this.logger = logger;

            // SingleReader matches the one loop below, while any thread may write; with
            // synchronous continuations off, the reader never resumes inline inside a caller's
            // TryWrite.
            this.notificationQueue = Channel.CreateUnbounded<ShowNotification>(new UnboundedChannelOptions
            {
                SingleReader = true,
                SingleWriter = false,
                AllowSynchronousContinuations = false,
            });

            // The task is neither stored nor awaited; draining begins as soon as the service is
            // constructed.
            Task.Run(ProcessQueueAsync);
        }

        public void ShowMessage(string text, Action<NotificationOptions>? optionsBuilder = null)
        {
            // On an unbounded channel, TryWrite fails only after the writer is completed, which
            // this class never does.
            this.notificationQueue.Writer.TryWrite(new ShowNotification(text, optionsBuilder, NotificationIcon.Info));
        }

        public void ShowError(string text, Action<NotificationOptions>? optionsBuilder = null)
        {
            this.notificationQueue.Writer.TryWrite(new ShowNotification(text, optionsBuilder, NotificationIcon.Error));
        }

        private async Task ProcessQueueAsync()
        {
            while (true)
            {
                while (this.notificationQueue.Reader.TryRead(out var notification))
                {
                    try
                    {
                        await this.publisher.Publish(notification).ConfigureAwait(false);
                    }
                    catch (TimeoutException e)
                    {
                        this.logger.LogError(e, "Notification completion timeout");
                    }
                    catch (Exception e)
                    {
                        this.logger.LogError(e, "Failed to show notification");
                    }
                }

                // The loop drains the channel first and then waits; WaitToReadAsync returns false
                // only once the writer is completed, which is the loop's only exit.
                if (!await this.notificationQueue.Reader.WaitToReadAsync().ConfigureAwait(false))
                    break;
            }
        }
    }
}
