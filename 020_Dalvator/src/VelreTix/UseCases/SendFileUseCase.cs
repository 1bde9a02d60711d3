/*
 * Uploads one file record to the cloud storage API and returns its short link. _Execute pops a
 * file UID, prefixes it with the day as ddMMyy/ for the upload id, builds the short URL from the
 * bare UID and puts that URL on the clipboard before uploading. Once SkrApiFileUpload finishes, a
 * separate server check confirms the upload, and only then is the UID dropped and settings saved.
 * A cancel or a failure returns null. When an upload of a type other than File fails, the source
 * file is moved to the desktop and the balloon offers to open it.
 */
using VelreTix.Common;
using VelreTix.SkrApi;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace VelreTix.UseCases
{
    internal class SendFileUseCase
    {
        private string _appId;
        private SkrFileInfo _fileInfo;
        private Form _parent;
        private Settings _settings;
        /// <summary>
        /// Set only on cancel; IsCanceled lets a caller tell a cancel from a failure, since both
        /// return null.
        /// </summary>
        private bool _canceled;

        public bool IsCanceled => _canceled;

        public SendFileUseCase(Form parent, string appId, Settings settings, SkrFileInfo fileInfo)
        {
            _appId = appId;
            _fileInfo = fileInfo;
            _parent = parent;
            _settings = settings;
        }

        /// <summary>
        /// Any exception escaping _Execute gives a general error balloon and a null result.
        /// </summary>
        public async Task<string> Execute()
        {
            AppLogger.Logger.Info(GetType().Name + ": Start");

            try
            {
                return await _Execute();
            }
            catch (Exception ex)
            {
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.ErrorGeneralMessage, CommonActions.OpenSupportPage);

                AppLogger.Logger.Error($"\n{ex}");
            }

            AppLogger.Logger.Info(GetType().Name + ": End");

            return null;
        }

        private async Task<string> _Execute()
        {
            string fileUID = await GetFileUID();
            // The upload id is ddMMyy in the invariant culture, then a slash, then the UID, so
            // "abc" becomes six digits, "/" and "abc".
            string fileUid = GetDatedUID(fileUID);
            // The short URL is built from the undated UID, so the link is known before the upload
            // starts.
            string url = GetFileSaveShortUrl(fileUID, (Enums.FileUploadType)_fileInfo.Type);

            SkrApiFileUpload fileUpload = new SkrApiFileUpload(
                _appId,
                _fileInfo.Name,
                _fileInfo.Path,
                fileUid,
                _fileInfo.Type,
                url,
                _fileInfo.Ext);

            // -1 is an infinite delay, so no timeout fires; the progress form is the only holder
            // of the source, and in silent mode there is none.
            CancellationTokenSource cts = new CancellationTokenSource(-1);
            UploadProgressForm uploadProgressForm = null;
            if (!_settings.SilentMode)
            {
                uploadProgressForm = new UploadProgressForm(cts, null);
            }
            fileUpload.OnProgress += (s, e) =>
            {
                AppLogger.Logger.Debug($"Progress: {e}");
                uploadProgressForm?.UpdateProgress(e);
            };

            uploadProgressForm?.Show(_parent);

            try
            {
                // Copied before uploading, so the link is already on the clipboard even if the
                // upload later fails or is cancelled.
                await SetClipboardTextSTA(url);

                await fileUpload.StartAsync(cts.Token);

                //VERIFY
                var uploadVerified = await new SkrApiCheckCloudFileUploadedOk(fileUid).StartAsync();
                // A finished upload is not enough on its own: the server is asked, by dated id,
                // whether the file arrived, and a false answer is treated as a failure.
                if (!uploadVerified)
                {
                    throw new Exception($"Upload verification for id {fileUid} has been failed");
                }

                // Happens only after verification and uses the UID without its date prefix.
                await new SkrFileUids(_settings).Drop(fileUpload.FileUidWithNoDate);//make current unused
                _settings.ApplyUpdates();
            }
            catch (OperationCanceledException)
            {
                AppLogger.Logger.Info("Upload canceled");
                _canceled = true;
                url = null;
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error("SendFileUseCase Failed: " + ex.Message);
                url = null;

                // Plain files stay where they are and the balloon offers support; for other types,
                // the source file is moved to the desktop under fileUpload.FileName and the
                // balloon opens that location.
                if (_fileInfo.Type == (int)Enums.FileUploadType.File)
                {
                    CommonActions.NotifyUser?.Invoke(true, Properties.Resources.BalloonFailedToUploadFileOfFileType, () =>
                    {
                        CommonActions.OpenSupportPage?.Invoke();
                    });
                }
                else
                {
                    // targetPath is null when the source file is gone; if the move itself fails,
                    // it still holds the intended desktop path.
                    var targetPath = MoveFileToDesktop(fileUpload.FileSourcePath, fileUpload.FileName);

                    CommonActions.NotifyUser?.Invoke(true, Properties.Resources.BalloonFailedToUploadFile, () =>
                    {
                        CommonActions.OpenDiskFileInFolder?.Invoke(targetPath);
                    });
                }
            }
            finally
            {
                uploadProgressForm?.Dispose();
            }

            // Reached after cancel and failure too; url is null then, as nothing was uploaded.
            AppLogger.Logger.Info("Upload completed");
            return url;
        }

        /// <summary>
        /// Sets the clipboard on a new STA thread, because Clipboard.SetText needs one. The
        /// returned task completes when that thread succeeds or fails, so callers can await it from
        /// any thread.
        /// </summary>
        private static Task SetClipboardTextSTA(string text)
        {
            var tcs = new TaskCompletionSource<object>();
            var t = new Thread(() =>
            {
                try
                {
                    System.Windows.Forms.Clipboard.SetText(text);
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Returns the desktop target path, or null when the source is missing; File.Move throws
        /// when a file of that name already exists on the desktop, and that error is logged.
        /// </summary>
        private static string MoveFileToDesktop(string filePath, string targetName)
        {
            if (!File.Exists(filePath))
            {
                AppLogger.Logger.Warn("MoveFileToDesktop: File does not exist: " + filePath);
                return null;
            }

            string destinationPath = null;

            try
            {
                // Define the destination path
                destinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), targetName);

                // Move the file
                File.Move(filePath, destinationPath);

                AppLogger.Logger.Warn("MoveFileToDesktop: File moved to desktop successfully.");
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error("MoveFileToDesktop: Error moving file: " + ex.Message);
            }

            return destinationPath;
        }

        /// <summary>
        /// Saves settings straight after popping, so the change to the UID store is persisted
        /// before the upload starts.
        /// </summary>
        private async Task<string> GetFileUID()
        {
            SkrFileUids skrFileUids = new SkrFileUids(_settings);
            string fileUid = await skrFileUids.PopNext();

            _settings.ApplyUpdates();

            return fileUid;
        }

        private string GetFileSaveShortUrl(string uid, Enums.FileUploadType fileType)
        {
            SkrShortUrl url = new SkrShortUrl(uid, fileType, _settings);
            return url.Generate();
        }

        /// <summary>
        /// Uses the invariant culture so the digits do not depend on the user's regional calendar.
        /// </summary>
        private string GetDatedUID(string fileUID)
        {
            return DateTime.Now.ToString("ddMMyy", CultureInfo.InvariantCulture) + "/" + fileUID;
        }
    }
}
