/*
 * Packs the application's logs into a temporary zip archive, uploads it to cloud storage under a
 * time-stamped name, and opens the returned URL in the browser. Cancellation ends the request
 * silently; any other failure is logged and shown as an error notification.
 */
using Common;
using Dalvator.Common;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dalvator.Commands;

public class UploadLogsToCloudCommand : IRequest<Unit>
{
}

public class UploadLogsToCloudCommandHandler : IRequestHandler<UploadLogsToCloudCommand, Unit>
{
    private readonly NotificationService notificationService;
    private readonly IMediator mediator;
    private readonly CloudFileUploadService cloudFileUploadService;
    private readonly LogArchiver logArchiver;
    private readonly ILogger logger;

    public UploadLogsToCloudCommandHandler(
        NotificationService notificationService,
        IMediator mediator,
        CloudFileUploadService cloudFileUploadService,
        LogArchiver logArchiver,
        ILogger<UploadLogsToCloudCommandHandler> logger)
    {
        this.notificationService = notificationService;
        this.mediator = mediator;
        this.cloudFileUploadService = cloudFileUploadService;
        this.logArchiver = logArchiver;
        this.logger = logger;
    }

    public async Task<Unit> Handle(UploadLogsToCloudCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // The name embeds the local time as two-digit day, month and year, followed by hours,
            // minutes and seconds.
            var zipFileName = $"skrlogs_{DateTime.Now:ddMMyy_HHmmss}";

            // The temp file lives until both the upload and the browser request have finished.
            using (var zipFile = new TempFile(".zip"))
            {
                // Archiving runs on a thread-pool thread and is given the widest possible date
                // range.
                await Task.Run(() => logArchiver.CreateArchive(zipFile.Path, DateTime.MinValue, DateTime.MaxValue));
                
                var startTimestamp = Stopwatch.GetTimestamp();

                // As with plain file uploads, the name is sent as Base64 of its UTF-8 bytes.
                var zipFileNameBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(zipFileName));
                var url = await cloudFileUploadService.UploadFile(zipFile.Path, CloudFileUploadType.File, zipFileNameBase64, ".zip", "", false, false);

                logger.LogInformation("Logs uploaded to cloud [time={time}ms]", startTimestamp.GetDurationInWholeMillisecondsSince());

                await mediator.Send(new OpenUrlInBrowserCommand(url));
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to upload logs to cloud");

            notificationService.ShowError(Resources.Notify_FailedToUploadLogs);
        }

        return Unit.Value;
    }
}
