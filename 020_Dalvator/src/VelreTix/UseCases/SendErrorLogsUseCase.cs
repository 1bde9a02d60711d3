/*
 * Packs the application's data folder into a zip in the temp folder while a modal progress window
 * is shown. It then uploads that zip through SendFileUseCase and opens the returned link. Failures
 * are only logged: an archiving error leaves the zip path empty, and the existence check turns
 * that into an early return.
 */
using System;
using System.IO;
using System.Windows.Forms;


namespace VelreTix.UseCases
{
    internal class SendErrorLogsUseCase
    {
        private Settings _settings;
        private Form _parent;

        public SendErrorLogsUseCase(Form parent, Settings settings)
        {
            _settings = settings;
            _parent = parent;
        }

        public async System.Threading.Tasks.Task Execute()
        {
            try
            {
                SkrFileUids skrFileUids = new SkrFileUids(_settings);
                await skrFileUids.PopNext();

                _settings.ApplyUpdates();

                string tempFolderPath = Path.GetTempPath();
                // Local time in ddMMyy_HHmmss form, so the archive name is "skrlogs_" followed by
                // day, month, two-digit year, an underscore, then hour, minute and second.
                var dateString = DateTime.Now.ToString("ddMMyy_HHmmss");
                var zipFileName = "skrlogs_" + dateString;
                string zipFilePath = "";
                // The archiving runs inside ShowModal's action; zipFilePath is captured by the
                // lambda and read after ShowModal returns.
                Forms.ProgressForm.ShowModal(_parent, () =>
                {
                    try
                    {
                        ArchiveAppDataFolderUseCase archiveAppDataFolderUseCase = new ArchiveAppDataFolderUseCase(zipFileName, tempFolderPath);
                        zipFilePath = archiveAppDataFolderUseCase.Execute();
                    }
                    catch (Exception ex)
                    {
                        AppLogger.Logger.Error(ex);
                    }
                });

                // File.Exists is false for the empty initial value, so a failed archive ends the
                // method here.
                if (!File.Exists(zipFilePath))
                {
                    AppLogger.Logger.Warn("SendErrorLogsUseCase: Zip file of App Data not found");
                    return;
                }

                SkrFileInfo fileInfo = new SkrFileInfo()
                {
                    Name = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(zipFileName.Replace(".zip", ""))),
                    Path = zipFilePath,
                    Ext = ".zip",
                    Type = (int)Enums.FileUploadType.File
                };

                SendFileUseCase sendFileUseCase = new SendFileUseCase(_parent, _settings.AppId, _settings, fileInfo);
                string url = await sendFileUseCase.Execute();
                CommonActions.OpenLink?.Invoke(url);
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);
            }
        }
    }
}
