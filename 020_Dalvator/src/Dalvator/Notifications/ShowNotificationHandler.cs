/*
 * Shows one tray balloon at a time and waits until the user closes or clicks it, or until 30
 * seconds pass. Handle runs off the UI thread and marshals through the dispatcher, while the
 * [UIThread] methods share currentNotificationCompletionSource. ShowBalloonTip subscribes to the
 * events and creates that source, and CompleteCurrentNotification unsubscribes, clears it and
 * completes the task Handle awaits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Common;

using H.NotifyIcon.Core;

using MediatR;

namespace Dalvator.Notifications
{
    internal class ShowNotificationHandler : INotificationHandler<ShowNotification>
    {
        private static readonly TimeSpan NotificationTimeout = TimeSpan.FromSeconds(30);

        private readonly NotifyIcon notifyIcon;
        private readonly Settings settings;
        private readonly Dispatcher dispatcher;
        private readonly IMediator mediator;

        /// <summary>
        /// Non-null exactly while a balloon is pending; it is touched only by the [UIThread]
        /// methods, so no lock guards it.
        /// </summary>
        private TaskCompletionSource<bool> currentNotificationCompletionSource;

        public ShowNotificationHandler(
            NotifyIcon notifyIcon,
            Settings settings,
            Dispatcher dispatcher,
            IMediator mediator)
        {
            this.notifyIcon = notifyIcon;
            this.settings = settings;
            this.dispatcher = dispatcher;
            this.mediator = mediator;
        }

        public async Task Handle(ShowNotification notification, CancellationToken cancellationToken)
        {
            var options = new NotificationOptions();
            notification.OptionsBuilder?.Invoke(options);

            // The setting is read on the dispatcher thread, and the notification is dropped in
            // silent mode unless its options turn off RespectSilentMode.
            var isSilent = dispatcher.InvokeIfRequired(() => settings.SilentMode);
            if (isSilent && options.RespectSilentMode)
            {
                return;
            }

            // NOTE: Debounce
            await Task.Delay(TimeSpan.FromMilliseconds(500), cancellationToken).ConfigureAwait(false);

            // InvokeAsync yields the Task returned by ShowBalloonTip, so this await gets that
            // inner task without waiting for the balloon to close.
            var showBalloonTipTask = await dispatcher
                .InvokeAsync(() => ShowBalloonTip(notification, options))
                .Task.ConfigureAwait(false);
            try
            {
                await showBalloonTipTask.WaitAsync(NotificationTimeout, cancellationToken).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                // On timeout the pending state is cleared on the UI thread, so the next
                // notification is not rejected as already displayed, and then the timeout is
                // rethrown.
                await dispatcher.InvokeAsync(CompleteCurrentNotification).Task.ConfigureAwait(false);
                throw;
            }
        }

        [UIThread]
        private void NotifyIcon_TrayBalloonTipCompleted(object sender, RoutedEventArgs e)
        {
            CompleteCurrentNotification();
        }

        [UIThread]
        private Task ShowBalloonTip(ShowNotification notification, NotificationOptions options)
        {
            var command = options.Command;
            // Only one balloon may be pending; a second concurrent call fails here rather than
            // replacing the first.
            if (currentNotificationCompletionSource != null)
            {
                throw new InvalidOperationException("Another notification is already displayed.");
            }

            currentNotificationCompletionSource = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            try
            {
                this.notifyIcon.TrayBalloonTipClosed += this.NotifyIcon_TrayBalloonTipCompleted;
                this.notifyIcon.TrayBalloonTipClicked += this.NotifyIcon_TrayBalloonTipCompleted;
                // The tag holds an action that sends the option's command through MediatR, or null
                // when there is no command; the action is not invoked here.
                notifyIcon.Tag = command != null ? (Action)(() => mediator.Send(command)) : null;
                this.notifyIcon.ShowNotification("", notification.Text, notification.Icon);
                return currentNotificationCompletionSource.Task;
            }
            catch
            {
                // If showing fails, the subscriptions and the pending state are rolled back, so
                // later notifications can still be shown.
                this.notifyIcon.TrayBalloonTipClosed -= this.NotifyIcon_TrayBalloonTipCompleted;
                this.notifyIcon.TrayBalloonTipClicked -= this.NotifyIcon_TrayBalloonTipCompleted;
                currentNotificationCompletionSource = null;
                throw;
            }
        }

        [UIThread]
        private void CompleteCurrentNotification()
        {
            // The source was created with RunContinuationsAsynchronously, so Handle's continuation
            // does not run inside TrySetResult while the UI thread is still in this method.
            var completionSource = currentNotificationCompletionSource;
            if (completionSource == null)
            {
                return;
            }

            this.notifyIcon.TrayBalloonTipClosed -= this.NotifyIcon_TrayBalloonTipCompleted;
            this.notifyIcon.TrayBalloonTipClicked -= this.NotifyIcon_TrayBalloonTipCompleted;
            currentNotificationCompletionSource = null;

            completionSource.TrySetResult(true);
        }
    }
}
