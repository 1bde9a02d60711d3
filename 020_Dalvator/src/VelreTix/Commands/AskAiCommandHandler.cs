/*
 * Handles an AskAiCommand by uploading the image and then opening the returned page in the
 * browser. A progress session covers the upload; in silent mode it has no window, but its token
 * and progress still drive the uploader. The original image and a downscaled copy are measured and
 * logged, the copy is always deleted, and the upload carries an HMAC header derived from the file
 * name. The file URL is read from the JSON response inside a callback and captured in a local, so
 * the browser opens only after the session, and any window it showed, has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MediatR;
using Newtonsoft.Json;
using VelreTix.Common;
using VelreTix.Properties;
using VelreTix.Services.Progress;
using VelreTix.SkrApi;

namespace VelreTix.Commands;

public class AskAiCommandHandler : IRequestHandler<AskAiCommand, Unit>
{
    private const string BaseUrl = "https://heybro.ai";
    private const string Key = "YOUR_ASK_AI_HASH_KEY";

    private readonly Settings settings;
    private readonly IProgressWindowService progressWindowService;
    private readonly NotificationService notificationService;
    private readonly IMediator mediator;
    private readonly ILogger logger;

    public AskAiCommandHandler(Settings settings, IProgressWindowService progressWindowService, NotificationService notificationService, IMediator mediator, ILogger<AskAiCommandHandler> logger)
    {
        this.settings = settings;
        this.progressWindowService = progressWindowService;
        this.notificationService = notificationService;
        this.mediator = mediator;
        this.logger = logger;
    }

    public async Task<Unit> Handle(AskAiCommand request, CancellationToken cancellationToken)
    {
        // Assigned only by the response callback; it stays null on cancellation or failure, so no
        // browser page is opened.
        string fileUrl = null;

        using (var session = progressWindowService.TryShow(Resources.Progress_UploadingImageToAiServer, showUi: !settings.SilentMode))
        {
            string newFilePath = null;
            try
            {
                var originalSize = request.FilePath.GetImageDimensions();
                var originalFileSize = FileHelpers.GetFileSize(request.FilePath);
                logger.LogInformation(
                    "Original image: dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"",
                    originalSize.Width, originalSize.Height, originalFileSize, request.FilePath);

                newFilePath = request.FilePath.DownscaleImage(1000, ImageFormat.Jpeg, 90);

                var newImageSize = newFilePath.GetImageDimensions();
                var newFileSize = FileHelpers.GetFileSize(newFilePath);
                logger.LogInformation(
                    "Scaled image:   dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"",
                    newImageSize.Width, newImageSize.Height, newFileSize, newFilePath);

                logger.LogInformation("Uploading image to AI server");

                var client = SkrApiHttpClient.AskAiHttpClient;
                // The client is shared, so the old header is removed first; calling only Add would
                // pile up one value per call.
                client.DefaultRequestHeaders.Remove("x-hash");
                // The hash covers only the file name, not the directory or the file contents.
                client.DefaultRequestHeaders.Add("x-hash", GetHash(Path.GetFileName(request.FilePath)));

                var data = new Dictionary<string, string>();

                var uploader = new FilePostUploader(
                    client,
                    "file",
                    request.FilePath,
                    data,
                    "https://heybro.ai/api/solvivio/v1/upload",
                    session.Token,
                    session.Progress.Report,
                    async response =>
                    {
                        // Throwing here when the URL is missing sends control to the general catch
                        // below, which logs it and shows the error notification.
                        var body = JsonConvert.DeserializeObject<ResponseBody>(await response.Content.ReadAsStringAsync());
                        fileUrl = body?.FileUrl;
                        if (string.IsNullOrEmpty(fileUrl))
                        {
                            throw new Exception("File URL is empty.");
                        }
                    });

                await uploader.Upload();

                logger.LogInformation("Upload completed");
            }
            catch (OperationCanceledException)
            {
                // Cancellation from the progress session token is logged only and shows no error
                // notification.
                logger.LogInformation("Upload canceled");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Upload failed.");
                notificationService.ShowError(Resources.Notify_FailedToUploadImageToServer, x => x.WithCommand(new OpenSupportPageCommand()));
            }
            finally
            {
                // Runs on success, failure and cancellation; the check covers a failure before the
                // downscaled copy existed.
                if (!string.IsNullOrEmpty(newFilePath))
                {
                    newFilePath.DeleteFile();
                }
            }
        }

        // Reached after the using block has closed any progress window.
        if (!string.IsNullOrEmpty(fileUrl))
        {
            // The file URL is escaped so it can be nested inside this query string as one
            // parameter.
            var url = $"{BaseUrl}/web?image_url={Uri.EscapeDataString(fileUrl)}&utm_source=Solvivio&utm_medium=cpc&utm_campaign=AI";
            await mediator.Send(new OpenUrlInBrowserCommand(url));
        }

        return Unit.Value;
    }

    /// <summary>
    /// Computes HMAC-SHA256 over the ASCII bytes of the name, with the ASCII key bytes as the HMAC
    /// key. BitConverter gives "AB-CD-...", so hyphens are removed and the text is lowercased,
    /// giving 64 hex characters. Non-ASCII characters become '?' before hashing.
    /// </summary>
    private static string GetHash(string filename)
    {
        using var signer = new HMACSHA256(Encoding.ASCII.GetBytes(Key));

        return BitConverter.ToString(signer.ComputeHash(Encoding.ASCII.GetBytes(filename))).Replace("-", "").ToLowerInvariant();
    }

    // Body classes for deserialization of the response part
    private class ResponseBody
    {
        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; }
    }
}
