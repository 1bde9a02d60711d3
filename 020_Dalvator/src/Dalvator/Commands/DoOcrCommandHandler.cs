/*
 * Recognizes text in an image file and places it on the clipboard. Handle writes a downscaled JPEG
 * copy of the request's image, with a longest side of at most 1000, and uploads it to the OCR
 * endpoint. The upload carries an x-hash header, an HMAC-SHA256 over the copy's file name. The
 * reply has a leading and a trailing triple backtick removed and is then trimmed. The recognizing
 * flag is set by the upload progress callback once progress reaches 100, and it decides whether a
 * failure or cancel is reported as an upload or a recognition problem. The downscaled file is
 * deleted in finally, and the clipboard and notification step runs only after the progress session
 * is disposed.
 */
using MediatR;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Dalvator.Common;
using Dalvator.Properties;
using Dalvator.Services.Progress;
using Dalvator.SkrApi;
using Microsoft.Extensions.Logging;

namespace Dalvator.Commands
{
    public class DoOcrCommandHandler : IRequestHandler<DoOcrCommand, Unit>
    {
        /// <summary>
        /// Resolved once per process; the request path "/text_recognition" is appended when
        /// posting.
        /// </summary>
        private static readonly string BaseUrl = ProductUrl.Resolve(ProductResources.BaseUrl_OcrApi);

        /// <summary>
        /// ASCII-encoded and used as the HMAC key in GetHash, so client and server must share the
        /// same value.
        /// </summary>
        private const string Key = "<ocr-api-hmac-key>";

        private readonly Settings settings;
        private readonly IProgressWindowService progressWindowService;
        private readonly NotificationService notificationService;
        private readonly ClipboardService clipboardService;
        private readonly ILogger logger;

        public DoOcrCommandHandler(Settings settings, IProgressWindowService progressWindowService, NotificationService notificationService, ClipboardService clipboardService, ILogger<DoOcrCommandHandler> logger)
        {
            this.settings = settings;
            this.progressWindowService = progressWindowService;
            this.notificationService = notificationService;
            this.clipboardService = clipboardService;
            this.logger = logger;
        }

