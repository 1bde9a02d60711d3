/*
 * Reads and writes settings as indented JSON in a file under the local application data folder,
 * using serializer settings that carry color and hotkey converters. The serializer's error handler
 * logs each bad value and marks it handled, so one broken setting does not stop the others from
 * loading. Save writes a temporary file with write-through, then replaces the real file in one
 * MoveFileEx call; failures are logged and the temporary file is deleted. Load reads, deserializes
 * and normalizes, falls back to a new Settings on any error, and writes the result back once the
 * file could be read. A shared lock keeps Save and TryReadFile from touching the file at the same
 * time.
 */
using System;
using System.ComponentModel;
using System.IO;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using Common;
using Dalvator.Properties;
using Windows.Win32;
using Windows.Win32.Storage.FileSystem;

namespace Dalvator {
    public sealed class SettingsStorage {
        public const string FileName = "settings.json";

        /// <summary>
        /// Fixed when the object is created; every read and write in this class uses this path.
        /// </summary>
        private readonly string settingsFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductResources.AppFolderName, FileName);
        private readonly object lockObject = new();
        private readonly SettingsNormalizer settingsNormalizer;
        private readonly Microsoft.Extensions.Logging.ILogger logger;

        private readonly JsonSerializerSettings serializerSettings = new() {
            Converters = [new ColorJsonConverter(), new HotkeyJsonConverter()],
        };

        public SettingsStorage(SettingsNormalizer settingsNormalizer, Microsoft.Extensions.Logging.ILogger<SettingsStorage> logger) {
            this.settingsNormalizer = settingsNormalizer;
            this.logger = logger;

            // Marking the error handled lets Json.NET skip the bad value and continue, leaving
            // that property at whatever value the Settings object already had.
            serializerSettings.Error += (_, args) => {
                logger.LogWarning(args.ErrorContext.Error, "Invalid value for setting '{Path}'. Using default.", args.ErrorContext.Path);
                args.ErrorContext.Handled = true;
            };
        }

        public void Save(Settings settings) {
            // Nothing is written in design mode.
            if(AppDesignMode.Enabled) {
                return;
            }

            var directory = Path.GetDirectoryName(settingsFilePath)!;
            var tempFilePath = settingsFilePath + ".tmp";

            try {
                var serializedValue = Serialize(settings);
                // Serialization runs before taking the lock, so the locked section holds only file
                // operations.
                var bytes = System.Text.Encoding.UTF8.GetBytes(serializedValue);
                lock(lockObject) {

                    if(!Directory.Exists(directory)) {
                        Directory.CreateDirectory(directory);
                    }
                    // File.Create truncates a leftover temporary file, and Flush(true) pushes the
                    // bytes to disk before the move.
                    using(var stream = File.Create(tempFilePath, 4096, FileOptions.WriteThrough)) {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Flush(true);
                    }
                    // The existing file is replaced in one step, with write-through; a failed move
                    // becomes an exception carrying the last Win32 error, so the catch below
                    // handles it.
                    if(!PInvoke.MoveFileEx(
                        tempFilePath,
                        settingsFilePath,
                        MOVE_FILE_FLAGS.MOVEFILE_REPLACE_EXISTING | MOVE_FILE_FLAGS.MOVEFILE_WRITE_THROUGH)) {

                        throw new WinApiException($"{nameof(PInvoke.MoveFileEx)}()", new Win32Exception());
                    }
                }

                logger.LogInformation("Saved settings to file");
            }
            catch(Exception exception) {
                logger.LogError(exception, "Failed to save settings to file");
                // Save never throws; failures are reported only in the log, and deleting the
                // temporary file is attempted with its own errors ignored.
                lock(lockObject) {
                    if(File.Exists(tempFilePath)) {
                        try {
                            File.Delete(tempFilePath);
                        }
                        catch { }
                    }
                }
            }
        }

        public Settings Load() {
            Settings? settings;
            // Stays false if reading the file throws, in which case defaults are returned without
            // overwriting the unreadable file.
            var readCompleted = false;
            try {
                string json;

                if(File.Exists(settingsFilePath)) {
                    json = File.ReadAllText(settingsFilePath);
                }
                else {
                    logger.LogInformation("Settings file not found, using defaults");
                    // A missing file is read as an empty object, so every setting keeps its
                    // default and the write-back creates the file.
                    json = "{}";
                }

                readCompleted = true;

                settings = Deserialize(json);

                // The JSON text "null" deserializes to null and is treated like any other load
                // failure.
                if(settings == null) {
                    throw new JsonSerializationException("Settings is null.");
                }

                settingsNormalizer.Normalize(settings);
            }
            catch(Exception exception) {
                logger.LogError(exception, "Failed to load settings from file. Reset to defaults.");
                // Also reached when deserialization or normalization fails after a successful
                // read; those defaults are then saved over the file.
                settings = new Settings();
            }

            // Written back once the file was read, so repairs and defaults reach the file right after loading.
            if(readCompleted) {
                Save(settings);
            }

            return settings;
        }

        public string Serialize(Settings settings) => JsonConvert.SerializeObject(settings, Formatting.Indented, serializerSettings);

        public Settings? Deserialize(string json) => JsonConvert.DeserializeObject<Settings>(json, serializerSettings);

        /// <summary>
        /// Returns the raw bytes and local last-write time under the same lock as Save, so a read
        /// never lands between this instance's write and move; when there is no file it returns
        /// false with null content and the default time.
        /// </summary>
        public bool TryReadFile(out byte[]? content, out DateTime lastWriteTime) {
            lock(lockObject) {
                if(!File.Exists(settingsFilePath)) {
                    content = null;
                    lastWriteTime = default;
                    return false;
                }

                content = File.ReadAllBytes(settingsFilePath);
                lastWriteTime = File.GetLastWriteTime(settingsFilePath);

                return true;
            }
        }
    }
}
