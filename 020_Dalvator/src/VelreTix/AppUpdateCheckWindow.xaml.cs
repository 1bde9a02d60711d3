/*
 * Shows a WPF window bound to the view model passed in, and disposes that view model when the
 * window closes if it is disposable.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VelreTix
{
    /// <summary>
    /// Логика взаимодействия для AppUpdateCheckWindow.xaml
    /// </summary>
    public partial class AppUpdateCheckWindow : Window
    {
        public AppUpdateCheckWindow(AppUpdateCheckWindowVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Moves the window 190 units up from where it stands once its window handle exists.
            Top -= 190;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            (DataContext as IDisposable)?.Dispose();
        }
    }
}
