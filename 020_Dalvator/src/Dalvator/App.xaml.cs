/*
 * Handles WPF startup by applying global settings, enabling WinForms visual styles and resolving
 * services from Program.Services in order. Resolving the tray icon and autostart handler runs
 * their constructors early. The settings window then gets its view model and is either shown or,
 * for a silent run, only given a native handle.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Dalvator.Properties;
using System.Windows.Media;

namespace Dalvator;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    private void Application_Startup(object sender, StartupEventArgs e)
    {
        WpfGlobalSettings.Apply();

        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

        var logger = Program.Services.GetRequiredService<ILogger<App>>();
        // RenderCapability.Tier keeps the tier in its high word, so shifting right by 16 gives the
        // tier number 0, 1 or 2.
        var renderTier = RenderCapability.Tier >> 16;
        logger.LogInformation("WPF rendering tier: {tier}", renderTier);
        // Create these asap
        Program.Services.GetRequiredService<NotifyIcon>();

        try {
            // Building the handler makes it sync the registry with the Autostart setting at once;
            // an error here is only logged, so startup still continues.
            Program.Services.GetRequiredService<AutostartHandler>();
        }
        catch (Exception ex) {
            logger.LogError(ex, "Failed to create autostart handler");
        }

        var window = Program.Services.GetRequiredService<SettingsWindow>();
        window.DataContext = Program.Services.GetRequiredService<SettingsWindowVM>();

        var commandLineArgs = Program.Services.GetRequiredService<CommandLineArguments>();

        if (commandLineArgs.Action == CommandLineAction.SilentRun)
        {
            // A silent run leaves the window hidden but creates its handle, so it can still be
            // shown later.
            new System.Windows.Interop.WindowInteropHelper(window).EnsureHandle();
        }
        else
        {
            window.Show();
        }

        try
        {
            var warmer = new WpfWarmer();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to run WPF warmer");
        }
    }
}
