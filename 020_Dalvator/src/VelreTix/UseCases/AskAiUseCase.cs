/*
 * Sends a screenshot to a remote AI service and opens the result in the default browser. Execute
 * makes a downscaled JPEG copy of the image and signs that copy's file name with HMAC-SHA256. The
 * signature goes into an x-hash header on a shared HttpClient, and the copy is posted through
 * FilePostUploader. The response callback pulls fileUrl out of the JSON body into a local that the
 * lambda captures. The copy is deleted and the optional progress window is disposed whatever
 * happens, and a browser page is opened only when a non-empty URL came back.
 */
using Newtonsoft.Json;
using VelreTix.Common;
using VelreTix.SkrApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging;
using WinFormsClipboard = System.Windows.Forms.Clipboard;
using Form = System.Windows.Forms.Form;

namespace VelreTix.UseCases
{
    /// <summary>
    /// Keeps no state between calls apart from the parent form, settings and logger; each Execute
    /// call builds its own cancellation source and working copy of the image.
    /// </summary>
    internal class AskAiUseCase
    {
        private const string BaseUrl = "https://heybro.ai";
        private const string Key = "YOUR_ASK_AI_HMAC_KEY";

        /// <summary>
        /// Owner window for the progress dialog, used only when silent mode is off.
        /// </summary>
        private readonly Form parent;
        private readonly Settings settings;
        private readonly ILogger logger;

        public AskAiUseCase(Forms.SettingsForm parent, Settings settings, ILogger<AskAiUseCase> logger)
        {
            this.parent = parent;
            this.settings = settings;
            this.logger = logger;
        }

        public async Task Execute(string filePath)
        {
            // Logging diapason
            logger.LogInformation("{ClassName}: Start", GetType().Name);

            // Set inside the upload response callback; it stays null after a cancel or a failure,
            // and that is what skips the browser step after the using block.
            string fileUrl = null;

            // The source is handed to the progress form and its token to the uploader, which links
            // the window to the running upload.
            using (var cts = new CancellationTokenSource())
            {
                UploadProgressForm uploadProgressForm = null;
                string newFilePath = null;

                // In silent mode no window is created, so every later use of uploadProgressForm
                // goes through ?. and the upload runs with no visible progress.
                if (!settings.SilentMode)
                {
                    uploadProgressForm = new UploadProgressForm(cts, Properties.Resources.UploadingImageToAiServer);
                }
                uploadProgressForm?.Show(parent);

                try
                {
                    // Logging diapason
                    var originalSize = ImageHelpers.GetImageDimensions(filePath);
                    var originalFileSize = FileHelpers.GetFileSize(filePath);
                    logger.LogInformation("Original image: dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"", originalSize.Width, originalSize.Height, originalFileSize, filePath);

                    // The returned path is the working copy that the finally block deletes; this
                    // copy, not filePath, is the file handed to the uploader.
                    newFilePath = ImageHelpers.DownscaleImage(filePath, 1000, ImageFormat.Jpeg, 90);

                    // Logging diapason
                    var scaledSize = ImageHelpers.GetImageDimensions(newFilePath);
                    var scaledFileSize = FileHelpers.GetFileSize(newFilePath);
                    logger.LogInformation("Scaled image:   dimensions={Width}x{Height}, size={Size}, path=\"{Path}\"", scaledSize.Width, scaledSize.Height, scaledFileSize, newFilePath);

                    logger.LogInformation("Uploading image to AI server");

                    var httpClient = SkrApiHttpClient.AskAiHttpClient;
                    // The client comes from a static property and is shared, so the previous
                    // call's header is removed first; Add on its own would append a second x-hash
                    // value.
                    httpClient.DefaultRequestHeaders.Remove("x-hash");
                    // The hash is taken over the name of the downscaled copy, which is the file the
                    // upload below sends.
                    httpClient.DefaultRequestHeaders.Add("x-hash", GetHash(Path.GetFileName(newFilePath)));

                    // No additional fields
                    var formFields = new Dictionary<string, string>();

                    var uploader = new FilePostUploader(
                        httpClient,
                        "file",
                        newFilePath,
                        formFields,
                        BaseUrl + "/api/solvivio/v1/upload",
                        cts.Token,
                        progress => uploadProgressForm?.UpdateProgress(progress),
                        async response =>
                        {
                            var json = await response.Content.ReadAsStringAsync();
                            var data = JsonConvert.DeserializeObject<ResponseBody>(json);
                            // data is null when the body deserializes to nothing (for example the
                            // body "null"); the ?. turns that into a null fileUrl, which the next
                            // check rejects.
                            fileUrl = data?.FileUrl;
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
                    // Logging diapason
                    logger.LogInformation("Upload canceled");

                }
                catch (Exception ex)
                {
                    // Logging diapason
                    logger.LogError(ex, "Upload failed.");

                    // The action attached to the balloon opens the support page; both delegates
                    // are invoked with ?., so either one may be unset.
                    CommonActions.NotifyUser?.Invoke(true, Properties.Resources.BalloonFailedToUploadImageToServer, () =>
                    {
                        CommonActions.OpenSupportPage?.Invoke();
                    });
                }
                finally
                {
                    // Runs after success, cancel and failure alike; the copy is deleted only if
                    // DownscaleImage got as far as returning a path.
                    uploadProgressForm?.Dispose();

                    if (!string.IsNullOrEmpty(newFilePath))
                    {
                        FileHelpers.DeleteFile(newFilePath);
                    }
                }
            }

            if (!string.IsNullOrEmpty(fileUrl))
            {
                // fileUrl is percent-escaped so that any &, ? or = in it stays inside the
                // image_url parameter instead of splitting the query string.
                var url = $"{BaseUrl}/web?image_url={Uri.EscapeDataString(fileUrl)}&utm_source=Solvivio&utm_medium=cpc&utm_campaign=AI";

                // Logging diapason
                logger.LogInformation("Opening AI in browser: \"{Url}\"", url);

                // The Process object returned by Start is discarded.
                _ = Process.Start(url);
            }

            // Logging diapason
            logger.LogInformation("{ClassName}: End", GetType().Name);
        }

        /// <summary>
        /// Returns the HMAC-SHA256 of the ASCII bytes of filename, keyed with the ASCII bytes of
        /// Key, as 64 lowercase hex characters: BitConverter gives "AB-CD-...", and the Replace and
        /// lowercase turn that into "abcd...". ASCII encoding turns any non-ASCII character into
        /// '?', so names that differ only in such characters hash the same.
        /// </summary>
        private static string GetHash(string filename)
        {
            using (var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(Key)))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(filename))).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Shape of the upload reply; only fileUrl is read, and Json.NET ignores other members by
        /// default.
        /// </summary>
        private class ResponseBody
        {
            [JsonProperty("fileUrl")]
            public string FileUrl { get; set; }
        }
    }
}
