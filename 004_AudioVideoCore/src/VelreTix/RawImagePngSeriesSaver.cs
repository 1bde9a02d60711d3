/*
 * Writes a stream of BGRA frames to numbered PNG files on a background task, so callers only pay
 * for a memory copy. A fixed pool of unmanaged frame buffers moves between two bounded channels.
 * SaveFrame takes a buffer from the free channel, copies the image into it and posts it to the
 * ready channel; the single worker encodes it and returns it to the free channel. When the pool is
 * empty, SaveFrame blocks, which holds the producer to the encoding rate. CompleteAsync closes the
 * ready channel and waits for the worker to drain it, while Dispose does the same and then waits
 * for in-flight calls before freeing the buffers.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using AudioVideoCore;

namespace VelreTix
{
    /// <summary>
    /// Shared state is guarded by the inherited InternalDisposeLockObject, which also serves as the
    /// monitor that Dispose waits on while calls are still running.
    /// </summary>
    public class RawImagePngSeriesSaver : global::Common.SafeDisposable
    {
        private readonly ImageFormat format;
        /// <summary>
        /// Bytes in one unpadded BGRA row, four per pixel; a width of 1920 gives 7680.
        /// </summary>
        private readonly int rowSize;
        /// <summary>
        /// Bytes in one unpadded frame, for example 7680 × 1080 = 8,294,400; always a multiple of
        /// four, which AreImagesIdentical relies on.
        /// </summary>
        private readonly int frameSize;
        private readonly string directoryPath;
        private readonly bool filterDuplicateFrames;
        private readonly bool useSequentialFileNumbering;
        /// <summary>
        /// Holds the buffers not in use; its capacity equals the pool size, so a returned buffer
        /// always fits.
        /// </summary>
        private readonly Channel<FrameBuffer> freeBuffers;
        /// <summary>
        /// Carries filled buffers to the worker, its only reader; CompleteAsync, Dispose or a
        /// worker failure completes it, after which writes fail.
        /// </summary>
        private readonly Channel<FrameBuffer> readyBuffers;
        /// <summary>
        /// Keeps every buffer for disposal, whichever channel or field holds it at that moment.
        /// </summary>
        private readonly List<FrameBuffer> allBuffers;
        private readonly Task workerTask;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// The worker's first exception; later ones are ignored, so every caller sees the same
        /// failure.
        /// </summary>
        private ExceptionDispatchInfo backgroundException;
        /// <summary>
        /// Once set it stays set: no new frames are accepted, but frames already published are
        /// still saved.
        /// </summary>
        private bool isCompleting;
        /// <summary>
        /// Number of SaveFrame and CompleteAsync calls in progress; Dispose waits for it to reach
        /// zero before freeing buffers.
        /// </summary>
        private int activePublicMethodCount;
        /// <summary>
        /// Used only by the worker. With duplicate filtering, the last saved buffer stays out of
        /// the free pool as the reference for the next comparison, so one buffer is always held
        /// back.
        /// </summary>
        private FrameBuffer lastSavedFrameBuffer;
        /// <summary>
        /// Counts saved files only, so skipped duplicates leave no gaps in the sequence.
        /// </summary>
        private int nextSequentialFileNumber;

        /// <summary>
        /// Returns the resolved path, including the generated default when none was given.
        /// </summary>
        public string DirectoryPath => directoryPath;

        public RawImagePngSeriesSaver(
            ImageFormat format,
            int bufferCount = 8,
            string directoryPath = null,
            bool filterDuplicateFrames = false,
            bool useSequentialFileNumbering = false)
        {
            if (format == null)
            {
                throw new ArgumentNullException(nameof(format));
            }

            if (format.PixelFormat != PixelFormat.BGRA)
            {
                throw new ArgumentException(
                    "Only BGRA pixel format is supported.",
                    nameof(format));
            }

            if (bufferCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferCount));
            }

            // The held-back reference buffer would leave a pool of one empty, so the first
            // SaveFrame after a save would block until disposal.
            if (filterDuplicateFrames && bufferCount < 2)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(bufferCount),
                    "At least two buffers are required when duplicate filtering is enabled.");
            }

            // On failure the partly built object is disposed before rethrowing, which is why
            // Dispose allows a null ready channel, worker task and buffer list.
            try
            {
                this.format = format;
                rowSize = format.Width * 4;
                frameSize = rowSize * format.Height;
                // A null path selects a fresh per-session directory; an empty string is rejected
                // just below.
                this.directoryPath = directoryPath ?? CreateDefaultDirectoryPath();
                this.filterDuplicateFrames = filterDuplicateFrames;
                this.useSequentialFileNumbering = useSequentialFileNumbering;

                if (this.directoryPath.Length == 0)
                {
                    throw new ArgumentException(
                        "Directory path cannot be empty.",
                        nameof(directoryPath));
                }

                // Creates any missing parent folders and does nothing if the directory already
                // exists.
                Directory.CreateDirectory(this.directoryPath);

                // Several threads can read and write here: callers rent buffers, and both callers
                // and the worker return them.
                freeBuffers = Channel.CreateBounded<FrameBuffer>(
                    new BoundedChannelOptions(bufferCount)
                    {
                        SingleReader = false,
                        SingleWriter = false,
                        FullMode = BoundedChannelFullMode.Wait,
                    });

                readyBuffers = Channel.CreateBounded<FrameBuffer>(
                    new BoundedChannelOptions(bufferCount)
                    {
                        SingleReader = true,
                        SingleWriter = false,
                        FullMode = BoundedChannelFullMode.Wait,
                    });

                allBuffers = new List<FrameBuffer>(bufferCount);

                // Allocates the whole pool up front so no frame memory is allocated while saving.
                for (int index = 0; index < bufferCount; index++)
                {
                    var frameBuffer = new FrameBuffer(format);
                    allBuffers.Add(frameBuffer);

                    if (!freeBuffers.Writer.TryWrite(frameBuffer))
                    {
                        throw new InvalidOperationException(
                            "Failed to initialize free frame buffer queue.");
                    }
                }

                // The worker starts at once and waits on the ready channel until frames arrive or
                // the channel is completed.
                workerTask = Task.Run(ProcessReadyBuffersAsync);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Blocks while every buffer is busy and returns once the copy is queued; the worker writes
        /// the PNG later. Returns silently if the saver is or becomes disposed, throws the worker's
        /// exception if it failed, and throws InvalidOperationException after completion has begun.
        /// </summary>
        public void SaveFrame(RawImage image, int frameNumber)
        {
            if (!TryEnterPublicMethod())
            {
                return;
            }

            try
            {
                ThrowIfBackgroundFailed();
                ThrowIfCompleting();

                if (image == null)
                {
                    throw new ArgumentNullException(nameof(image));
                }

                // With sequential numbering the given number is stored but not used for the file
                // name, so any value is accepted.
                if (!useSequentialFileNumbering && frameNumber < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(frameNumber));
                }

                ValidateImage(image);

                // Null means the wait was cancelled by disposal.
                FrameBuffer frameBuffer = RentBuffer();

                if (frameBuffer == null)
                {
                    return;
                }

                // Ensures the buffer goes back to the free channel on every early return or
                // exception, so the pool does not shrink.
                bool bufferTransferred = false;

                try
                {
                    // Checks state again because the saver may have failed, started completing or
                    // been disposed while this call waited for a buffer.
                    if (!CanAcceptFrameAfterWait())
                    {
                        return;
                    }

                    CopyImage(image, frameBuffer.Image);
                    frameBuffer.FrameNumber = frameNumber;

                    if (!PublishBuffer(frameBuffer))
                    {
                        return;
                    }

                    bufferTransferred = true;
                }
                finally
                {
                    if (!bufferTransferred)
                    {
                        ReturnBuffer(frameBuffer);
                    }
                }

                // Reports a worker failure that happened during this call instead of waiting for
                // the next one.
                ThrowIfBackgroundFailed();
            }
            finally
            {
                ExitPublicMethod();
            }
        }

        /// <summary>
        /// Stops accepting frames and waits until every published frame is written. Repeated calls
        /// do not complete the channel again and all await the same worker. If the worker failed,
        /// awaiting it rethrows its exception.
        /// </summary>
        public async Task CompleteAsync()
        {
            if (!TryEnterPublicMethod())
            {
                return;
            }

            try
            {
                // Setting the flag and completing the channel under one lock means a SaveFrame
                // that has not yet written its buffer either sees isCompleting or gets
                // ChannelClosedException, which PublishBuffer turns into the same
                // InvalidOperationException.
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    if (!isCompleting)
                    {
                        isCompleting = true;
                        readyBuffers.Writer.TryComplete(null);
                    }
                }

                await workerTask.ConfigureAwait(false);
                ThrowIfBackgroundFailed();
            }
            finally
            {
                ExitPublicMethod();
            }
        }

        /// <summary>
        /// Returns false once the base class reports disposal, so the public method does nothing;
        /// otherwise the count must be lowered again by ExitPublicMethod in a finally block.
        /// </summary>
        private bool TryEnterPublicMethod()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return false;
                }

                activePublicMethodCount++;
                return true;
            }
        }

        private void ExitPublicMethod()
        {
            lock (InternalDisposeLockObject)
            {
                activePublicMethodCount--;

                // Wakes WaitForPublicMethodsToFinish, which rechecks the count in its loop.
                if (activePublicMethodCount == 0)
                {
                    Monitor.PulseAll(InternalDisposeLockObject);
                }
            }
        }

        /// <summary>
        /// Takes a free buffer without waiting when one is available; otherwise blocks the calling
        /// thread on the asynchronous read until a buffer comes back or cts is cancelled.
        /// </summary>
        private FrameBuffer RentBuffer()
        {
            if (freeBuffers.Reader.TryRead(out FrameBuffer frameBuffer))
            {
                return frameBuffer;
            }

            try
            {
                return freeBuffers.Reader.ReadAsync(cts.Token).AsTask().GetAwaiter().GetResult();
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from a worker failure or from Dispose. The worker's exception
                // is checked first so the caller sees the real cause, and disposal yields null for
                // a silent return.
                ExceptionDispatchInfo exceptionInfo = GetBackgroundException();

                if (exceptionInfo != null)
                {
                    exceptionInfo.Throw();
                }

                if (IsDisposed)
                {
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Same pattern as RentBuffer: a quick write if the ready channel has room, otherwise a
        /// blocking write that cancellation can interrupt. Returns false only when the saver has
        /// been disposed.
        /// </summary>
        private bool PublishBuffer(FrameBuffer frameBuffer)
        {
            if (readyBuffers.Writer.TryWrite(frameBuffer))
            {
                return true;
            }

            try
            {
                readyBuffers.Writer.WriteAsync(frameBuffer, cts.Token).AsTask().GetAwaiter().GetResult();
                return true;
            }
            catch (OperationCanceledException)
            {
                ExceptionDispatchInfo exceptionInfo = GetBackgroundException();

                if (exceptionInfo != null)
                {
                    exceptionInfo.Throw();
                }

                if (IsDisposed)
                {
                    return false;
                }

                throw;
            }
            catch (ChannelClosedException)
            {
                // The channel closes when completion starts or the worker fails; a failure is
                // reported first, and otherwise the closed channel means completion has begun.
                ExceptionDispatchInfo exceptionInfo = GetBackgroundException();

                if (exceptionInfo != null)
                {
                    exceptionInfo.Throw();
                }

                if (IsDisposed)
                {
                    return false;
                }

                throw new InvalidOperationException(
                    "Cannot accept new frames after completion has started.");
            }
        }

        /// <summary>
        /// Does not wait; the free channel's capacity equals the pool size, so there is room for
        /// any buffer taken from it.
        /// </summary>
        private void ReturnBuffer(FrameBuffer frameBuffer)
        {
            if (!freeBuffers.Writer.TryWrite(frameBuffer))
            {
                throw new InvalidOperationException(
                    "Failed to return frame buffer to free queue.");
            }
        }

        /// <summary>
        /// Frames must match the configured width and height exactly and be one BGRA plane; a
        /// stride larger than rowSize is allowed, so padded source rows are accepted.
        /// </summary>
        private void ValidateImage(RawImage image)
        {
            if (image.Format.PixelFormat != PixelFormat.BGRA)
            {
                throw new ArgumentException(
                    "Image pixel format must be BGRA.",
                    nameof(image));
            }

            if (image.Format.Width != format.Width)
            {
                throw new ArgumentException(
                    "Image width does not match saver format.",
                    nameof(image));
            }

            if (image.Format.Height != format.Height)
            {
                throw new ArgumentException(
                    "Image height does not match saver format.",
                    nameof(image));
            }

            if (image.Data.Count != 1)
            {
                throw new ArgumentException(
                    "Image must contain exactly one data plane.",
                    nameof(image));
            }

            if (image.Stride.Count != 1)
            {
                throw new ArgumentException(
                    "Image must contain exactly one stride value.",
                    nameof(image));
            }

            if (image.Stride[0] < rowSize)
            {
                throw new ArgumentException(
                    "Image stride is less than the required row size.",
                    nameof(image));
            }
        }

        /// <summary>
        /// Reads all three flags under one lock so they describe the same moment, then acts on them
        /// outside it, putting a worker failure ahead of disposal and completion.
        /// </summary>
        private bool CanAcceptFrameAfterWait()
        {
            ExceptionDispatchInfo exceptionInfo;
            bool disposed;
            bool completing;

            lock (InternalDisposeLockObject)
            {
                exceptionInfo = backgroundException;
                disposed = IsDisposed;
                completing = isCompleting;
            }

            if (exceptionInfo != null)
            {
                exceptionInfo.Throw();
            }

            if (disposed)
            {
                return false;
            }

            if (completing)
            {
                throw new InvalidOperationException(
                    "Cannot accept new frames after completion has started.");
            }

            return true;
        }

        /// <summary>
        /// Copies a region rowSize bytes wide and format.Height rows tall; passing each image's own
        /// stride lets source and destination have different row pitches.
        /// </summary>
        private unsafe void CopyImage(RawImage source, UnmanagedRawImage destination)
        {
            using MemoryHandle sourceHandle = source.Data[0].Pin();
            using MemoryHandle destinationHandle = destination.Data[0].Pin();

            RawImage.CopyRegion(
                (byte*)sourceHandle.Pointer,
                source.Stride[0],
                (byte*)destinationHandle.Pointer,
                destination.Stride[0],
                rowSize,
                format.Height);
        }

        /// <summary>
        /// Drains every buffer already queued, then waits for more. WaitToReadAsync returns false
        /// only once the channel is completed and empty, so frames published before completion are
        /// still saved.
        /// </summary>
        private async Task ProcessReadyBuffersAsync()
        {
            try
            {
                while (true)
                {
                    while (readyBuffers.Reader.TryRead(out FrameBuffer frameBuffer))
                    {
                        FrameBuffer bufferToReturn = ProcessBuffer(frameBuffer);

                        if (bufferToReturn != null)
                        {
                            ReturnBuffer(bufferToReturn);
                        }
                    }

                    if (!await readyBuffers.Reader.WaitToReadAsync().ConfigureAwait(false))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Records the error, closes the ready channel and cancels waiting producers, then
                // rethrows so the task ends failed and an awaiting CompleteAsync receives the
                // exception.
                SetBackgroundException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the buffer that may go back to the free pool, or null. A skipped duplicate goes
        /// back at once. With filtering, frames A, A, B give: A saved and kept (null returned), the
        /// second A returned as a duplicate, then B saved and kept while A is returned.
        /// </summary>
        private FrameBuffer ProcessBuffer(FrameBuffer frameBuffer)
        {
            if (ShouldSkipDuplicateFrame(frameBuffer))
            {
                return frameBuffer;
            }

            int outputFrameNumber = GetOutputFrameNumber(frameBuffer);
            SaveBuffer(frameBuffer, outputFrameNumber);

            if (useSequentialFileNumbering)
            {
                // Incremented after the save, so a save that throws does not advance the number.
                nextSequentialFileNumber++;
            }

            if (!filterDuplicateFrames)
            {
                return frameBuffer;
            }

            FrameBuffer bufferToReturn = lastSavedFrameBuffer;
            lastSavedFrameBuffer = frameBuffer;
            return bufferToReturn;
        }

        private bool ShouldSkipDuplicateFrame(FrameBuffer frameBuffer)
        {
            if (!filterDuplicateFrames)
            {
                return false;
            }

            if (lastSavedFrameBuffer == null)
            {
                return false;
            }

            return AreImagesIdentical(frameBuffer.Image, lastSavedFrameBuffer.Image);
        }

        private int GetOutputFrameNumber(FrameBuffer frameBuffer)
        {
            // Sequential files are numbered 0, 1, 2 and so on, whatever frame numbers the caller
            // passed.
            if (useSequentialFileNumbering)
            {
                return nextSequentialFileNumber;
            }

            return frameBuffer.FrameNumber;
        }

        /// <summary>
        /// Compares frameSize bytes as 8-byte words, then one trailing 4-byte pixel if needed.
        /// Because frameSize is a multiple of four, the remainder is 0 or 4: width 3 and height 1
        /// give 12 bytes, which is one word plus one uint.
        /// </summary>
        private unsafe bool AreImagesIdentical(
            RawImage first,
            RawImage second)
        {
            using MemoryHandle firstHandle = first.Data[0].Pin();
            using MemoryHandle secondHandle = second.Data[0].Pin();

            ulong* firstPointer = (ulong*)firstHandle.Pointer;
            ulong* secondPointer = (ulong*)secondHandle.Pointer;
            int qwords = frameSize / sizeof(ulong);

            for (int index = 0; index < qwords; index++)
            {
                if (firstPointer[index] != secondPointer[index])
                {
                    return false;
                }
            }

            if (frameSize - qwords * sizeof(ulong) == sizeof(uint))
            {
                uint* fp = (uint*)(firstPointer + qwords);
                uint* sp = (uint*)(secondPointer + qwords);
                if (*fp != *sp)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Frame 42 becomes frame_00000042.png, so names sort in frame order up to 99,999,999. The
        /// Bitmap wraps the pinned buffer memory, and GDI+ 32bppArgb stores bytes as B, G, R, A,
        /// matching the buffer. Using declarations dispose in reverse order, so the pin outlives
        /// the bitmap.
        /// </summary>
        private unsafe void SaveBuffer(FrameBuffer frameBuffer, int frameNumber)
        {
            string fileName = Path.Combine(
                directoryPath,
                $"frame_{frameNumber:D8}.png");

            using MemoryHandle memoryHandle = frameBuffer.Image.Data[0].Pin();

            using Bitmap bitmap = new Bitmap(
                format.Width,
                format.Height,
                frameBuffer.Image.Stride[0],
                System.Drawing.Imaging.PixelFormat.Format32bppArgb,
                (IntPtr)memoryHandle.Pointer);

            bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Only the first call records and acts. Cancelling cts wakes producers blocked in
        /// RentBuffer or PublishBuffer, and completing the ready channel with the error makes
        /// further writes fail.
        /// </summary>
        private void SetBackgroundException(Exception ex)
        {
            lock (InternalDisposeLockObject)
            {
                if (backgroundException != null)
                {
                    return;
                }

                backgroundException = ExceptionDispatchInfo.Capture(ex);
            }

            readyBuffers.Writer.TryComplete(ex);
            cts.Cancel();
        }

        private void ThrowIfBackgroundFailed()
        {
            ExceptionDispatchInfo exceptionInfo = GetBackgroundException();

            if (exceptionInfo != null)
            {
                exceptionInfo.Throw();
            }
        }

        private void ThrowIfCompleting()
        {
            lock (InternalDisposeLockObject)
            {
                if (isCompleting)
                {
                    throw new InvalidOperationException(
                        "Cannot accept new frames after completion has started.");
                }
            }
        }

        private ExceptionDispatchInfo GetBackgroundException()
        {
            lock (InternalDisposeLockObject)
            {
                return backgroundException;
            }
        }

        /// <summary>
        /// Builds a path under the temp folder whose last segment joins a millisecond timestamp
        /// with a 32-hex-digit GUID, so savers started in the same millisecond still get separate
        /// folders.
        /// </summary>
        private static string CreateDefaultDirectoryPath()
        {
            string tempDirectory = Path.Combine(
                Path.GetTempPath(),
                "Skrinshoter",
                "Frames");
            string sessionDirectoryName =
                DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") +
                "_" +
                Guid.NewGuid().ToString("N");

            return Path.Combine(tempDirectory, sessionDirectoryName);
        }

        /// <summary>
        /// Loops because Monitor.Wait can return before the count reaches zero; ExitPublicMethod
        /// pulses when it drops to zero.
        /// </summary>
        private void WaitForPublicMethodsToFinish()
        {
            lock (InternalDisposeLockObject)
            {
                while (activePublicMethodCount != 0)
                {
                    Monitor.Wait(InternalDisposeLockObject);
                }
            }
        }

        /// <summary>
        /// Shuts down in an order that keeps buffers alive while anything may use them. It stops
        /// accepting frames, wakes blocked producers and lets the worker drain what was published.
        /// Then it waits for in-flight calls and frees cts and the buffers. Worker errors are
        /// swallowed here, and with disposing false nothing is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            lock (InternalDisposeLockObject)
            {
                if (!isCompleting)
                {
                    isCompleting = true;
                    readyBuffers?.Writer.TryComplete(null);
                }
            }

            // Releases producers blocked on a buffer or on room in the ready channel; the worker
            // does not use cts, so it still saves queued frames.
            cts.Cancel();

            try
            {
                workerTask?.GetAwaiter().GetResult();
            }
            catch
            {
            }

            // Must come after the worker wait and before freeing buffers, because a SaveFrame may
            // still be copying into one.
            WaitForPublicMethodsToFinish();

            cts.Dispose();

            if (allBuffers == null)
            {
                return;
            }

            foreach (FrameBuffer frameBuffer in allBuffers)
            {
                frameBuffer.Dispose();
            }
        }

        /// <summary>
        /// Pairs an unmanaged image with the caller's frame number; the saver's allBuffers list
        /// disposes it.
        /// </summary>
        private sealed class FrameBuffer : IDisposable
        {
            public UnmanagedRawImage Image { get; }
            public int FrameNumber { get; set; }

            public FrameBuffer(
                ImageFormat format)
            {
                Image = new UnmanagedRawImage(format);
            }

            public void Dispose()
            {
                Image.Dispose();
            }
        }
    }
}
