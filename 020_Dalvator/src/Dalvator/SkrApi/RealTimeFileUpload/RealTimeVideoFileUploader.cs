/*
 * Uploads a video file while it is still being recorded, reading it in 524288-byte chunks and
 * sending each through the chunk uploader. UploadAsync starts the upload, publishes its URL for
 * GetFileUrlAsync, then sends every chunk except chunk 0 until the reader stops yielding chunks,
 * which Complete triggers after recording the final file size. Chunk 0 is then re-read from the
 * start and sent last, the upload is finished, and the returned MD5 is compared with the file on
 * disk.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Dalvator.Common;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;

namespace Dalvator.SkrApi.RealTimeFileUpload;

public class RealTimeVideoFileUploader : BaseDisposable
{
    public long FileSize { get; private set; }
    private readonly string filePath;
    private readonly IProgress<long>? progressHandler;
    private readonly FileChunkReader fileReader;
    private readonly FileChunkUploader fileUploader;
    private long successfullyUploadedBytes;
    /// <summary>
    /// Completed by UploadAsync with the started upload's URL or its start failure, so
    /// GetFileUrlAsync callers can wait for it before the upload is done.
    /// </summary>
    private readonly TaskCompletionSource<Uri> fileUrlTcs = new();

    public RealTimeVideoFileUploader(
        ILoggerFactory? loggerFactory, System.Net.Http.IHttpClientFactory httpClientFactory, string filePath,
        string friendlyFileName, string windowTitle, string appId, IProgress<long>? progressHandler = null)
    {
        this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        if (friendlyFileName is null) throw new ArgumentNullException(nameof(friendlyFileName));
        if (appId is null) throw new ArgumentNullException(nameof(appId));
        this.progressHandler = progressHandler;
        fileReader = new FileChunkReader(loggerFactory?.CreateLogger<FileChunkReader>(), filePath, 524288);
        var client = httpClientFactory.CreateClient("FileChunkUploader");
        fileUploader = new FileChunkUploader(
            client, loggerFactory?.CreateLogger<FileChunkUploader>(), appId, friendlyFileName, windowTitle);
    }

    public async Task UploadAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            try
            {
                var url = await fileUploader.StartAsync(cancellationToken).ConfigureAwait(false);
                fileUrlTcs.SetResult(url);
            }
            catch (Exception ex)
            {
                fileUrlTcs.SetException(ex);
                throw;
            }

            FileChunk? chunk;
            while ((chunk = await fileReader.ReadNextChunkAsync(cancellationToken).ConfigureAwait(false)) is not null)
            {
                // Chunk 0 is skipped here and sent only after the Reset below, read afresh from
                // disk.
                if (chunk.Index > 0)
                {
                    await UploadChunk(chunk, cancellationToken).ConfigureAwait(false);
                }
            }

            // FileSize is set only by Complete; a zero length at that point means nothing was
            // recorded.
            if (FileSize == 0)
                throw new InvalidOperationException("Video file is empty.");

            fileReader.Reset();

            chunk = await fileReader.ReadNextChunkAsync(cancellationToken).ConfigureAwait(false);
            if (chunk is null)
                throw new InvalidOperationException("Chunk 0 is empty.");

            await UploadChunk(chunk, cancellationToken).ConfigureAwait(false);
            var md5hash = await fileUploader.FinishAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                CheckMd5Hash(md5hash);
            }
            catch
            {
                // On a hash mismatch the remote upload is destroyed before the error propagates;
                // the outer catch then disposes the uploader as well.
                await fileUploader.DestroyAsync(cancellationToken).ConfigureAwait(false);
                throw;
            }
        }
        catch
        {
            // Any failure, including start, read, finish or hash errors, disposes the uploader
            // before rethrowing.
            await fileUploader.DisposeAsync().ConfigureAwait(false);
            throw;
        }
    }

    public async Task<Uri> GetFileUrlAsync(CancellationToken cancellationToken = default) =>
        await fileUrlTcs.Task.WaitAsync(cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Marks the recording as finished; the file size is read from disk before the reader is
    /// told, so the upload loop that the reader then ends sees it.
    /// </summary>
    public void Complete()
    {
        FileSize = new FileInfo(filePath).Length;
        fileReader.Complete();
    }

    private async Task UploadChunk(FileChunk chunk, CancellationToken cancellationToken)
    {
        await fileUploader.UploadChunkAsync(chunk, new SynchronousProgress<long>(ProgressHandler), cancellationToken)
            .ConfigureAwait(false);
        successfullyUploadedBytes += chunk.Data.Length;
    }

    /// <summary>
    /// Reports whole-file progress as bytes of finished chunks plus the current chunk's progress;
    /// two finished 524288-byte chunks and 1000 bytes into the third report 1049576.
    /// </summary>
    private void ProgressHandler(long currentChunkProgress) =>
        progressHandler?.Report(successfullyUploadedBytes + currentChunkProgress);

    private void CheckMd5Hash(string md5hash)
    {
        using var md5 = System.Security.Cryptography.MD5.Create();
        // FileShare.ReadWrite lets the file open even while another handle still has it open for
        // writing.
        using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096,
            FileOptions.SequentialScan);
        var hash = md5.ComputeHash(stream);
        // Compared as lowercase hex with the dashes BitConverter inserts removed, and the returned
        // hash is lowercased too.
        var actualMd5 = BitConverter.ToString(hash).Replace("-", "").ToLower();
        if (actualMd5 != md5hash.ToLower())
            throw new InvalidOperationException("MD5 mismatch");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            fileReader.Dispose();
        }
    }
}
