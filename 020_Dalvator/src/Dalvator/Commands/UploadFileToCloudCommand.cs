/*
 * Uploads a file to cloud storage and opens the returned URL in the browser. The path comes from
 * the request or, when that is null, from an open-file dialog. Cancelling the dialog or naming a
 * missing file ends the request quietly; a cancelled upload is also ignored, and any other failure
 * is logged and shown as an error notification.
 */
using Common;
using Dalvator.Common;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands;

public class UploadFileToCloudCommand : IRequest<Unit>
{
    public string FilePath { get; }

    /// <summary>
    /// A null path makes the handler ask the user to pick a file.
    /// </summary>
    public UploadFileToCloudCommand(string filePath = null)
    {
        FilePath = filePath;
    }
}

public class UploadFileToCloudCommandHandler : IRequestHandler<UploadFileToCloudCommand, Unit>
{
    private readonly NotificationService notificationService;
    private readonly IMediator mediator;
    private readonly CloudFileUploadService cloudFileUploadService;
    private readonly ILogger logger;

    public UploadFileToCloudCommandHandler(
        NotificationService notificationService,
        IMediator mediator,
        CloudFileUploadService cloudFileUploadService,
        ILogger<UploadFileToCloudCommandHandler> logger)
    {
        this.notificationService = notificationService;
        this.mediator = mediator;
        this.cloudFileUploadService = cloudFileUploadService;
        this.logger = logger;
    }

    public async Task<Unit> Handle(UploadFileToCloudCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var filePath = request.FilePath ?? ShowOpenFileDialog();

            if (filePath == null)
            {
                return Unit.Value;
            }

            // A missing file is only logged; the user gets no notification.
            if (!File.Exists(filePath))
            {
                logger.LogError("File not found: {filePath}", filePath);
                return Unit.Value;
            }

            // Timing starts after the file is chosen, so time spent in the dialog is not counted.
            var startTimestamp = Stopwatch.GetTimestamp();

            // The name without its extension is sent as Base64 of its UTF-8 bytes, for example
            // "report.pdf" gives "cmVwb3J0", and the extension is passed separately.
            var fileNameBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(filePath)));

            // Files are uploaded with an empty title and both flags set to false.
            var uploadedFileUrl = await cloudFileUploadService.UploadFile(
                filePath,
                CloudFileUploadType.File,
                fileNameBase64,
                Path.GetExtension(filePath),
                "",
                false,
                false);

            logger.LogInformation("File uploaded to cloud [time={time}ms]", startTimestamp.GetDurationInWholeMillisecondsSince());

            await mediator.Send(new OpenUrlInBrowserCommand(uploadedFileUrl));
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to upload file to cloud");

            notificationService.ShowError(Resources.Notify_FailedToUploadFileOfFileType);
        }

        return Unit.Value;
    }

    private string ShowOpenFileDialog()
    {
        var dialog = new OpenFileDialog
        {
            Title = Resources.SelectFileForUpload_WindowTitle,
        };

        // A null or false dialog result returns null, which Handle treats as cancellation.
        return dialog.ShowDialog().GetValueOrDefault() ? dialog.FileName : null;
    }
}
