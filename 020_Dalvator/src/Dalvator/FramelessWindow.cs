using System;
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using Point = System.Windows.Point;

namespace Dalvator;

/// <summary>
/// Window without a title bar, border, close button etc.
/// </summary>
public class FramelessWindow : Window
{
    public static readonly DependencyProperty UseSystemShadowProperty = DependencyProperty.Register(
        nameof(UseSystemShadow), typeof(bool), typeof(FramelessWindow), new PropertyMetadata(default(bool)));

    public bool UseSystemShadow
    {
        get => (bool)GetValue(UseSystemShadowProperty);
        set => SetValue(UseSystemShadowProperty, value);
    }

    protected virtual bool ExcludeFromCapture => false;

    private static HwndSource altTabHiddenOwner;
        
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        var hwnd = new HWND(new WindowInteropHelper(this).Handle);

        // Hide from Alt+Tab if there is no owner
        // Hide from taskbar if there is an owner and it is not shown.
        // Shown windows sometimes have hidden owners, so windows without an owner
        // are made children windows of a hidden owner.
        int style = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
        // Removing the system menu keeps the caption buttons and menu from appearing.
        style = style & ~(int)WINDOW_STYLE.WS_SYSMENU;
        if (UseSystemShadow)
        {
            style |= (int)WINDOW_STYLE.WS_THICKFRAME; // Causes a system drop shadow
        }
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE, style);

        if (Owner is null)
        {
            // WPF may already have given the window an owner. A hidden owner also keeps the window
            // off Alt+Tab, so it is only replaced when it is missing or not visible.
            var owner = PInvoke.GetWindow(hwnd, GET_WINDOW_CMD.GW_OWNER);
            if (owner.IsNull || !PInvoke.IsWindowVisible(owner))
            {
                new WindowInteropHelper(this).Owner = GetAltTabHiddenOwnerHandle();
            }
        }

        // Windows marked this way stay visible on screen but are left out of screen captures.
        if (ExcludeFromCapture && !WindowCaptureExclusion.IsDisabled)
        {
            PInvoke.SetWindowDisplayAffinity(hwnd, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);

        // Deferred to Input priority so the focus check runs after activation has settled.
        Dispatcher.BeginInvoke(() =>
        {
            if (IsActive && !IsKeyboardFocusWithin)
            {
                Focus();
            }
        }, System.Windows.Threading.DispatcherPriority.Input);
    }

    [UIThread]
    private static IntPtr GetAltTabHiddenOwnerHandle()
    {
        // One shared zero-size tool window serves as the owner for every frameless window, and it
        // is created on first use.
        altTabHiddenOwner ??= new HwndSource(new HwndSourceParameters("AltTabHiddenOwner")
        {
            WindowStyle = unchecked((int)WINDOW_STYLE.WS_POPUP),
            ExtendedWindowStyle = (int)WINDOW_EX_STYLE.WS_EX_TOOLWINDOW,
            Width = 0,
            Height = 0
        });
        return altTabHiddenOwner.Handle;
    }
}
