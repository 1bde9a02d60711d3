/*
 * Opens Windows Explorer on the folder that holds a file, with that file selected. The command
 * rejects a null path at construction; the handler does nothing for a path that is not an existing
 * file, and only logs a launch failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands
{
    public class OpenFolderWithFileSelectedCommand : IRequest<Unit>
    {
        public string Path { get; }

        public OpenFolderWithFileSelectedCommand(string path)
        {
            // Null is rejected here, so the handler never sees a null path.
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }
    }

    public class OpenFolderWithFileSelectedCommandHandler : IRequestHandler<OpenFolderWithFileSelectedCommand, Unit>
    {
        private readonly ILogger logger;

        public OpenFolderWithFileSelectedCommandHandler(ILogger<OpenFolderWithFileSelectedCommandHandler> logger)
        {
            this.logger = logger;
        }

        public Task<Unit> Handle(OpenFolderWithFileSelectedCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // A missing file or a directory path is silently ignored, with nothing logged.
                if (File.Exists(request.Path))
                {
                    // The path is quoted after "/select," so paths with spaces stay one argument.
                    Process.Start("explorer.exe", $"/select,\"{request.Path}\"");
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to open folder with file selected");
            }

            return Unit.Task;
        }
    }
}
