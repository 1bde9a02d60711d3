using Dalvator.Properties;
using Dalvator.TrayIcon;
using MediatR;
using System;
using System.Drawing;
using System.Threading;

namespace Dalvator
{
    /// <summary>
    /// Allows to change the tray icon. On icon change publishes events
    /// </summary>
    public class TrayIconService
    {
        /// <summary>
        /// Current icon
        /// </summary>
        public Icon CurrentIcon
        {
            get { return _currentIcon; }
        }

        readonly IPublisher publisher;
        /// <summary>
        /// Holds the product icon until ChangeIcon is first called.
        /// </summary>
        private Icon _currentIcon = ProductResources.AppIcon;

        public TrayIconService(IPublisher publisher)
        {
            this.publisher = publisher;
        }

        /// <summary>
        /// Changes current icon
        /// </summary>
        public void ChangeIcon(Icon icon)
        {
            // Null is rejected before the field changes, so CurrentIcon is never null.
            _currentIcon = icon ?? throw new ArgumentNullException(nameof(icon));
            // Waits synchronously, so ChangeIcon returns only after every ChangeTrayIcon handler
            // finishes, and handler exceptions reach the caller.
            publisher.Publish(new ChangeTrayIcon(icon), CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
