/*
 * Changes the tray icon through MediatR: ChangeTrayIcon is a notification that carries an Icon,
 * and its handler assigns that icon to the NotifyIcon it was constructed with. Publishing the
 * notification therefore swaps the tray icon, and the handler completes synchronously.
 */
#nullable enable

using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MediatR;

namespace VelreTix.TrayIcon
{
    class ChangeTrayIcon : INotification
    {
        public Icon Icon { get; }

        public ChangeTrayIcon(Icon icon)
        {
            Icon = icon;
        }
    }

    class ChangeTrayIconHandler : INotificationHandler<ChangeTrayIcon>
    {
        private readonly NotifyIcon notifyIcon;

        public ChangeTrayIconHandler(NotifyIcon notifyIcon)
        {
            this.notifyIcon = notifyIcon;
        }

        public Task Handle(ChangeTrayIcon notification, CancellationToken cancellationToken)
        {
            notifyIcon.Icon = notification.Icon;
            return Task.CompletedTask;
        }
    }
}
