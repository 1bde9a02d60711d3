/*
 * Tray popup that closes on its button, on a plain Escape, or on losing keyboard focus, and tells
 * the VM when it opens so the tooltips refresh.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Windows.Win32;

namespace VelreTix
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

        private void Button_Click(object sender, RoutedEventArgs e) => IsOpen = false;

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (DataContext is not NotifyIconVM vm)
                return;

            vm.PopupOpenedCommand.Execute(null);
        }

        private void Popup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.None)
                IsOpen = false;
        }

        private void Popup_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Tag is expected to hold the NotifyIcon, which sets it in its constructor.
            var iconRect = (Tag as NotifyIcon).GetIconRect();

            PInvoke.GetCursorPos(out System.Drawing.Point drawingP);
            var p = new System.Windows.Point(drawingP.X, drawingP.Y);

            // Bit 0x8000 of GetAsyncKeyState is set while the button is currently down.
            bool isLMBPressed = (PInvoke.GetAsyncKeyState(0x01 /*VK_LBUTTON*/) & 0x8000) != 0;
            bool isRMBPressed = (PInvoke.GetAsyncKeyState(0x04 /*VK_MBUTTON*/) & 0x8000) != 0;

            // When focus is lost to a press on the tray icon itself, the popup stays open and the
            // icon's own click handler decides whether to close it.
            if (iconRect.Contains(p) && (isLMBPressed || isRMBPressed))
                return;

            IsOpen = false;
        }
    }
}
