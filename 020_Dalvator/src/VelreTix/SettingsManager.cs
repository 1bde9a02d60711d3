/*
 * Persists the shared, mutable Settings instance through SettingsStorage and raises
 * SettingsChanged after each save that actually changed something. A change is detected by
 * comparing the current serialized JSON with the JSON from the last save, or from construction if
 * nothing has been saved yet.
 */
using Microsoft.Extensions.Logging;
using System;

namespace VelreTix
{
    [UIThread]
    public sealed class SettingsManager
    {
        public Settings Settings => settings;
        public event EventHandler<SettingsChangedEventArgs> SettingsChanged;

        private readonly ILogger logger;
        private readonly SettingsStorage settingsStorage;
        /// <summary>
        /// This snapshot is used both to skip unchanged saves and to rebuild the pre-save settings
        /// for the event.
        /// </summary>
        private string lastSavedJson;
        private readonly Settings settings;

        public SettingsManager(Settings settings, SettingsStorage settingsStorage, ILogger<SettingsManager> logger = null)
        {
            this.settings = settings;
            this.settingsStorage = settingsStorage;
            this.logger = logger;
            lastSavedJson = settingsStorage.Serialize(Settings);
        }

        public void SaveSettings()
        {
            string json = settingsStorage.Serialize(Settings);
            if (json == lastSavedJson)
            {
                return;
            }
            settingsStorage.Save(Settings);

            // The old settings are rebuilt from JSON because the live Settings object has already
            // been changed in place.
            Settings oldSettings = settingsStorage.Deserialize(lastSavedJson);
            lastSavedJson = json;

            try
            {
                SettingsChanged?.Invoke(this, new SettingsChangedEventArgs(oldSettings, Settings));
            }
            catch (Exception ex)
            {
                // Handler failures are logged and swallowed, because the save step has already
                // run.
                logger?.LogError(ex, "Error in {eventName} event handler", nameof(SettingsChanged));
            }
        }
    }

    public sealed class SettingsChangedEventArgs : EventArgs
    {
        public Settings Old { get; }
        public Settings New { get; }

        public SettingsChangedEventArgs(Settings oldSettings, Settings newSettings)
        {
            Old = oldSettings;
            New = newSettings;
        }
    }
}