        /// <summary>
        /// Always returns Unit.Value. Exceptions are caught and reported here rather than
        /// propagated, and cancellation comes from the progress session's token, not from the
        /// cancellationToken parameter.
        /// </summary>
        public async Task<Unit> Handle(DoOcrCommand request, CancellationToken cancellationToken)
        {
            // Captured by the progress callback below: false while the image is still uploading,
            // true once 100 percent has been reported.
            var recognizing = false;
            // Three outcomes are possible: null means no reply was read (failure or cancel), empty
            // means the server returned nothing usable, and non-empty text goes to the clipboard.
            string? recognizedText = null;

            // The window is hidden in silent mode; the session is disposed before the clipboard
            // step further down.
            using (var session = progressWindowService.TryShow(Properties.Resources.Progress_RecognizingText, showUi: !settings.SilentMode))
            {
                // Stays null until the downscale succeeds, so finally deletes only a file that was
                // actually written.
                string? newFilePath = null;

                try
                {
                    // These original dimensions and size are only logged, not used for scaling.
                    var dimensions = ImageHelpers.GetImageDimensions(request.FilePath);
                    var size = FileHelpers.GetFileSize(request.FilePath);
                    logger.LogInformation("Original image: dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"", dimensions.Width, dimensions.Height, size, request.FilePath);

                    // Dimensions and size of the new file are read back from disk below rather
                    // than computed, so the log shows what is really uploaded.
                    newFilePath = ImageHelpers.DownscaleImage(request.FilePath, maxDimension: 1000, imageFormat: ImageFormat.Jpeg, jpegQuality: 90);
                    dimensions = ImageHelpers.GetImageDimensions(newFilePath);
                    size = FileHelpers.GetFileSize(newFilePath);
                    logger.LogInformation("Scaled image:   dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"", dimensions.Width, dimensions.Height, size, newFilePath);

                    logger.LogInformation("Uploading image to OCR server");

                    // The client is shared, so the old x-hash is removed first; a second Add would
                    // otherwise put two values on the header.
                    var httpClient = SkrApiHttpClient.AskAiHttpClient;
                    httpClient.DefaultRequestHeaders.Remove("x-hash");
                    // The hash covers only the file name of the scaled copy, not its contents.
                    httpClient.DefaultRequestHeaders.Add("x-hash", GetHash(Path.GetFileName(newFilePath)));
                    // Each report is forwarded to the progress window.
                    var progress = new SynchronousProgress<int>(progress =>
                    {
                        session.Progress.Report(progress);
                        
                        // The flag check makes the two log lines and the switch to the recognition
                        // phase happen once, even if 100 is reported more than once.
                        if (progress >= 100 && recognizing == false)
                        {
                            logger.LogInformation("Upload completed");
                            logger.LogInformation("Recognizing text");
                            recognizing = true;
                        }
                    });
                    // Posted as a form field named "file"; canceling the progress session aborts
                    // the upload or the wait for the reply.
                    using var response = await httpClient.PostFileAsync(BaseUrl + "/text_recognition", "file", newFilePath, cancellationToken: session.Token, progress: progress);

                    // A non-success status throws and is caught below; which message the user sees
                    // depends on whether progress had already reached 100.
                    response.EnsureSuccessStatusCode();

                    recognizedText = await response.Content.ReadAsStringAsync();

                    // Fence stripping example: a reply of three backticks, newline, "abc",
                    // newline, three backticks loses both fences, leaving "\nabc\n", which Trim
                    // reduces to "abc".
                    if (recognizedText.StartsWith("```"))
                    {
                        recognizedText = recognizedText.Remove(0, 3);
                    }

                    if (recognizedText.EndsWith("```"))
                    {
                        recognizedText = recognizedText.Remove(recognizedText.Length - 3, 3);
                    }

                    // Trimming after the fence removal also drops whitespace that sat just inside
                    // the fences; a whitespace-only reply becomes empty.
                    recognizedText = recognizedText.Trim();

                    if (string.IsNullOrEmpty(recognizedText))
                    {
                        logger.LogInformation("Text not recognized");
                    }
                    else
                    {
                        logger.LogInformation("Text recognition completed: length={Length}", recognizedText.Length);
                    }
                }
                catch (OperationCanceledException)
                {
                    if (recognizing)
                    {
                        logger.LogInformation("Text recognition canceled");
                    }
                    else
                    {
                        logger.LogInformation("Upload canceled");
                    }
                }
                catch (Exception ex)
                {
                    if (recognizing)
                    {
                        logger.LogError(ex, "Text recognition failed.");
                        notificationService.ShowError(Properties.Resources.Notify_FailedToRecognizeText);
                    }
                    else
                    {
                        logger.LogError(ex, "Upload failed.");
                        notificationService.ShowError(Properties.Resources.Notify_FailedToUploadImageToServer, o => o.WithCommand(new OpenSupportPageCommand()));
                    }
                }
                finally
                {
                    // Runs on success, failure and cancel alike.
                    if (!string.IsNullOrEmpty(newFilePath))
                    {
                        FileHelpers.DeleteFile(newFilePath);
                    }
                }
            }

            if (recognizedText != null)
            {
                // An empty string here means the server answered but found no text.
                if (recognizedText.Length > 0)
                {
                    try
                    {
                        clipboardService.SetText(recognizedText);

                        notificationService.ShowMessage(Properties.Resources.Notify_TextRecognized, x => x.WithRespectSilentMode(true));
                    }
                    catch (ClipboardException ex)
                    {
                        logger.LogError(ex, "");
                        notificationService.ShowError($"{Properties.Resources.Notify_FailedToCopyTextToClipboard} {string.Format(Properties.Resources.Notify_FailedToCopyToClipboardExplanation, ProductResources.AppNameGenitive, ProductResources.AppName)}");
                    }
                }
                else
                {
                    notificationService.ShowError(Properties.Resources.Notify_TextNotFoundInImage);
                }
            }

            return Unit.Value;
        }

        /// <summary>
        /// Returns lowercase hex without separators: BitConverter gives "AB-CD-…", Replace removes
        /// the dashes, and the 32-byte digest becomes 64 characters.
        /// </summary>
        private static string GetHash(string filename)
        {
            using var sha256 = new HMACSHA256(Encoding.ASCII.GetBytes(Key));

            return BitConverter.ToString(sha256.ComputeHash(Encoding.ASCII.GetBytes(filename))).Replace("-", "").ToLowerInvariant();
        }
    }
}
