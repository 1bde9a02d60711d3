/*
 * Sends an image to a remote text-recognition endpoint and puts the recognized text on the
 * clipboard. Execute uploads a downscaled JPEG copy signed with an HMAC x-hash header, and the
 * reply body is the text itself. A recognizing flag, set by the progress callback once the upload
 * reaches 100 percent, splits the wait into an upload phase and a recognition phase. Cancels and
 * failures are then logged and reported for the right phase. After the temporary copy is removed,
 * the text is copied through the WPF dispatcher and a success or nothing-found balloon is shown.
 */
using VelreTix.Common;
using VelreTix.SkrApi;
using WinFormsClipboard = System.Windows.Forms.Clipboard;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Form = System.Windows.Forms.Form;
using Microsoft.Extensions.Logging;

namespace VelreTix.UseCases
{
    internal class DoOcrUseCase
    {
        private const string BaseUrl = "https://gpt-backend.heybro.ai";
        private const string Key = "YOUR_OCR_HMAC_KEY";

        private readonly Form parent;
        private readonly Settings settings;
        private readonly ILogger logger;

        public DoOcrUseCase(Forms.SettingsForm parent, Settings settings, ILogger<DoOcrUseCase> logger)
        {
            this.parent = parent;
            this.settings = settings;
            this.logger = logger;
        }

        public async Task Execute(string filePath)
        {
            // Logging diapason
            logger.LogInformation("{ClassName}: Start", GetType().Name);

            // Flipped once by the progress callback and read by both catch blocks; it is the only
            // signal of which phase an exception belongs to.
            var recognizing = false;
            // Stays null when the response callback never ran; empty means the server returned no
            // text; anything else is copied to the clipboard.
            string recognizedText = null;

            using (var cts = new CancellationTokenSource())
            {
                UploadProgressForm uploadProgressForm = null;
                string newFilePath = null;

                if (!settings.SilentMode)
                {
                    uploadProgressForm = new UploadProgressForm(cts, Properties.Resources.RecognizingText);
                }
                uploadProgressForm?.Show(parent);

                try
                {
                    // Logging diapason
                    var originalSize = ImageHelpers.GetImageDimensions(filePath);
                    var originalFileSize = FileHelpers.GetFileSize(filePath);
                    logger.LogInformation("Original image: dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"", originalSize.Width, originalSize.Height, originalFileSize, filePath);

                    newFilePath = ImageHelpers.DownscaleImage(filePath, 1000, ImageFormat.Jpeg, 90);

                    // Logging diapason
                    var scaledSize = ImageHelpers.GetImageDimensions(newFilePath);
                    var scaledFileSize = FileHelpers.GetFileSize(newFilePath);
                    logger.LogInformation("Scaled image:   dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"", scaledSize.Width, scaledSize.Height, scaledFileSize, newFilePath);

                    logger.LogInformation("Uploading image to OCR server");

                    // The client is shared, so the old header is removed before the new one is
                    // added, which keeps a single x-hash value.
                    var httpClient = SkrApiHttpClient.AskAiHttpClient;
                    httpClient.DefaultRequestHeaders.Remove("x-hash");
                    // Signs the downscaled copy's file name, because that is the file sent below.
                    httpClient.DefaultRequestHeaders.Add("x-hash", GetHash(Path.GetFileName(newFilePath)));

                    // No additional fields
                    var formFields = new Dictionary<string, string>();

                    var uploader = new FilePostUploader(
                        httpClient,
                        "file",
                        newFilePath,
                        formFields,
                        BaseUrl + "/text_recognition",
                        cts.Token,
                        progress =>
                        {
                            uploadProgressForm?.UpdateProgress(progress);
                            // Progress can be reported at 100 more than once; the flag makes the
                            // log lines and the phase switch happen only the first time.
                            if (progress >= 100 && !recognizing)
                            {
                                logger.LogInformation("Upload completed");
                                logger.LogInformation("Recognizing text");
                                recognizing = true;
                            }
                        },
                        async response =>
                        {
                            recognizedText = await response.Content.ReadAsStringAsync();

                            // Remove ``` if exists at the start and end
                            if (recognizedText.StartsWith("```"))
                            {
                                recognizedText = recognizedText.Remove(0, 3);
                            }
                            if (recognizedText.EndsWith("```"))
                            {
                                recognizedText = recognizedText.Remove(recognizedText.Length - 3, 3);
                            }

                            // Trim runs after the fence removal, so "```\nHi\n```" becomes
                            // "\nHi\n" and then "Hi"; a fence followed by a word, as in "```text",
                            // keeps that word as the first line.
                            recognizedText = recognizedText.Trim();
                        });

                    await uploader.Upload();

                    // Only logs here; the user-facing outcome is decided after the using block,
                    // once the progress window is gone.
                    if (!string.IsNullOrEmpty(recognizedText))
                    {
                        // Logging diapason
                        logger.LogInformation("Text recognition completed: length={Length}", recognizedText.Length);
                    }
                    else
                    {
                        // Logging diapason
                        logger.LogInformation("Text not recognized");
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancel that comes after the upload hit 100 percent cut short the
                    // recognition wait, not the upload.
                    if (recognizing)
                    {
                        // Logging diapason
                        logger.LogInformation("Text recognition canceled");
                    }
                    else
                    {
                        // Logging diapason
                        logger.LogInformation("Upload canceled");
                    }
                }
                catch (Exception ex)
                {
                    // A failure during recognition gives a balloon with no support-page action,
                    // unlike an upload failure.
                    if (recognizing)
                    {
                        // Logging diapason
                        logger.LogError(ex, "Text recognition failed.");

                        CommonActions.NotifyUser?.Invoke(true, Properties.Resources.BalloonFailedToRecognizeText, null);
                    }
                    else
                    {
                        // Logging diapason
                        logger.LogError(ex, "Upload failed.");

                        CommonActions.NotifyUser?.Invoke(true, Properties.Resources.BalloonFailedToUploadImageToServer, () =>
                        {
                            CommonActions.OpenSupportPage?.Invoke();
                        });
                    }
                }
                finally
                {
                    // Runs in every outcome; the temporary copy is removed only if one was
                    // created.
                    uploadProgressForm?.Dispose();

                    if (!string.IsNullOrEmpty(newFilePath))
                    {
                        FileHelpers.DeleteFile(newFilePath);
                    }
                }
            }

            // Skipped when the callback never ran, so a cancel or failure gets no second balloon
            // here.
            if (recognizedText != null)
            {
                if (recognizedText.Length > 0)
                {
                    // Copy to clipboard

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WinFormsClipboard.SetText(recognizedText);
                    });

                    CommonActions.NotifyUser?.Invoke(false, Properties.Resources.BalloonInfoTextRecognized, null);
                }
                else
                {
                    // A non-null empty text means the request succeeded but the server found
                    // nothing, so this error-styled balloon has no action.
                    CommonActions.NotifyUser?.Invoke(true, Properties.Resources.BalloonTextNotFoundInImage, null);
                }
            }

            // Logging diapason
            logger.LogInformation("{ClassName}: End", GetType().Name);
        }

        /// <summary>
        /// Same lowercase-hex HMAC-SHA256 scheme as the AI upload, but keyed with this class's Key.
        /// </summary>
        private static string GetHash(string filename)
        {
            using (var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(Key)))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(filename))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
