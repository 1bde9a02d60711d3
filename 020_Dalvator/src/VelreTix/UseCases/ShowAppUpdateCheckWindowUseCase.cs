/*
 * Opens the update-check window on the UI thread, first closing an earlier one that is still
 * loaded. The window is kept in a static field shared by every instance, and its view model is
 * built from the application's service provider.
 */
using System.Threading;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace VelreTix.UseCases;

internal class ShowAppUpdateCheckWindowUseCase
{
    private readonly SynchronizationContext uiContext;
    private static Window window;

    public ShowAppUpdateCheckWindowUseCase()
    {
        uiContext = Program.Services.GetRequiredService<SynchronizationContext>();
    }

    internal void Execute()
    {
        // Send blocks the caller until the UI thread has run this callback.
        uiContext.Send(_ =>
        {
            if (window is { IsLoaded: true })
            {
                window.Close();
            }

            window = new AppUpdateCheckWindow();
            window.DataContext = ActivatorUtilities.CreateInstance<AppUpdateCheckWindowVM>(Program.Services);
            window.Show();
        }, null);
    }
}
