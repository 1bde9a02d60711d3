/*
 * Shows the injected license key window as a modal dialog owned by the settings window. The dialog
 * result is ignored, and the handler finishes only after the dialog closes.
 */
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace VelreTix.Commands
{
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
            // With the owner set, WPF keeps the dialog above the settings window and minimizes it
            // along with that window.
            licenseKeyWindow.Owner = settingsWindow;
            licenseKeyWindow.ShowDialog();
            return Unit.Task;
        }
    }
}
