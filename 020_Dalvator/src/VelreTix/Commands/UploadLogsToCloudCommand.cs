/*
 * Packs the app data folder into a zip in the temp folder, uploads it to the cloud and opens the
 * returned link in the browser. Before archiving it calls PopNext on SkrFileUids built from
 * settings and saves settings. All failures are caught and only logged, so this handler shows the
 * user no error notification.
 */
using System.IO;
using System.Text;
using Common;
using MediatR;
using Microsoft.Extensions.Logging;
using VelreTix.UseCases;

namespace VelreTix.Commands;

public class UploadLogsToCloudCommand : IRequest<Unit>;

public class UploadLogsToCloudCommandHandler : IRequestHandler<UploadLogsToCloudCommand, Unit>
{
    private readonly SettingsWindow settingsWindow;
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    private readonly NotificationService notificationService;
    private readonly ClipboardService clipboardService;
    private readonly IMediator mediator;
    private readonly ILogger logger;

    public UploadLogsToCloudCommandHandler(
        SettingsWindow settingsWindow,
        SettingsManager settingsManager,
        AppInfoProvider appInfoProvider,
        NotificationService notificationService,
        ClipboardService clipboardService,
        IMediator mediator,
        ILogger<UploadLogsToCloudCommandHandler> logger)
    {
        this.settingsWindow = settingsWindow;
        this.settingsManager = settingsManager;
        this.settings = settingsManager.Settings;
        this.appInfoProvider = appInfoProvider;
        this.notificationService = notificationService;
        this.clipboardService = clipboardService;
        this.mediator = mediator;
        this.logger = logger;
    }

    public async Task<Unit> Handle(UploadLogsToCloudCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // PopNext runs and settings are saved first, so whatever it changes in settings is
            // kept even if archiving or upload fail later.
            SkrFileUids fileUids = new(settings);
            await fileUids.PopNext();
            settingsManager.SaveSettings();

            string tempFolderPath = Path.GetTempPath();
            string timestamp = DateTimeOffset.Now.ToString("ddMMyy_HHmmss");
            // The name is skrlogs_ followed by day, month, two-digit year, an underscore and the
            // time to the second.
            string zipFileName = "skrlogs_" + timestamp;
            string zipFilePath = "";

            try
            {
                // Archiving runs on the thread pool so the caller is not blocked; the lambda
                // writes the returned path into zipFilePath.
                await Task.Run(() => zipFilePath = new ArchiveAppDataFolderUseCase(zipFileName, tempFolderPath).Execute());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to archive logs");
            }

            // If archiving threw, zipFilePath is still empty, File.Exists returns false, and the
            // request ends with a warning.
            if (!File.Exists(zipFilePath))
            {
                logger.LogWarning("SendErrorLogsUseCase: Zip file of App Data not found");
                return Unit.Value;
            }

            // Name is the Base64 of the UTF-8 zip name, and Ext is fixed to .zip.
            SkrFileInfo zipFileInfo = new()
            {
                Name = Convert.ToBase64String(Encoding.UTF8.GetBytes(zipFileName.Replace(".zip", ""))),
                Path = zipFilePath,
                Ext = ".zip",
                Type = 1
            };

            SendFileUseCase uploadToCloudUseCase = new(appInfoProvider.AppId, settingsManager, notificationService, clipboardService, zipFileInfo);
            string? url = await uploadToCloudUseCase.Execute(openUrl: false);
            if (url is null)
            {
                return Unit.Value;
            }

            await mediator.Send(new OpenUrlInBrowserCommand(url));
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to upload logs to cloud");
        }

        return Unit.Value;
    }
}
