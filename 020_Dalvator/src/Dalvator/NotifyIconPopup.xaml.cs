/*
 * Code-behind for the tray popup. It closes on a button click, on a plain Escape, or when keyboard
 * focus leaves. When it opens, it tells the view model so the displayed tooltips are refreshed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Windows.Win32;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace Dalvator
{
    /// <summary>
    /// Interaction logic for NotifyIconPopup.xaml
    /// </summary>
    public partial class NotifyIconPopup : Popup
    {
        public NotifyIconPopup()
        {
            InitializeComponent();
        }

        private void Button_Click(
            object sender,
            RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        private void Popup_Opened(
            object sender,
            EventArgs e)
        {
            if (this.DataContext is not NotifyIconVM vm)
            {
                return;
            }

            vm.PopupOpenedCommand.Execute(null);
        }

        private void Popup_KeyDown(
            object sender,
            KeyEventArgs e)
        {
            // Escape with Ctrl, Shift or Alt held leaves the popup open.
            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// Stays open if focus is lost while the left or middle button is held over the tray icon;
        /// the high bit of GetAsyncKeyState serves as the pressed flag. Any other loss of focus
        /// closes the popup.
        /// </summary>
        private void Popup_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var iconRect = (Tag as NotifyIcon).GetIconRect();
            PInvoke.GetCursorPos(out var cursorPoint);

            var cursorPosition = new Point(cursorPoint.X, cursorPoint.Y);
            var leftMouseButtonState = (PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_LBUTTON) & 0x8000) != 0;
            var middleMouseButtonState = (PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_MBUTTON) & 0x8000) != 0;
            if (iconRect.Contains(cursorPosition) && (leftMouseButtonState || middleMouseButtonState))
            {
                return;
            }

            IsOpen = false;
        }
    }
}
