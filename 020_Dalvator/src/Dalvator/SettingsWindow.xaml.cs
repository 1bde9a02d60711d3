/*
 * Keeps the settings window alive between openings. A user close is turned into a hide, and only
 * ForceClose really closes it, at which point a disposable DataContext is disposed. Switching tabs
 * scrolls the template's content viewer back to the top.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Dalvator
{
    public partial class SettingsWindow : Window
    {
        private bool forceClose = false;

        public SettingsWindow()
        {
            InitializeComponent();
        }

        public void ForceClose()
        {
            // Must be set before Close so that Window_Closing lets the close go through.
            forceClose = true;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!forceClose)
            {
                e.Cancel = true;
                Hide();
            }
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Dispose ViewModel
            (this.DataContext as IDisposable)?.Dispose();
            base.OnClosed(e);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignore SelectionChanged events bubbling up from child content
            if (e.OriginalSource != sender)
                return;
            if (sender is TabControl tabControl && tabControl.Template.FindName("ContentScroll", tabControl) is ScrollViewer scrollViewer)
                scrollViewer.ScrollToHome();
        }
    }
}
