/*
 * Stores the application settings as indented JSON in settings.json under the local application
 * data folder, using two custom JSON converters. An error in a single value during deserialization
 * is logged and skipped instead of failing the whole load. Save writes a temporary file and then
 * swaps it in with MoveFileEx. Load falls back to a fresh Settings on any read, parse or
 * validation failure.
 */
using Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Windows.Win32;

namespace VelreTix
{
    public sealed class SettingsStorage
    {
        private readonly ILogger logger;
        private readonly string settingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solvivio", "settings.json");
        private readonly object lockObject = new object();
        private readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            Converters = new List<JsonConverter>()
            {
                new ColorJsonConverter(),
                new HotkeyJsonConverter(),
            }
        };

        public SettingsStorage(ILogger<SettingsStorage> logger)
        {
            this.logger = logger;
            serializerSettings.Error += (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) =>
            {
                // Marking the error handled lets Newtonsoft skip the bad member and continue, so
                // one invalid entry does not fail the whole file.
                logger.LogWarning(args.ErrorContext.Error, "Invalid value for setting '{Path}'. Using default.", args.ErrorContext.Path);
                args.ErrorContext.Handled = true;
            };
        }

        public void Save(Settings settings)
        {
            string directoryPath = Path.GetDirectoryName(settingsFilePath);
            string tempSettingsFilePath = settingsFilePath + ".tmp";
            try
            {
                string json = Serialize(settings);
                byte[] data = Encoding.UTF8.GetBytes(json);
                lock (lockObject)
                {
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    // Writing goes to a sibling .tmp file first, so a failure mid-write leaves the
                    // previous settings.json intact.
                    using (FileStream fileStream = File.Create(tempSettingsFilePath, 4096, FileOptions.WriteThrough))
                    {
                        fileStream.Write(data, 0, data.Length);
                        // Flush(true) asks the OS to flush the data to disk before the rename
                        // makes the new content current.
                        fileStream.Flush(true);
                    }

                    // REPLACE_EXISTING overwrites an existing settings.json, and WRITE_THROUGH
                    // returns only after the move has been flushed to disk.
                    if (!PInvoke.MoveFileEx(tempSettingsFilePath, settingsFilePath, Windows.Win32.Storage.FileSystem.MOVE_FILE_FLAGS.MOVEFILE_REPLACE_EXISTING | Windows.Win32.Storage.FileSystem.MOVE_FILE_FLAGS.MOVEFILE_WRITE_THROUGH))
                    {
                        throw new WinApiException("MoveFileEx()", new System.ComponentModel.Win32Exception());
                    }
                }

                logger.LogInformation("Saved settings to file");                
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, and any leftover temporary file is
                // deleted while ignoring errors from that delete.
                logger.LogError(ex, "Failed to save settings to file");
                lock (lockObject)
                {
                    if (File.Exists(tempSettingsFilePath))
                    {
                        try
                        {
                            File.Delete(tempSettingsFilePath);
                        }
                        catch { }
                    }
                }
            }
        }

        public Settings Load()
        {
            Settings settings;
            try
            {
                // A missing file is read as an empty JSON object, so every property keeps its
                // default value.
                string json = File.Exists(settingsFilePath) ? File.ReadAllText(settingsFilePath) : "{}";
                settings = Deserialize(json);
                // An exception from Validate also lands in the catch and resets everything to
                // defaults.
                settings.Validate();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to load settings from file. Reset to defaults.");
                settings = new Settings();
            }
            return settings;
        }

        public string Serialize(Settings settings)
        {
            return JsonConvert.SerializeObject(settings, Formatting.Indented, serializerSettings);
        }

        public Settings Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<Settings>(json, serializerSettings);
        }
    }
}
