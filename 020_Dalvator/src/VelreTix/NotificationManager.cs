/*
 * Shows tray balloon notifications through a shared NotifyIcon, as either a plain message or an
 * error. Each call can adjust its options through a builder. When silent mode is on in the
 * settings, notifications whose options respect silent mode are dropped. The display work is
 * posted to the UI synchronization context, so callers can use any thread, and the options' Action
 * is stored in the icon's Tag.
 */
using System;
using System.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using SysIcon = System.Drawing.Icon;

namespace VelreTix;

public class NotificationManager
{
    private readonly NotifyIcon notifyIcon;
    private readonly Settings settings;
    private readonly SynchronizationContext uiContext;

    public SysIcon Icon
    {
        get => notifyIcon.Icon;
        set => notifyIcon.Icon = value;
    }

    public NotificationManager(NotifyIcon notifyIcon, Settings settings, SynchronizationContext uiContext)
    {
        this.notifyIcon = notifyIcon;
        this.settings = settings;
        this.uiContext = uiContext;
    }

    public void ShowMessage(string text, Action<NotificationOptions> optionsBuilder = null)
    {
        ShowNotification(text, optionsBuilder, BalloonIcon.None);
    }

    public void ShowError(string text, Action<NotificationOptions> optionsBuilder = null)
    {
        ShowNotification(text, optionsBuilder, BalloonIcon.Error);
    }

    private void ShowNotification(string text, Action<NotificationOptions> optionsBuilder, BalloonIcon icon)
    {
        var options = new NotificationOptions();
        // Without a builder, the options keep their default values.
        optionsBuilder?.Invoke(options);

        if (settings.SilentMode && options.RespectSilentMode)
        {
            return;
        }

        // Post returns at once, so the balloon appears later. Tag is set in the same callback as
        // the balloon, so it holds the action of the most recently shown message.
        uiContext.Post(_ =>
        {
            notifyIcon.Tag = options.Action;
            notifyIcon.ShowBalloonTip(string.Empty, text, icon);
        }, null);
    }
}
