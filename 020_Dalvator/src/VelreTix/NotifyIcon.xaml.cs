/*
 * Tray icon that forwards its mouse and balloon-tip events to a NotifyIconVM found in DataContext;
 * without such a VM, the right-click and balloon handlers do nothing.
 */
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows;
using System.Windows.Input;

namespace VelreTix
{
    public partial class NotifyIcon : TaskbarIcon
    {
        public NotifyIcon()
        {
            InitializeComponent();
            // Lets the popup's handlers reach this icon through their Tag.
            TrayPopupResolved.Tag = this;
            Icon = Properties.Resources.AppIcon;
        }

        private void TaskbarIcon_TrayLeftMouseUp(object sender, RoutedEventArgs e)
        {
            if (DataContext is NotifyIconVM vm)
                vm.MouseUpCommand.Execute((e, MouseButton.Left));

            // This check runs after the VM command has started, so a click the VM marks handled
            // (stopping a recording) does not also close an open popup.
            if (!e.Handled && TrayPopupResolved.IsOpen)
            {
                TrayPopupResolved.IsOpen = false;
                e.Handled = true;
            }
        }

        private void TaskbarIcon_TrayRightMouseUp(object sender, RoutedEventArgs e)
        {
            if (DataContext is not NotifyIconVM vm)
                return;

            vm.MouseUpCommand.Execute((e, MouseButton.Right));
        }

        private void TaskbarIcon_TrayBalloonTipClicked(object sender, RoutedEventArgs e)
        {
            if (DataContext is not NotifyIconVM vm)
                return;

            // The icon's Tag is handed over as the action to run; a null Tag makes the VM show the
            // settings form.
            vm.TrayBalloonTipClickedCommand.Execute(Tag);
        }
    }
}
