/*
 * Packs dated log files and the current settings file into a new zip archive. CreateArchive
 * creates the zip, scans the "log" folder under the local application data folder, and keeps only
 * files whose name TryGetLogFileDate can parse into a date inside the requested range. AddEntry
 * copies each source stream into its own entry and stamps the entry with the source's last write
 * time. The settings file is added last, from the bytes that SettingsStorage returns.
 */
using Dalvator.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace Dalvator
{
    [AnyThread]
    public class LogArchiver
    {
        private const string LogFolderName = "log";

        private const string LogFileDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Both prefixes are matched case-insensitively. A file needs one of them plus the ".log"
        /// extension to count as a log.
        /// </summary>
        private static readonly string[] logFilePrefixes = ["main-", "scrrec-"];

        private const string LogFileExtension = ".log";

        private readonly SettingsStorage settingsStorage;

        /// <summary>
        /// Computed once per instance from the local application data folder.
        /// </summary>
        private readonly string appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductResources.AppFolderName);

        public LogArchiver(SettingsStorage settingsStorage)
        {
            this.settingsStorage = settingsStorage;
        }

        public void CreateArchive(string zipFilePath, DateTime firstDate, DateTime lastDate)
        {
            // File.Create overwrites an existing file at this path. The archive owns the stream
            // and closes it when it is disposed.
            using var zipArchive = new ZipArchive(File.Create(zipFilePath), ZipArchiveMode.Create);

            var folderPath = Path.Combine(appDataFolderPath, LogFolderName);
            if (Directory.Exists(folderPath))
            {
                foreach (var file in Directory.EnumerateFiles(folderPath))
                {
                    // Both bounds are cut to their date part, so the time of day in firstDate and
                    // lastDate is ignored and both ends are inclusive.
                    if (TryGetLogFileDate(Path.GetFileName(file), out var date) && date >= firstDate.Date && date <= lastDate.Date)
                    {
                        // FileShare.ReadWrite lets the file be read while another writer still has
                        // it open for appending.
                        using var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        AddEntry(zipArchive, "log/" + Path.GetFileName(file), File.GetLastWriteTime(file), fileStream);
                    }
                }
            }

            // If the settings file cannot be read, it is left out, and the archive may then
            // contain no entries at all.
            if (settingsStorage.TryReadFile(out var content, out var lastWriteTime))
            {
                using var memoryStream = new MemoryStream(content);
                AddEntry(zipArchive, "settings.json", lastWriteTime, memoryStream);
            }
        }

        private static bool TryGetLogFileDate(string fileName, [NotNullWhen(true)] out DateTime date)
        {
            foreach (var prefix in logFilePrefixes)
            {
                if (fileName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && fileName.EndsWith(LogFileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    // The first matching prefix decides the result. For "scrrec-<date>.log" only
                    // the text between prefix and extension is parsed, and any extra characters
                    // there make the exact parse fail.
                    return DateTime.TryParseExact(fileName.Substring(prefix.Length, fileName.Length - prefix.Length - LogFileExtension.Length), LogFileDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                }
            }

            date = default;
            return false;
        }

        private static void AddEntry(ZipArchive zipArchive, string entryName, DateTime lastWriteTime, Stream content)
        {
            var entry = zipArchive.CreateEntry(entryName, CompressionLevel.Optimal);
            // The entry keeps the source's modification time rather than the time the archive was
            // built.
            entry.LastWriteTime = lastWriteTime;
            // In Create mode only one entry may be open at a time, so this stream must be disposed
            // before the next CreateEntry call.
            using var stream = entry.Open();
            content.CopyTo(stream);
        }
    }
}
