/*
 * Reads a file that may still be growing as a sequence of FileChunk objects for real-time upload.
 * The first ReadNextChunkAsync waits, polling once a second, for the file to exist. It then opens
 * the file with sharing that lets other handles keep writing. Each read tries to fill a whole
 * chunk and, at the current end of file, waits for more data until Complete is called; only after
 * that does a short or empty read count as the real end. Reset rewinds the reader so the same
 * chunks can be produced again.
 */
using System;
using System.Buffers;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Nito.AsyncEx;

namespace Dalvator.SkrApi.RealTimeFileUpload
{
    internal class FileChunkReader : global::Common.BaseDisposable
    {
        /// <summary>
        /// 512 * 1024 = 524288 bytes. A finished 1,200,000-byte file yields full chunks 0 and 1 at
        /// offsets 0 and 524288, then chunk 2 of 151424 bytes at offset 1048576, then null.
        /// </summary>
        public const int DefaultChunkSize = 512 * 1024;

        private readonly ILogger logger;
        private readonly string filePath;
        private readonly int chunkSize;

        private FileStream? stream;
        private int nextChunkIndex;
        /// <summary>
        /// Set by Complete; it turns end-of-file from "wait for more" into "stop".
        /// </summary>
        private readonly AsyncManualResetEvent completed = new AsyncManualResetEvent(false);


        public FileChunkReader(ILogger<FileChunkReader>? logger, string filePath, int chunkSize = DefaultChunkSize)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;

            if (chunkSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(chunkSize));
            }

            this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            this.chunkSize = chunkSize;
        }


        public async Task<FileChunk?> ReadNextChunkAsync(CancellationToken cancellationToken = default)
        {
            if (stream == null)
            {
                await OpenFileAsync(cancellationToken).ConfigureAwait(false);
            }

            var buffer = new byte[chunkSize];
            // The position is taken before reading, so the chunk records where its bytes begin.
            var offset = stream!.Position;
            var totalBytes = await ReadExactlyAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false);

            if (totalBytes == 0)
            {
                logger.LogInformation("Reached end of file");
                return null;
            }

            var chunk = new FileChunk(nextChunkIndex++, offset, new ReadOnlyMemory<byte>(buffer, 0, totalBytes));
            logger.LogInformation("Chunk read: Index={Index}, Size={Size}, Offset={Offset}",
                chunk.Index, chunk.Data.Length, chunk.Offset);

            return chunk;
        }


        public void Complete()
        {
            completed.Set();
        }


        /// <summary>
        /// Requires the stream opened by an earlier ReadNextChunkAsync; afterwards indexes start
        /// again at 0 from offset 0.
        /// </summary>
        public void Reset()
        {
            stream!.Seek(0, SeekOrigin.Begin);
            nextChunkIndex = 0;
        }


        private async Task OpenFileAsync(CancellationToken cancellationToken)
        {
            while (!File.Exists(filePath) && !completed.IsSet)
            {
                // Wakes after one second or as soon as Complete is called, whichever comes first.
                await Task.WhenAny(Task.Delay(1000, cancellationToken), completed.WaitAsync(cancellationToken))
                    .ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();
            }

            // FileShare.ReadWrite lets the file stay open for writing elsewhere while it is being
            // read.
            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite,
                4096, FileOptions.Asynchronous | FileOptions.SequentialScan);

            logger.LogInformation("Opened file for reading: \"{FilePath}\"", filePath);
        }


        private async Task<int> ReadExactlyAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var totalBytes = 0;

            while (totalBytes < count)
            {
                // The flag is sampled before the read. A zero read ends the chunk only if
                // completion was already signalled, so bytes written just before Complete are
                // still picked up on the next pass.
                var isCompleted = completed.IsSet;
                var bytes = await stream!.ReadAsync(buffer, offset, count - totalBytes, cancellationToken)
                    .ConfigureAwait(false);

                if (bytes == 0)
                {
                    if (isCompleted)
                    {
                        break;
                    }

                    await Task.WhenAny(Task.Delay(1000, cancellationToken), completed.WaitAsync(cancellationToken))
                        .ConfigureAwait(false);

                    cancellationToken.ThrowIfCancellationRequested();
                    continue;
                }

                offset += bytes;
                totalBytes += bytes;
            }

            return totalBytes;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                stream?.Dispose();
            }
        }
    }
}
