/*
 * Drives one upload session of the video-uploader API through the given HttpClient. StartAsync
 * opens a session and returns the link from the server, and UploadChunkAsync posts FileChunk data
 * under that session. FinishAsync closes the session and returns the server's MD5 sum, while
 * DestroyAsync cancels it. A private State value enforces the order. Created allows only start,
 * Started allows chunks, finish and destroy, and Finished allows only destroy. Any other call
 * throws InvalidOperationException. DisposeAsync tries to destroy a session that is still Started,
 * so an abandoned upload is cancelled on the server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.HighPerformance;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;

namespace Dalvator.SkrApi.RealTimeFileUpload
{
    internal class FileChunkUploader : IAsyncDisposable
    {
        /// <summary>
        /// HTTP 507 is the reply that StartAsync turns into CloudStorageQuotaExceededException.
        /// </summary>
        private const HttpStatusCode InsufficientStorage = (HttpStatusCode)507;

        private readonly ILogger logger;
        private readonly HttpClient httpClient;
        private readonly string appId;
        private readonly string fileName;
        private readonly string windowTitle;

        /// <summary>
        /// Assigned by StartAsync and sent as the session-id header on every later call.
        /// </summary>
        private string? sessionId;
        private State state;


        public FileChunkUploader(
            HttpClient httpClient, ILogger<FileChunkUploader>? logger, string appId, string fileName, string windowTitle)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;
            this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this.appId = appId ?? throw new ArgumentNullException(nameof(appId));
            this.fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this.windowTitle = windowTitle ?? throw new ArgumentNullException(nameof(windowTitle));

            // Format "B" requires the GUID in braces, as in
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}; forms without braces are rejected.
            if (!Guid.TryParseExact(appId, "B", out _))
            {
                throw new FormatException("appId has wrong format.");
            }
        }


        public async Task<Uri> StartAsync(CancellationToken cancellationToken = default)
        {
            EnsureValidState(State.Created);

            using var request = new HttpRequestMessage(HttpMethod.Get, "api/video-uploader/start");
            request.Headers.Add("appID", appId);
            // Names are percent-escaped so any character can travel in a header value; for example
            // "my clip.mp4" is sent as "my%20clip.mp4".
            request.Headers.Add("filename", Uri.EscapeDataString(fileName));
            request.Headers.Add("windowTitle", Uri.EscapeDataString(windowTitle));
            request.Headers.Add("client", "windows");

            using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // Checked before EnsureSuccessStatusCode, so a full storage quota gets its own
            // exception type instead of a generic HttpRequestException.
            if (response.StatusCode == InsufficientStorage)
            {
                throw new CloudStorageQuotaExceededException(null);
            }

            response.EnsureSuccessStatusCode();

            var startResponseDto =
                JsonConvert.DeserializeObject<StartResponseDto>(
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false));

            // State moves to Started only after a reply with both required fields parses, so a
            // failed start leaves the uploader in Created, where StartAsync can be called again.
            sessionId = startResponseDto.SessionID;
            state = State.Started;

            logger.LogInformation("File uploading started");

            return new Uri(startResponseDto.Link);
        }


        public async Task UploadChunkAsync(FileChunk chunk, IProgress<long>? progressHandler = null,
            CancellationToken cancellationToken = default)
        {
            if (chunk == null)
            {
                throw new ArgumentNullException(nameof(chunk));
            }

            EnsureValidState(State.Started);

            using var request = new HttpRequestMessage(HttpMethod.Post, "api/video-uploader/chunks");
            request.Headers.Add("session-id", sessionId);
            // Only the chunk index is sent; the chunk's offset is not transmitted.
            request.Headers.Add("chunk-id", chunk.Index.ToString());
            // The request content wraps the chunk's memory in a stream and reports the running
            // total of bytes written to progressHandler.
            request.Content = new ProgressableStreamContent(chunk.Data.AsStream(), progressHandler);

            using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            var statusResponseDto =
                JsonConvert.DeserializeObject<StatusResponseDto>(
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false));

            // A 2xx status is not enough: the body must say "received", otherwise the chunk upload
            // throws.
            if (statusResponseDto.Status != "received")
            {
                throw new HttpRequestException("Received wrong response from server: " + statusResponseDto.Status);
            }

            logger.LogInformation("Chunk uploaded: Index={Index}", chunk.Index);
        }


        public async Task<string> FinishAsync(CancellationToken cancellationToken = default)
        {
            EnsureValidState(State.Started);

            using var request = new HttpRequestMessage(HttpMethod.Get, "api/video-uploader/finish");
            request.Headers.Add("session-id", sessionId);

            using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            var finishResponseDto =
                JsonConvert.DeserializeObject<FinishResponseDto>(
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false));

            // From here only DestroyAsync is allowed, and DisposeAsync no longer destroys the
            // session by itself.
            state = State.Finished;

            logger.LogInformation("File uploading finished: MD5={Md5}", finishResponseDto.Md5Sum);

            return finishResponseDto.Md5Sum;
        }


        public async Task DestroyAsync(CancellationToken cancellationToken = default)
        {
            EnsureValidState(State.Started, State.Finished);

            using var request = new HttpRequestMessage(HttpMethod.Get, "api/video-uploader/destroy");
            request.Headers.Add("session-id", sessionId);

            using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            var statusResponseDto = JsonConvert.DeserializeObject<StatusResponseDto>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));

            // Either reply text is accepted, so destroying succeeds both for a session still open
            // and for a finished file.
            if (statusResponseDto.Status != "session destroyed" && statusResponseDto.Status != "file destroyed")
            {
                throw new HttpRequestException("Received wrong response from server: " + statusResponseDto.Status);
            }

            state = State.Destroyed;

            logger.LogInformation("File uploading canceled");
        }


        /// <summary>
        /// Compares against the current state only and never changes it.
        /// </summary>
        private void EnsureValidState(params State[] states)
        {
            if (!states.Contains(state))
            {
                throw new InvalidOperationException($"Invalid state: {state}.");
            }
        }


        public async ValueTask DisposeAsync()
        {
            // Only an unfinished session is destroyed. The 5-second token bounds the wait, and any
            // failure is swallowed so disposal does not throw from here.
            if (state == State.Started)
            {
                try
                {
                    using var cts = new CancellationTokenSource(5000);
                    await DestroyAsync(cts.Token).ConfigureAwait(false);
                }
                catch
                {
                    // ignored
                }
            }

            // After this every public method throws, because Disposed appears in none of the
            // allowed state lists.
            state = State.Disposed;

            GC.SuppressFinalize(this);
        }


        private class StartResponseDto
        {
            [JsonRequired]
            public string SessionID { get; set; }


            [JsonRequired]
            public string Link { get; set; }
        }


        private class StatusResponseDto
        {
            [JsonRequired]
            public string Status { get; set; }
        }


        private class FinishResponseDto
        {
            [JsonRequired]
            public string Md5Sum { get; set; }
        }


        private enum State
        {
            Created,
            Started,
            Finished,
            Destroyed,
            Disposed,
        }
    }
}
