/*
 * Shows the update-check window bound to the given view model, moves it 190 units up once its
 * window handle exists, and disposes the view model on close if it is disposable.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Dalvator
{
    public partial class AppUpdateCheckWindow : Window
    {
        public AppUpdateCheckWindow(AppUpdateCheckWindowVM viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            Top -= 190;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            (DataContext as IDisposable)?.Dispose();
        }
    }
}
