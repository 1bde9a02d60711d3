using System.Runtime.InteropServices;
using System.Windows;
using H.NotifyIcon;
using Windows.Win32;
using Windows.Win32.UI.Shell;

namespace Dalvator;

public partial class NotifyIcon : TaskbarIcon
{
    /// <summary>
    /// Whether the last left click was handled: it ran a capture, stopped a recording or closed the
    /// panel.
    /// </summary>
    private bool leftClickHandled;

    /// <summary>
    /// The popup's Tag points back at the icon, so popup content can reach it.
    /// </summary>
    public NotifyIcon(NotifyIconVM notifyIconVM)
    {
        InitializeComponent();

        TrayPopupResolved.Tag = this;
        Icon = Properties.ProductResources.AppIcon;
        DataContext = notifyIconVM;
        // The icon is otherwise created on Loaded, which never comes for an icon outside a window.
        ForceCreate(enablesEfficiencyMode: false);
    }

    /// <summary>
    /// The icon's rectangle on screen in pixels, or Rect.Empty when the shell doesn't give it.
    /// </summary>
    public Rect GetIconRect()
    {
        var identifier = new NOTIFYICONIDENTIFIER { cbSize = (uint)Marshal.SizeOf<NOTIFYICONIDENTIFIER>(), guidItem = TrayIcon.Id };
        return PInvoke.Shell_NotifyIconGetRect(identifier, out var rect).Succeeded
            ? new Rect(rect.left, rect.top, rect.Width, rect.Height)
            : Rect.Empty;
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

        leftClickHandled = e.Handled;
    }

    /// <summary>
    /// The library opens the panel after a left click, whatever handled it; it opens only for a
    /// click that nothing else handled.
    /// </summary>
    private void TaskbarIcon_PreviewTrayPopupOpen(object sender, RoutedEventArgs e) => e.Handled = leftClickHandled;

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
