/*
 * Lets the user pick a screen region in the screenshot editing window and then runs the base
 * class's shared handling on the result. The command carries how it was invoked, and that value is
 * forwarded to the editing window. Handle runs only when a Screenshot operation can be started and
 * stops it in finally. Execute shows the editing window with a suggested name, skips further work
 * when the user closes it, and always hides the window afterwards.
 */
using Dalvator.BackgroundServices;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands
{
    public class MakeRegionScreenshotCommand : IRequest<Unit>
    {
        /// <summary>
        /// Defaults to Other when the constructor gets no argument.
        /// </summary>
        public CommandInvokeType CommandInvokeType { get; }
        public MakeRegionScreenshotCommand(CommandInvokeType commandInvokeType = CommandInvokeType.Other)
        {
            CommandInvokeType = commandInvokeType;
        }
    }

    public class MakeRegionScreenshotCommandHandler : MakeScreenshotCommandHandler, IRequestHandler<MakeRegionScreenshotCommand, Unit>
    {
        private readonly ScreenshotEditingWindowManager screenshotEditingWindowManager;

        public MakeRegionScreenshotCommandHandler(
            ScreenshotCapturer screenshotCapturer,
            SettingsManager settingsManager,
            AppInfoProvider appInfoProvider,
            IForegroundWindowInfoProvider foregroundWindowInfoProvider,
            NotificationService notificationService,
            ClipboardService clipboardService,
            AudioPlayer audioPlayer,
            OperationStateService operationStateService,
            TemplateFileNameResolver templateFileNameResolver,
            ScreenshotFileFormatsProvider screenshotFileFormatsProvider,
            IMediator mediator,
            ScreenshotEditingWindowManager screenshotEditingWindowManager,
            CloudFileUploadService cloudFileUploadService,
            ILogger<MakeRegionScreenshotCommandHandler> logger)
            : base(screenshotCapturer, settingsManager, appInfoProvider, foregroundWindowInfoProvider, notificationService, clipboardService, audioPlayer, operationStateService, templateFileNameResolver, screenshotFileFormatsProvider, mediator, cloudFileUploadService, logger)
        {
            this.screenshotEditingWindowManager = screenshotEditingWindowManager;
        }

        /// <summary>
        /// The request token is ignored; a refused start skips the editing window entirely.
        /// </summary>
        public async Task<Unit> Handle(MakeRegionScreenshotCommand request, CancellationToken _)
        {
            if (operationStateService.TryStartOperation(OperationType.Screenshot))
            {
                try
                {
                    await Execute(request.CommandInvokeType);
                }
                finally
                {
                    operationStateService.StopOperation();
                }
            }
            return Unit.Value;
        }

        private async Task Execute(CommandInvokeType commandInvokeType)
        {
            try
            {
                var windowTitle = foregroundWindowInfoProvider.Title;

                // The suggested name is the base class's local file name for this window title,
                // without directory or extension.
                var editingResult = await screenshotEditingWindowManager.Show(Path.GetFileNameWithoutExtension(GetLocalFileName(windowTitle)), commandInvokeType);

                // Close means the user cancelled, so nothing is saved or shared.
                if (editingResult.Action != ScreenshotEditingAction.Close)
                {
                    await PerformScreenshotEditingAction(editingResult, windowTitle);
                }
            }
            catch (Exception e)
            {
                // Any error, including one from the editing window, shows a generic error with a
                // support-page command.
                notificationService.ShowError(Properties.Resources.Notify_UnknownError, o => o.WithCommand(new OpenSupportPageCommand()));
                logger.LogError(e, "Failed to make region screenshot");
            }
            finally
            {
                // Runs on success, close and failure, so the editing window is hidden before the
                // operation is released in Handle.
                screenshotEditingWindowManager.Hide();
            }
        }
    }
}
