/*
 * Confirmation dialog that is kept out of screen captures and recordings; its button confirms by
 * setting DialogResult to true, which closes a window opened with ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Windows.Win32;
using Windows.Win32.UI.WindowsAndMessaging;
using System.Windows.Interop;
using CommunityToolkit.Mvvm.ComponentModel;
using Windows.Win32.Foundation;

namespace Dalvator
{
    // видна даже при записи видео
    public partial class VideoRecordingCancelConfirmationWindow : Window
    {
        public VideoRecordingCancelConfirmationWindow()
            => InitializeComponent();

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The HWND exists only from OnSourceInitialized on, so the capture exclusion cannot be
            // applied in the constructor.
            PInvoke.SetWindowDisplayAffinity((HWND)new WindowInteropHelper(this).Handle,
                WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
            => DialogResult = true;
    }
}
