/*
 * Keeps a per-user Run registry entry in line with the Autostart setting. The constructor applies
 * the current value once, then listens to SettingsChanged and reapplies only when Autostart itself
 * differs between old and new settings. Enabling writes the quoted executable path plus -s under
 * the assembly name. If that fails, the user is warned and the setting is switched off and saved.
 * Disabling removes the entry if present and only logs errors.
 */
using System;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Dalvator.Properties;
using WinForms = System.Windows.Forms;

namespace Dalvator;

internal class AutostartHandler
{
    private const string RegistryKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
    /// <summary>
    /// The assembly name is the value name under Run, so adding and removing always touch the same
    /// entry.
    /// </summary>
    private static string AppName = Assembly.GetExecutingAssembly().GetName().Name!;

    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly ILogger logger;

    public AutostartHandler(SettingsManager settingsManager, ILogger<AutostartHandler> logger)
    {
        this.settingsManager = settingsManager;
        // The settings object is captured once, and UpdateAutostartSetting reads it rather than
        // the event's New values.
        settings = settingsManager.Settings;
        this.logger = logger;

        UpdateAutostartSetting();

        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
    }

    private void SettingsManager_SettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        if(e.Old.Autostart != e.New.Autostart)
        {
            UpdateAutostartSetting();
        }
    }

    private void UpdateAutostartSetting()
    {
        if(settings.Autostart)
        {
            try
            {
                AddToStartup();
            }
            catch(Exception ex)
            {
                logger.LogError(ex, "Failed to enable app autostart");
                WinForms.MessageBox.Show(Resources.Notify_FailedToChangeAutostartSettings,
                    ProductResources.AppName, WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Warning);
                // Switching the setting off keeps it from claiming autostart when no registry
                // entry was written.
                settings.Autostart = false; // reset settings in case of failure
                settingsManager.SaveSettings();
            }
        }
        else
        {
            RemoveFromStartup();
        }
    }

    private void AddToStartup()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
        if(key == null)
        {
            throw new InvalidOperationException($"Failed to open {RegistryKeyPath}");
        }

        string exePath = WinForms.Application.ExecutablePath;
        // Quoting keeps a path with spaces as one argument, e.g. "C:\My Apps\Dalvator.exe" -s.
        key.SetValue(AppName, $"\"{exePath}\" -s");
        logger.LogInformation("App autostart enabled");
    }

    private void RemoveFromStartup()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
            if(key == null)
            {
                throw new InvalidOperationException($"Failed to open {RegistryKeyPath}");
            }

            // Checking first skips DeleteValue for a missing value, which would otherwise throw.
            if(key.GetValue(AppName) != null)
            {
                key.DeleteValue(AppName);
                logger.LogInformation("App autostart disabled");
            }
        }
        catch(Exception ex)
        {
            logger.LogError(ex, "Failed to disable app autostart");
        }
    }
}
