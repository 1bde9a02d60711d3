using System;
using System.Windows;
using System.Windows.Input;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Controls;

namespace VelreTix
{
    /// <summary>
    /// Reports whether a left-button drag actually moved the window.
    /// </summary>
    public class DragMoveFinishedEventArgs : EventArgs
    {
        public DragMoveFinishedEventArgs(bool handled)
        {
            Handled = handled;
        }

        public bool Handled { get; }
    }

    /// <summary>
    /// Логика взаимодействия для VideoRecordingControlWindow.xaml
    /// </summary>
    public partial class VideoRecordingControlWindow : Window
    {
        public VideoRecordingControlWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle exists only from SourceInitialized on, so the style changes are
            // made here and not in the constructor.
            var windowHandle = new HWND(new WindowInteropHelper(this).Handle);

            // delete window system menu
            var styles = (WINDOW_STYLE)PInvoke.GetWindowLong(windowHandle, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
            PInvoke.SetWindowLong(windowHandle, WINDOW_LONG_PTR_INDEX.GWL_STYLE, (int)(styles & ~WINDOW_STYLE.WS_SYSMENU));

            // скрываем окно из панели задач и Alt+Tab
            var exStyles = (WINDOW_EX_STYLE)PInvoke.GetWindowLong(windowHandle, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
            PInvoke.SetWindowLong(windowHandle, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, (int)(exStyles | WINDOW_EX_STYLE.WS_EX_TOOLWINDOW));

            // исключаем окно из захвата экрана
            PInvoke.SetWindowDisplayAffinity(windowHandle, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }

        public event EventHandler<DragMoveFinishedEventArgs> DragMoveFinished;

        /// <summary>
        /// While false, Window_Closing cancels every close request, including Alt+F4 and Close()
        /// calls from elsewhere.
        /// </summary>
        private bool forceClose;

        public void ForceClose()
        {
            forceClose = true;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !forceClose;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var originalLeft = Left;
                var originalTop = Top;
                // DragMove blocks until the mouse button is released, so the position compared
                // below is the final one.
                DragMove();
                // A click without movement gives false, so handlers can treat it as a plain click.
                var handled = originalLeft != Left || originalTop != Top;
                DragMoveFinished?.Invoke(this, new DragMoveFinishedEventArgs(handled));
            }
        }
    }
}
