using Solvivio.Operations;
using VelreTix.Common;
using VelreTix.Networking;
using VelreTix.UseCases;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelreTix
{
    /// <summary>
    /// Decides where a captured file goes: server upload, disk notice or clipboard. The choice uses
    /// settings plus the storage type the capture reported.
    /// </summary>
    class SaveFileUseCase
    {
        Form parent;
        Settings _settings;
        SkrFileInfo fileInfo;
        readonly Action<bool, string, Action> notifyUserAction;

        public SaveFileUseCase(Form form, Settings settings, SkrFileInfo fileInfo, Action<bool, string, Action> notifyUserAction)
        {
            parent = form;
            _settings = settings;
            this.fileInfo = fileInfo;
            this.notifyUserAction = notifyUserAction;
        }

        internal async Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            // Defaults are upload and no local save. Files that are neither video nor screenshot
            // keep them.
            var saveToServer = true;
            var saveLocal = false;
            var showLocalSaveNotification = true;
            var isVideoFile = fileInfo.Type == (int)Solvivio.Operations.FileType.VIDEO;

            if (fileInfo.Type == (int)Solvivio.Operations.FileType.VIDEO)
            {
                // VideoStorageType 1 turns upload off for video.
                saveToServer = _settings.VideoStorageType != 1;
                saveLocal = false;
            }
            else if (fileInfo.Type == (int)Solvivio.Operations.FileType.SCREENSHOT)
            {
                showLocalSaveNotification = false;
                saveToServer = false;

                // Bit 2 in either value turns upload on. The storage-type checks below run
                // afterwards and can turn it off again, so memory, folder and NO_STORE always win.
                if ((_settings.StorageType & 2) > 0)
                {
                    saveToServer = true;
                }
                if (((int)fileInfo.StorageType & 2) > 0)
                {
                    saveToServer = true;
                }
                if (fileInfo.StorageType == Settings.ScreenshotSaveType.STORE_TO_MEMORY)
                {
                    saveToServer = false;
                }
                if (fileInfo.StorageType == Settings.ScreenshotSaveType.STORE_TO_FOLDER)
                {
                    saveToServer = false;
                }
                if (fileInfo.StorageType == Settings.ScreenshotSaveType.NO_STORE)
                {
                    saveToServer = false;
                }

                // Bit 4 of the settings value means local save, except when the capture says
                // NO_STORE.
                saveLocal = (_settings.StorageType & 4) > 0;
                if (fileInfo.StorageType == Settings.ScreenshotSaveType.NO_STORE)
                {
                    saveLocal = false;
                }
            }

            if (saveToServer)
            {
                var useCase = new SendFileUseCase(parent, _settings.AppId, _settings, fileInfo);
                string link = await useCase.Execute();

                // A canceled upload deletes the local file. A failed delete is only logged.
                if (useCase.IsCanceled)
                {
                    try
                    {
                        File.Delete(fileInfo.Path);
                    }
                    catch (Exception)
                    {
                        AppLogger.Logger.Info($"{GetType().Name}: Failed to delete file on cancel: {fileInfo.Path}");
                    }
                }
                else if (((_settings.OpenScreenshotInBrowser && fileInfo.Type == (int)Solvivio.Operations.FileType.SCREENSHOT) || (_settings.OpenVideoInBrowser && fileInfo.Type == (int)Solvivio.Operations.FileType.VIDEO)) && !_settings.SilentMode)
                {
                    SystemBrowser.OpenLink(link);
                }
            }
            if (saveLocal && showLocalSaveNotification)
            {
                notifyUserAction?.Invoke(false, Properties.Resources.BalloonInfoFileSavedOnDisk, () =>
                {
                    CommonActions.OpenDiskFileInFolder?.Invoke(fileInfo.Path);
                });
            }

            // A video kept off both server and disk is put on the clipboard as a file.
            if (!saveLocal && !saveToServer && isVideoFile)
            {
                await PutFileToClipboard(fileInfo.Path);

                notifyUserAction?.Invoke(false,
                                  Properties.Resources.BalloonInfoFileSavedOnDiskAndToClipboard,
                                  () => {
                                            CommonActions.OpenDiskFileInFolder?.Invoke(fileInfo.Path);
                                        }
                                        );
            }

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }

        /// <summary>
        /// The clipboard needs an STA thread, so a dedicated one is started. The task completes or
        /// faults from that thread.
        /// </summary>
        private static Task PutFileToClipboard(string path)
        {
            var tcs = new TaskCompletionSource<object>();

            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    Clipboard.SetFileDropList(new StringCollection() { path });
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();

            return tcs.Task;
        }
    }
}
