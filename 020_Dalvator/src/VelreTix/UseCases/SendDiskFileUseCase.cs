/*
 * Uploads one disk file, either passed in or chosen by the user, and then opens the resulting
 * link. Execute wraps the work so that any exception becomes a general error balloon. _Execute
 * pops a file UID and saves settings, then shows an open-file dialog when no path was given and
 * checks that the file exists. It then builds a record carrying the base64 of the file's UTF-8
 * name for SendFileUseCase, whose URL is passed to OpenLink.
 */
using System;
using System.IO;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;

namespace VelreTix.UseCases
{
    internal class SendDiskFileUseCase
    {
        private Settings _settings;
        private readonly string _filePath;
        private Form _parent;

        /// <summary>
        /// filePath is optional; when it is null or empty, the user is asked to pick a file.
        /// </summary>
        public SendDiskFileUseCase(Form parent, Settings settings, string filePath = null)
        {
            _settings = settings;
            _filePath = filePath;
            _parent = parent;
        }

        public async System.Threading.Tasks.Task Execute()
        {
            AppLogger.Logger.Info(GetType().Name + ": Start");

            try
            {
                await _Execute();

            }
            catch (Exception ex)
            {
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.ErrorGeneralMessage, CommonActions.OpenSupportPage);

                AppLogger.Logger.Error($"\n{ex}");
            }

            AppLogger.Logger.Info(GetType().Name + ": End");
        }

        private async System.Threading.Tasks.Task _Execute()
        {
            SkrFileUids skrFileUids = new SkrFileUids(_settings);
            await skrFileUids.PopNext();

            _settings.ApplyUpdates();

            string filePath;
            if (string.IsNullOrEmpty(_filePath))
            {
                //get path
                using (OpenFileDialog saveFileDialog = new OpenFileDialog())
                {
                    saveFileDialog.Title = Properties.Resources.SelectFileWindowTitle;
                    saveFileDialog.Filter = "All files (*.*)|*.*";
                    saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                    // Cancelling the dialog ends the use case quietly, with no upload and no link.
                    if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    filePath = saveFileDialog.FileName;
                }
            }
            else
            {
                filePath = _filePath;
            }

            // Also stops on a directory path or on a file removed since it was picked; only a
            // warning is logged and no balloon is shown.
            if (!File.Exists(filePath))
            {
                AppLogger.Logger.Warn("Not a file: " + filePath);
                return;
            }

            var ext = Path.GetExtension(filePath);
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            // Name is the base64 of the UTF-8 name without its extension, so "shot" becomes
            // "c2hvdA=="; the extension, dot included, travels separately in Ext.
            var fileInfo = new SkrFileInfo()
            {
                Name = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fileName)),
                Path = filePath,
                Ext = ext,
                Type = (int)Enums.FileUploadType.File
            };

            SendFileUseCase sendFileUseCase = new SendFileUseCase(_parent, _settings.AppId, _settings, fileInfo);
            string url = await sendFileUseCase.Execute();

            // url is null when the upload was cancelled or failed, and OpenLink then receives
            // null.
            CommonActions.OpenLink?.Invoke(url);
        }
    }
}
