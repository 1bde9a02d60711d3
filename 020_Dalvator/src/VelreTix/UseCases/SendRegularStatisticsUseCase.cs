/*
 * Uploads a zipped copy of the app data folder to the statistics endpoint when more than 24 hours
 * have passed since the last send. It runs through SingletonCommandBase with a static semaphore,
 * so every instance hands the base class the same lock. The last-send time is saved before the
 * upload, so a failed upload waits for the next window. The zip is built in a fresh GUID-named
 * temp folder and deleted after a successful upload, and every error is only logged.
 */
using VelreTix.SkrApi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelreTix.UseCases
{
    internal class SendRegularStatisticsUseCase : SingletonCommandBase
    {
        /// <summary>
        /// Static, so the lock is shared by every instance instead of existing once per object.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        private readonly string appVersion;
        private readonly string email;
        private readonly bool isPro;
        private readonly CancellationToken cancellationToken;
        private Settings _settings;

        protected override SemaphoreSlim Semaphore { get; } = _semaphore;

        public SendRegularStatisticsUseCase(string appVersion, string email, bool isPro, CancellationToken cancellationToken, Settings settings)
        {
            this.appVersion = appVersion;
            this.email = email;
            this.isPro = isPro;
            this.cancellationToken = cancellationToken;
            _settings = settings;
        }

        protected override async Task _ExecuteSingle()
        {
            try
            {
                // LastStatsSendDate holds Unix seconds; 0 maps to 1970, so a value never set lets
                // a first run pass the check.
                var lastSendDT = DateTimeOffset.FromUnixTimeSeconds(_settings.LastStatsSendDate).LocalDateTime;
                var nowDT = DateTime.Now;
                var diff = nowDT - lastSendDT;
                // A last send 23.5 hours ago returns here and one 24.1 hours ago proceeds; a
                // last-send time in the future gives a negative difference and also returns.
                if (diff.TotalHours <= 24)
                {
                    return;
                }

                //Immediately set Last Stats Send Date
                _settings.LastStatsSendDate = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
                // Saved before any upload work, so a failure or crash mid-upload does not cause
                // another attempt within the next 24 hours.
                _settings.ApplyUpdates();

                string tempFolderPath = Path.GetTempPath();
                // A new GUID sub-folder for each run keeps this run's archive separate from
                // anything else in the temp folder.
                tempFolderPath = Path.Combine(tempFolderPath, Guid.NewGuid().ToString());
                ArchiveAppDataFolderUseCase archiveAppDataFolderUseCase = new ArchiveAppDataFolderUseCase(_settings.AppId, tempFolderPath);
                var zipFilePath = archiveAppDataFolderUseCase.Execute();

                if (!File.Exists(zipFilePath))
                {
                    AppLogger.Logger.Warn("SendRegularStatisticsUseCase: Zip file of App Data not found");
                    return;
                }

                // The zip is sent as the form field logsPack, along with appVersion and isPro as
                // "True" or "False"; the relative "/add" address depends on the stats client's
                // base address.
                FilePostUploader uploader = new FilePostUploader(
                    SkrApiHttpClient.StatsHttpClient,
                    "logsPack",
                    zipFilePath,
                    new Dictionary<string, string>()
                    {
                        { "appVersion", appVersion },
                        { "isPro", isPro.ToString() },
                    },
                    "/add",
                    cancellationToken,
                    (_) => { },
                   (response) => Task.CompletedTask
                );

                await uploader.Upload();

                // Reached only after Upload returns; a failed delete is logged as a warning and
                // does not count as an upload failure.
                try
                {
                    File.Delete(zipFilePath);
                }
                catch
                {
                    AppLogger.Logger.Warn($"Failed delete zip file: {zipFilePath}");
                }
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error($"SendRegularStatisticsUseCase failed to upload: " + ex.Message);
            }
        }
    }
}
