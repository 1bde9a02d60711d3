/*
 * Defines the notification message and its handler, which shows a tray balloon. The handler builds
 * the options, reads silent mode on the UI thread, and may drop the message. Otherwise it queues
 * the balloon in the background, so Handle returns at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using MediatR;
using VelreTix.Properties;
using VelreTix.Services.Progress;
using VelreTix.SkrApi;

namespace VelreTix.Notifications;

internal class ShowNotification : INotification
{
    public string Text { get; }
    public Action<NotificationOptions> OptionsBuilder { get; }
    public BalloonIcon Icon { get; }

    public ShowNotification(string text, Action<NotificationOptions> optionsBuilder, BalloonIcon icon)
    {
        Text = text;
        OptionsBuilder = optionsBuilder;
        Icon = icon;
    }
}

internal class ShowNotificationHandler(NotifyIcon notifyIcon, Settings settings, System.Windows.Threading.Dispatcher dispatcher, IMediator mediator) : INotificationHandler<ShowNotification>
{
    public Task Handle(ShowNotification notification, CancellationToken cancellationToken)
    {
        var options = new NotificationOptions();
        // The builder is optional; without it the default options apply.
        notification.OptionsBuilder?.Invoke(options);

        // Settings are read through the dispatcher so the UI thread owns that access.
        bool silentMode = dispatcher.InvokeIfRequired(() => settings.SilentMode);

        if (silentMode && options.RespectSilentMode)
        {
            return Task.CompletedTask;
        }

        // Fire-and-forget: the balloon appears about 500 ms later, and errors inside this task are
        // not seen by the caller.
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromMilliseconds(500));

            dispatcher.InvokeAsync(() =>
            {
                // The tag holds the click action: it sends the options' command, or is null when
                // there is none.
                notifyIcon.Tag = options.Command == null ? null : (Action)(() => mediator.Send(options.Command));
                notifyIcon.ShowBalloonTip("", notification.Text, notification.Icon);
            });
        });
        return Task.CompletedTask;
    }
}
