using Microsoft.Extensions.DependencyInjection;
using VelreTix.Common;
using VelreTix.UseCases;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

// ReSharper disable once CheckNamespace
namespace VelreTix
{
    /// <summary>
    /// Asks the capture process for a screenshot and routes the result to save, AI or OCR. The
    /// static semaphore is shared by every instance.
    /// </summary>
    public class MakeScreenshotUseCase : SingletonCommandBase
    {
        static SemaphoreSlim _semaphore = new(1);

        IIPCProxy controller;
        protected override SemaphoreSlim Semaphore { get; } = _semaphore;
        string command;
        Form parent;
        Settings settings;

        /// <summary>
        /// Upper bound on waiting for the capture reply.
        /// </summary>
        public TimeSpan MaxExecutionTime => TimeSpan.FromMinutes(5);

        public MakeScreenshotUseCase(Form parent, Settings settings, string command, IIPCProxy controller)
        {
            this.controller = controller;
            this.command = command;
            this.parent = parent;
            this.settings = settings;
        }

        protected override async Task _ExecuteSingle()
        {

            const string COMMAND_RESULT_CANCELED = "canceled";
            const string COMMAND_RESULT_ERROR = "error";
            const string COMMAND_RESULT_READY = "ready";

            try
            {
                // The command goes out with no arguments. The reply is matched by the
                // "make_screenshot" tag and awaited up to MaxExecutionTime.
                await controller.SendCommand(command, new List<string>());
                var captured = await controller.ReceiveCommandResult("make_screenshot", MaxExecutionTime);

                if (captured == null || captured.Count() < 1)
                {
                    throw new Exception($"MakeScreenshotSlaveAppCommand: Invalid response from slave app for tag {command}");
                }

                // Field 0 is the status and is compared case-insensitively. Any other value
                // throws.
                switch (captured[0].ToLower())
                {
                    // просто выходим
                    // видимо, слишком долго провозились с изображением
                    // и уже неактуально
                    case COMMAND_RESULT_CANCELED:
                        {
                            AppLogger.Logger.Info($"Screenshoting has been canceled");
                            break;
                        }
                    // что-то пошло не так
                    case COMMAND_RESULT_ERROR:
                        {
                            throw new Exception($"MakeScreenshotSlaveAppCommand: Screenshot making has been failed");
                        }
                    case COMMAND_RESULT_READY:
                        {
                            // A ready reply needs at least 10 fields. Used are 1 name, 2 path, 4
                            // type, 6 extension, 7 storage type, 8 operation and 9 last save path;
                            // 3 and 5 are not read here.
                            if (captured.Count() < 10)
                            {
                                throw new Exception($"MakeScreenshotSlaveAppCommand: Invalid response content: " + string.Join(";", captured));
                            }

                            SkrFileInfo fileInfo = new();
                            fileInfo.Name = captured[1];
                            fileInfo.Path = captured[2];

                            // Type is parsed as an invariant-culture double and truncated, so
                            // "1.0" gives 1. Fields 7 and 8 use int.Parse, which throws on bad
                            // text, and that ends in the catch below.
                            if (double.TryParse(captured[4], NumberStyles.Float, CultureInfo.InvariantCulture, out double fileType))
                            {
                                fileInfo.Type = (int)fileType;
                            }
                            else
                            {
                                throw new Exception($"MakeScreenshotSlaveAppCommand: Conversion failed for parameter 4: " + string.Join(";", captured));
                            }
                            fileInfo.Ext = captured[6];
                            fileInfo.StorageType = (Settings.ScreenshotSaveType)int.Parse(captured[7]);
                            var operation = (Operations.ScreenshotOperation)int.Parse(captured[8]);
                            string lastSavePath = captured[9];

                            // Settings are written only when the path changed, not on every
                            // capture.
                            if (settings.ScreenshotsLastSavePath != lastSavePath)
                            {
                                settings.ScreenshotsLastSavePath = lastSavePath;
                                settings.ApplyUpdates();
                            }

                            // An operation not listed here does nothing further.
                            switch (operation)
                            {
                                case Operations.ScreenshotOperation.Save:
                                    {
                                        SaveFileUseCase useCase = new(parent, settings, fileInfo, CommonActions.NotifyUser);
                                        await useCase.Execute();

                                        break;
                                    }
                                // AI and OCR files are temporary. They are deleted even when the
                                // analysis throws.
                                case Operations.ScreenshotOperation.Ai:
                                    {
                                        try
                                        {
                                            await Program.Services.GetRequiredService<AskAiUseCase>().Execute(fileInfo.Path);
                                        }
                                        finally
                                        {
                                            FileHelpers.DeleteFile(fileInfo.Path);
                                        }

                                        break;
                                    }
                                case Operations.ScreenshotOperation.Ocr:
                                    {
                                        try
                                        {
                                            await Program.Services.GetRequiredService<DoOcrUseCase>().Execute(fileInfo.Path);
                                        }
                                        finally
                                        {
                                            FileHelpers.DeleteFile(fileInfo.Path);
                                        }

                                        break;
                                    }
                            }
                            break;
                        }
                    default:
                        {
                            throw new Exception($"MakeScreenshotSlaveAppCommand: Invalid execution path: " + string.Join(";", captured));
                        }
                }
            }
            catch (Exception ex)
            {
                // Every failure lands here, including short replies, parse errors and the "error"
                // status. The user gets the general message with a link to support; "canceled" is
                // not treated as an error.
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.ErrorGeneralMessage, CommonActions.OpenSupportPage);
                AppLogger.Logger.Error($"{ex}");
            }
            finally
            {
                // Runs on every path, including failures, to read the editor settings back from
                // the capture process.
                await new GetCurrentEditorSettingsFromSkrfunUseCase(settings, controller).Execute();
            }
        }
    }
}
