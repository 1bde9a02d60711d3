/*
 * Edits either the screenshot or the video file name template in a modal dialog owned by the
 * settings window. The edited text is written back to the matching setting, and settings are
 * saved, only when the dialog is confirmed.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvator.Commands;

public class ShowFileNameTemplateWindowCommand : IRequest<Unit>
{
    /// <summary>
    /// Chooses which of the two templates is read, shown and written back.
    /// </summary>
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
        var currentFileNameTemplate = request.IsScreenshotTemplate ? settingsManager.Settings.ScreenshotFileNameTemplate : settingsManager.Settings.VideoFileNameTemplate;

        // Making the settings window the owner keeps the dialog above that window while it is
        // open.
        fileNameTemplateWindow.Owner = settingsWindow;

        // The dialog's view model is cast directly and receives the template text, and which kind
        // of template it is, before the dialog opens.
        var vm = (FileNameTemplateWindowVM)fileNameTemplateWindow.DataContext;
        vm.Template = currentFileNameTemplate;
        vm.IsScreenshotTemplate = request.IsScreenshotTemplate;

        // A false or null dialog result leaves both templates and the saved settings unchanged.
        if (fileNameTemplateWindow.ShowDialog().GetValueOrDefault())
        {
            if (request.IsScreenshotTemplate)
            {
                settingsManager.Settings.ScreenshotFileNameTemplate = vm.Template;
            }
            else
            {
                settingsManager.Settings.VideoFileNameTemplate = vm.Template;
            }

            settingsManager.SaveSettings();
        }

        return Unit.Task;
    }
}
