/*
 * MediatR notification for a tray balloon: its text, its icon, and an optional callback that fills
 * in NotificationOptions before the balloon is shown.
 */
using System;

using H.NotifyIcon.Core;

using MediatR;

namespace Dalvator.Notifications
{
    internal class ShowNotification : INotification
    {
        public string Text { get; }

        /// <summary>
        /// May be null, in which case the handler keeps the default options.
        /// </summary>
        public Action<NotificationOptions> OptionsBuilder { get; }

        public NotificationIcon Icon { get; }

        public ShowNotification(string text, Action<NotificationOptions> optionsBuilder, NotificationIcon icon)
        {
            Text = text;
            OptionsBuilder = optionsBuilder;
            Icon = icon;
        }
    }
}
