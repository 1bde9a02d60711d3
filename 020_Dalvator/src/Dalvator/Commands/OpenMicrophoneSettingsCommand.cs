/*
 * Opens the Windows microphone privacy settings page through its ms-settings URI; a failure to
 * launch is only logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands
{
    public class OpenMicrophoneSettingsCommand : IRequest<Unit>
    {
    }

    public class OpenMicrophoneSettingsCommandHandler : IRequestHandler<OpenMicrophoneSettingsCommand, Unit>
    {
        private readonly ILogger logger;

        public OpenMicrophoneSettingsCommandHandler(ILogger<OpenMicrophoneSettingsCommandHandler> logger)
        {
            this.logger = logger;
        }

        public Task<Unit> Handle(OpenMicrophoneSettingsCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Shell execution is required because the target is a URI scheme, not an
                // executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "ms-settings:privacy-microphone",
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to open Windows microphone privacy settings");
            }

            return Unit.Task;
        }
    }
}
