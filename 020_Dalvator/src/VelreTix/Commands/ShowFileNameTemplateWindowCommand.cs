/*
 * Edits either the screenshot or the video file-name template in a modal dialog owned by the
 * settings window. The handler fills the dialog's view model with the current template and the
 * template kind. It writes the edited template back and saves settings only when the dialog
 * returns true.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace VelreTix.Commands
{
    public class ShowFileNameTemplateWindowCommand : IRequest<Unit>
    {
        public bool IsScreenshotTemplate { get; }

        public ShowFileNameTemplateWindowCommand(bool isScreenshotTemplate)
        {
            IsScreenshotTemplate = isScreenshotTemplate;
        }
    }

    public class ShowFileNameTemplateWindowCommandHandler : IRequestHandler<ShowFileNameTemplateWindowCommand, Unit>
    {
        private readonly FileNameTemplateWindow fileNameTemplateWindow;
        private readonly SettingsWindow settingsWindow;
        private readonly SettingsManager settingsManager;

        public ShowFileNameTemplateWindowCommandHandler(FileNameTemplateWindow fileNameTemplateWindow, SettingsWindow settingsWindow, SettingsManager settingsManager)
        {
            this.fileNameTemplateWindow = fileNameTemplateWindow;
            this.settingsWindow = settingsWindow;
            this.settingsManager = settingsManager;
        }

        public Task<Unit> Handle(ShowFileNameTemplateWindowCommand request, CancellationToken cancellationToken)
        {
            var originalTemplate = request.IsScreenshotTemplate ? settingsManager.Settings.ScreenshotFileNameTemplate : settingsManager.Settings.VideoFileNameTemplate;
            fileNameTemplateWindow.Owner = settingsWindow;
            // The cast assumes the dialog's DataContext is a FileNameTemplateWindowVM, and it
            // throws InvalidCastException otherwise.
            var vm = ((FileNameTemplateWindowVM)fileNameTemplateWindow.DataContext);
            vm.Template = originalTemplate;
            vm.IsScreenshotTemplate = request.IsScreenshotTemplate;
            // ShowDialog returns a nullable bool, and both false and null leave the settings
            // untouched.
            if (fileNameTemplateWindow.ShowDialog() == true)
            {
                if (request.IsScreenshotTemplate)
                {
                    settingsManager.Settings.ScreenshotFileNameTemplate = vm.Template;
                }
                else
                {
                    settingsManager.Settings.VideoFileNameTemplate = vm.Template;
                }
                // Saving happens only on confirmation, so a cancelled dialog writes nothing.
                settingsManager.SaveSettings();
            }

            return Unit.Task;
        }
    }
}
