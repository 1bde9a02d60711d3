using Hardcodet.Wpf.TaskbarNotification;

namespace Dalvator;

public partial class NotifyIcon : TaskbarIcon
{
    /// <summary>
    /// The popup's Tag points back at the icon, so popup content can reach it.
    /// </summary>
    public NotifyIcon(NotifyIconVM notifyIconVM)
    {
        InitializeComponent();

        TrayPopupResolved.Tag = this;
        Icon = Properties.ProductResources.AppIcon;
        DataContext = notifyIconVM;
    }

    private void TaskbarIcon_TrayLeftMouseUp(object sender, System.Windows.RoutedEventArgs e)
    {
        if (DataContext is NotifyIconVM notifyIconVM)
        {
            // The view model gets the first look at the click. Only if it leaves the click
            // unhandled does an open popup close.
            notifyIconVM.MouseUpCommand.Execute((e, System.Windows.Input.MouseButton.Left));
        }

        if (!e.Handled && TrayPopupResolved.IsOpen)
        {
            TrayPopupResolved.IsOpen = false;
            e.Handled = true;
        }
    }

    private void TaskbarIcon_TrayRightMouseUp(object sender, System.Windows.RoutedEventArgs e)
    {
        if (DataContext is not NotifyIconVM notifyIconVM)
        {
            return;
        }
    
        notifyIconVM.MouseUpCommand.Execute((e, System.Windows.Input.MouseButton.Right));
    }

    private void TaskbarIcon_TrayBalloonTipClicked(object sender, System.Windows.RoutedEventArgs e)
    {
        if (DataContext is not NotifyIconVM notifyIconVM)
        {
            return;
        }

        notifyIconVM.TrayBalloonTipClickedCommand.Execute(Tag);
    }
}
