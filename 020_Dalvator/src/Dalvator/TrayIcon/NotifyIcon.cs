/*
 * Changes the tray icon through MediatR. Publishing ChangeTrayIcon with an Icon makes the handler
 * assign that icon to the NotifyIcon it was given by injection.
 */
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using System.Windows;
using MediatR;
using Application = System.Windows.Application;

namespace Dalvator.TrayIcon;

class ChangeTrayIcon(Icon icon) : INotification
{
    public Icon Icon { get; } = icon;
}

class ChangeTrayIconHandler(NotifyIcon notifyIcon) : INotificationHandler<ChangeTrayIcon>
{
    public Task Handle(ChangeTrayIcon notification, CancellationToken cancellationToken)
    {
        notifyIcon.Icon = notification.Icon;

        return Task.CompletedTask;
    }
}
