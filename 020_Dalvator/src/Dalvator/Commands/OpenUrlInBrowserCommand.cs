/*
 * Opens a URL with the system's default handler. The command accepts a string or a Uri and rejects
 * null in both constructors; the handler launches through the shell and logs, rather than
 * rethrows, any failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands
{
    public class OpenUrlInBrowserCommand : IRequest<Unit>
    {
        public string Url { get; }

        public OpenUrlInBrowserCommand(string url)
        {
            Url = url ?? throw new ArgumentNullException(nameof(url));
        }

        /// <summary>
        /// The Uri is null-checked before ToString is called, so a null Uri throws
        /// ArgumentNullException and not NullReferenceException.
        /// </summary>
        public OpenUrlInBrowserCommand(Uri url) : this(url?.ToString() ?? throw new ArgumentNullException(nameof(url)))
        {
        }
    }

    public class OpenUrlInBrowserCommandHandler : IRequestHandler<OpenUrlInBrowserCommand, Unit>
    {
        private readonly ILogger logger;

        public OpenUrlInBrowserCommandHandler(ILogger<OpenUrlInBrowserCommandHandler> logger)
        {
            this.logger = logger;
        }

        public Task<Unit> Handle(OpenUrlInBrowserCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // With shell execution, the URL opens in whatever program is registered for its
                // scheme.
                Process.Start(new ProcessStartInfo
                {
                    FileName = request.Url,
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to open URL in browser");
            }

            return Unit.Task;
        }
    }
}
