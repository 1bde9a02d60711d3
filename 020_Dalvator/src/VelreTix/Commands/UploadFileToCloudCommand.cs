/*
 * Uploads a user-chosen file to the cloud and opens the resulting link. The path comes from the
 * request or, when absent, from an open-file dialog. A cancelled dialog ends the request quietly,
 * and a missing file ends it with a log entry. The file is described as a SkrFileInfo and passed
 * to SendFileUseCase, and a returned URL is opened through OpenUrlInBrowserCommand.
 */
using System.Text;
using Common;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using VelreTix.Properties;
using VelreTix.UseCases;

namespace VelreTix.Commands;

public class UploadFileToCloudCommand : IRequest<Unit>
{
    public string? FilePath { get; }

    public UploadFileToCloudCommand(string? filePath = null)
    {
        FilePath = filePath;
    }
}

public class UploadFileToCloudCommandHandler : IRequestHandler<UploadFileToCloudCommand, Unit>
{
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly AppInfoProvider appInfoProvider;
    private readonly NotificationService notificationService;
    private readonly ClipboardService clipboardService;
    private readonly IMediator mediator;
    private readonly ILogger logger;

    public UploadFileToCloudCommandHandler(
        SettingsManager settingsManager,
        AppInfoProvider appInfoProvider,
        NotificationService notificationService,
        ClipboardService clipboardService,
        IMediator mediator,
        ILogger<UploadFileToCloudCommandHandler> logger)
    {
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.appInfoProvider = appInfoProvider;
        this.notificationService = notificationService;
        this.clipboardService = clipboardService;
        this.mediator = mediator;
        this.logger = logger;
    }

    public async Task<Unit> Handle(UploadFileToCloudCommand request, CancellationToken cancellationToken)
    {
        string? filePath = request.FilePath ?? ShowOpenFileDialog();
        if (filePath is null)
        {
            return Unit.Value;
        }

        if (!File.Exists(filePath))
        {
            logger.LogError("File not found: {filePath}", filePath);
            return Unit.Value;
        }

        // The name without extension is sent as Base64 of its UTF-8 bytes, so report.pdf gives
        // cmVwb3J0, and the extension goes in Ext.
        SkrFileInfo fileInfo = new()
        {
            Name = Convert.ToBase64String(Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(filePath))),
            Path = filePath,
            Ext = Path.GetExtension(filePath),
            Type = 1
        };

        SendFileUseCase useCase = new(appInfoProvider.AppId, settingsManager, notificationService, clipboardService, fileInfo);
        // openUrl: false keeps the use case from opening the link; it is opened below through the
        // mediator only when a URL comes back.
        string? url = await useCase.Execute(openUrl: false);
        if (url is not null)
        {
            await mediator.Send(new OpenUrlInBrowserCommand(url));
        }

        return Unit.Value;
    }

    private string? ShowOpenFileDialog()
    {
        OpenFileDialog fileDialog = new()
        {
            Title = Resources.SelectFileForUpload_WindowTitle
        };

        // ShowDialog returns bool?, so both false and null count as cancel.
        if (fileDialog.ShowDialog() != true)
        {
            return null;
        }

        return fileDialog.FileName;
    }
}
