/*
 * Shows the license key window as a modal dialog over the settings window and ignores the dialog's
 * result.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvator.Commands;

public class ShowLicenseKeyWindowCommand : IRequest<Unit>
{
}

public class ShowLicenseKeyWindowCommandHandler : IRequestHandler<ShowLicenseKeyWindowCommand, Unit>
{
    private readonly LicenseKeyWindow licenseKeyWindow;
    private readonly SettingsWindow settingsWindow;

    public ShowLicenseKeyWindowCommandHandler(LicenseKeyWindow licenseKeyWindow, SettingsWindow settingsWindow)
    {
        this.licenseKeyWindow = licenseKeyWindow;
        this.settingsWindow = settingsWindow;
    }

    public Task<Unit> Handle(ShowLicenseKeyWindowCommand request, CancellationToken cancellationToken)
    {
        licenseKeyWindow.Owner = settingsWindow;
        // Blocks until the dialog closes, so the task returned to the sender completes only after
        // that.
        licenseKeyWindow.ShowDialog();

        return Unit.Task;
    }
}
