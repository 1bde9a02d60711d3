/*
 * Keeps the live Settings object together with the JSON text of its last save, and turns a save
 * request into a change notification. SaveSettings serializes the current state through
 * SettingsStorage and compares it with that text. Only when they differ does it log the changed
 * keys, write the file, rebuild the previous settings from the old text, move the baseline forward
 * and raise SettingsChanged. Because the constructor takes the first snapshot, a save without any
 * edit since construction does nothing. Exceptions thrown by event handlers are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalvator {
    /// <summary>
    /// Provides access to app settings; saves app settings and notifies about their changes.
    /// <para>Should be used inside UI thread.</para>
    /// </summary>
    [UIThread]
    public sealed class SettingsManager {
        private readonly Microsoft.Extensions.Logging.ILogger logger;
        private readonly SettingsStorage settingsStorage;
        /// <summary>
        /// Baseline for change detection: the JSON of the settings as last saved, or as they were
        /// at construction.
        /// </summary>
        private string lastSavedJson;

        /// <summary>
        /// Maps each public instance property of Settings that lacks NotLoggedAttribute to its JSON
        /// key (the JsonProperty name, else the property name), so LogChanges can go from a JSON
        /// key back to the property; keys missing here are never logged.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> loggedProperties = typeof(Settings)
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(p => !p.IsDefined(typeof(NotLoggedAttribute)))
            .ToDictionary(p => p.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? p.Name);

        public Settings Settings { get; }

        public event EventHandler<SettingsChangedEventArgs>? SettingsChanged;

        public SettingsManager(
            Settings settings,
            SettingsStorage settingsStorage,
            Microsoft.Extensions.Logging.ILogger<SettingsManager> logger) {

            Settings = settings;
            this.settingsStorage = settingsStorage;
            this.logger = logger;

            // Taking the snapshot now means the first SaveSettings call only writes if something
            // was edited after construction.
            this.lastSavedJson = settingsStorage.Serialize(Settings);
        }

        /// <summary>
        /// Saves settings to file and raises <see cref="SettingsChanged"/> if settings have changed.
        /// </summary>
        public void SaveSettings() {

            string json = settingsStorage.Serialize(Settings);
            if(json == lastSavedJson) {
                return;
            }

            LogChanges(lastSavedJson, json);

            settingsStorage.Save(Settings);

            // Settings is a single instance that is edited in place, so the previous state can
            // only be recovered as a separate object by deserializing the earlier text.
            var oldSettings = settingsStorage.Deserialize(lastSavedJson);

            // The baseline moves before handlers run, so a handler that calls SaveSettings again
            // compares against the new state and returns early unless it changed something itself.
            lastSavedJson = json;

            try {
                SettingsChanged?.Invoke(this, new SettingsChangedEventArgs(oldSettings!, Settings));
            }
            catch(Exception exception) {
                logger.LogError(exception, "Error in {eventName} event handler", nameof(SettingsChanged));
            }
        }

        /// <summary>
        /// Walks only the top-level properties of the new JSON and compares each with the old one
        /// by deep equality; keys present only in the old JSON are not visited, and the logged
        /// value is read from the live Settings object rather than from the JSON.
        /// </summary>
        private void LogChanges(string oldJson, string newJson) {

            var oldJsonObject = JObject.Parse(oldJson);

            foreach(var property in JObject.Parse(newJson).Properties()) {

                if(loggedProperties.TryGetValue(property.Name, out var propertyInfo) &&
                   !JToken.DeepEquals(oldJsonObject[property.Name], property.Value)) {

                    logger.LogInformation(
                        "Setting changed: {key} = {value}", property.Name, FormatValue(propertyInfo.GetValue(Settings)));
                }
            }
        }

        /// <summary>
        /// Formats values for the log: strings are matched before IEnumerable so they are quoted
        /// rather than split into characters, collections print recursively as "[a, b]", and
        /// numbers use the invariant culture, so 1.5 prints as "1.5" in every locale.
        /// </summary>
        private static string FormatValue(object? value) =>
            value switch {
                null => "null",
                string str => $"\"{str}\"",
                bool b => b ? "true" : "false",
                System.Collections.IEnumerable seq => $"[{string.Join(", ", seq.Cast<object>().Select(FormatValue))}]",
                IFormattable number => number.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
                _ => $"\"{value}\"",
            };
    }
}
