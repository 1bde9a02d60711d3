/*
 * Switches the culture used by the generated Resources class and tells the rest of the app about
 * it. The constructor subscribes to SettingsChanged, which only fires on later changes, so
 * SetInitialLanguage has to be called once at startup to apply the stored language. Both paths go
 * through ApplyLanguage: it sets the culture, refreshes bound resource properties, broadcasts
 * LanguageChangedMessage and logs.
 */
using CommunityToolkit.Mvvm.Messaging;
using Dalvator.Properties;
using Microsoft.Extensions.Logging;
using System.Globalization;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Dalvator
{
    [UIThread]
    public class LocalizationManager
    {
        private readonly SettingsManager settingsManager;
        private readonly ILogger logger;

        public LocalizationManager(SettingsManager settingsManager, ILogger<LocalizationManager> logger)
        {
            this.settingsManager = settingsManager;
            this.logger = logger;

            settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
        }

        private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // Other setting changes come through the same event; the culture is only reapplied
            // when the language string actually differs.
            if (e.Old.Language != e.New.Language)
            {
                ApplyLanguage(e.New.Language);
            }
        }

        public void SetInitialLanguage()
        {
            ApplyLanguage(settingsManager.Settings.Language);
        }

        private void ApplyLanguage(string language)
        {
            // GetCultureInfo throws CultureNotFoundException for a name it does not know, and the
            // steps below are then skipped.
            Resources.Culture = CultureInfo.GetCultureInfo(language);
            Resources.RaiseAllPropertiesChanged();

            // The default WeakReferenceMessenger holds recipients weakly, so listeners are not
            // kept alive by this broadcast.
            WeakReferenceMessenger.Default.Send(new LanguageChangedMessage());

            if (AppInfoProvider.IsDalvator)
            {
                logger.LogInformation("Language set to '{language}'", language);
            }
        }
    }

    public class LanguageChangedMessage
    {
    }
}
