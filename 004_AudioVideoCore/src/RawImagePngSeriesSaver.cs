/*
 * Writes a series of same-sized BGRA frames to numbered PNG files on a background task. SaveFrame
 * copies each frame into a buffer rented from a fixed pool (freeBuffers) and queues it on
 * readyBuffers. A single worker loop drains that queue, encodes each buffer to disk and returns it
 * to the pool, so producers block only while every buffer is in use. CompleteAsync and Dispose
 * close the ready queue so the worker finishes the queued frames and exits. The first worker
 * failure is recorded, wakes waiting producers and is rethrown to later callers, and a count of
 * in-flight public calls lets Dispose wait before freeing buffers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common;
using Drawing = System.Drawing;
using Imaging = System.Drawing.Imaging;

namespace AudioVideoCore {
    public class RawImagePngSeriesSaver : SafeDisposable {
        public string DirectoryPath => directoryPath;

        /// <summary>
        /// Pairs a pixel buffer with the caller's frame number; instances are created once in the
        /// constructor and move between the two queues until Dispose.
        /// </summary>
        private sealed class FrameBuffer : IDisposable {
            public UnmanagedRawImage Image { get; }
            public int FrameNumber { get; set; }

            public FrameBuffer(ImageFormat format) {
                Image = new UnmanagedRawImage(format);
            }

            public void Dispose() {
                Image.Dispose();
            }
        }

        /// <summary>
        /// Cancelled by a worker failure or by Dispose to wake producers blocked in RentBuffer or
        /// PublishBuffer; the worker's own read loop does not use it.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        private readonly ImageFormat format;
        /// <summary>
        /// Bytes per BGRA row at 4 bytes per pixel; for a 1920 by 1080 format this is 7680, and
        /// frameSize is 7680 times 1080 = 8294400.
        /// </summary>
        private readonly int rowSize;
        private readonly int frameSize;
        private readonly string directoryPath;
        private readonly bool filterDuplicateFrames;
        private readonly bool useSequentialFileNumbering;
        /// <summary>
        /// Pool of idle buffers: many producers rent from it, and both producers and the worker
        /// return buffers to it.
        /// </summary>
        private readonly Channel<FrameBuffer> freeBuffers;
        /// <summary>
        /// Filled buffers waiting to be saved; the worker is its only reader.
        /// </summary>
        private readonly Channel<FrameBuffer> readyBuffers;
        /// <summary>
        /// Every buffer created, kept so Dispose can free those held by neither queue, such as the
        /// last saved frame when duplicate filtering is on.
        /// </summary>
        private readonly List<FrameBuffer> allBuffers;
        private readonly Task workerTask;
        /// <summary>
        /// Holds only the first worker failure; read and written under InternalDisposeLockObject.
        /// </summary>
        private ExceptionDispatchInfo? backgroundException;
        /// <summary>
        /// Set by CompleteAsync or Dispose; once true, new frames are refused.
        /// </summary>
        private bool isCompleting;
        private int activePublicMethodCount;
        /// <summary>
        /// Used only by the worker: with duplicate filtering, the most recently saved buffer is
        /// kept out of the pool so the next frame can be compared with it.
        /// </summary>
        private FrameBuffer? lastSavedFrameBuffer;
        /// <summary>
        /// Used only by the worker; it advances only when a file is written, so skipped duplicates
        /// leave no gaps in the numbering.
        /// </summary>
        private int nextSequentialFileNumber;

        public RawImagePngSeriesSaver(ImageFormat format, int bufferCount = 8, string? directoryPath = null, bool filterDuplicateFrames = false, bool useSequentialFileNumbering = false) {
            if (format == null) {
                throw new ArgumentNullException(nameof(format));
            }

            if (format.PixelFormat != PixelFormat.BGRA) {
                throw new ArgumentException("Only BGRA pixel format is supported.", nameof(format));
            }

            if (bufferCount <= 0) {
                throw new ArgumentOutOfRangeException(nameof(bufferCount));
            }

            // While filtering, the last saved buffer is withheld from the pool, so with a single
            // buffer the next RentBuffer would wait forever.
            if (filterDuplicateFrames && (bufferCount < 2)) {
                throw new ArgumentOutOfRangeException(nameof(bufferCount), "At least two buffers are required when duplicate filtering is enabled.");
            }

            try {
                this.format = format;
                rowSize = format.Width * 4;
                frameSize = rowSize * format.Height;
                // Null selects a fresh folder under the temp path; only an explicit empty string
                // reaches the length check below.
                this.directoryPath = directoryPath ?? CreateDefaultDirectoryPath();
                this.filterDuplicateFrames = filterDuplicateFrames;
                this.useSequentialFileNumbering = useSequentialFileNumbering;

                if (this.directoryPath.Length == 0) {
                    throw new ArgumentException("Directory path cannot be empty.", nameof(directoryPath));
                }

                Directory.CreateDirectory(this.directoryPath);

                // The free queue's capacity equals bufferCount, so the startup TryWrite calls and
                // every later return can always fit.
                freeBuffers = Channel.CreateBounded<FrameBuffer>(new BoundedChannelOptions(bufferCount) {
                    SingleReader = false,
                    SingleWriter = false,
                    FullMode = BoundedChannelFullMode.Wait
                });

                // The ready queue has the same bound as the pool, so TryWrite in PublishBuffer can
                // fail only after the queue has been completed.
                readyBuffers = Channel.CreateBounded<FrameBuffer>(new BoundedChannelOptions(bufferCount) {
                    SingleReader = true,
                    SingleWriter = false,
                    FullMode = BoundedChannelFullMode.Wait
                });

                allBuffers = new List<FrameBuffer>(bufferCount);

                for (var i = 0; i < bufferCount; i++) {
                    var buffer = new FrameBuffer(format);
                    allBuffers.Add(buffer);

                    if (!freeBuffers.Writer.TryWrite(buffer)) {
                        throw new InvalidOperationException("Failed to initialize free frame buffer queue.");
                    }
                }

                // The worker starts only after the pool is full, and it runs until the ready queue
                // is completed and drained.
                workerTask = Task.Run(ProcessReadyBuffersAsync);
            } catch {
                // Disposes the partly built object before rethrowing; Dispose(bool) uses
                // null-conditional checks for the fields an early failure leaves unset.
                base.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Copies the frame into a pooled buffer and queues it, returning before the PNG is
        /// written, so the caller may reuse image once this returns. It blocks while every buffer
        /// is busy. It returns without saving once the saver is disposed, and it throws after
        /// completion has started or when the worker has failed.
        /// </summary>
        public void SaveFrame(RawImage image, int frameNumber) {
            if (!TryEnterPublicMethod()) {
                return;
            }

            try {
                ThrowIfBackgroundFailed();
                ThrowIfCompleting();

                if (image == null) {
                    throw new ArgumentNullException(nameof(image));
                }

                // Under sequential numbering frameNumber is not used for the file name, so
                // negative values are allowed only in that mode.
                if (!useSequentialFileNumbering && (frameNumber < 0)) {
                    throw new ArgumentOutOfRangeException(nameof(frameNumber));
                }

                ValidateImage(image);

                // May block; null means the saver was disposed during the wait.
                var buffer = RentBuffer();

                if (buffer == null) {
                    return;
                }

                // Sends the buffer back to the pool on every path that does not hand it to the
                // worker, including an exception thrown while copying.
                var published = false;

                try {
                    // State can change while RentBuffer waits, so the failure, disposal and
                    // completion checks are repeated here.
                    if (!CanAcceptFrameAfterWait()) {
                        return;
                    }

                    CopyImage(image, buffer.Image);
                    buffer.FrameNumber = frameNumber;

                    if (!PublishBuffer(buffer)) {
                        return;
                    }

                    published = true;
                } finally {
                    if (!published) {
                        ReturnBuffer(buffer);
                    }
                }

                // Surfaces a worker failure that happened while this frame was being queued.
                ThrowIfBackgroundFailed();
            } finally {
                ExitPublicMethod();
            }
        }

        /// <summary>
        /// Stops intake and waits until the worker has written every queued frame. Repeated calls
        /// await the same worker task, and a worker exception surfaces from the await. Does nothing
        /// once the saver is disposed.
        /// </summary>
        public async Task CompleteAsync() {
            if (!TryEnterPublicMethod()) {
                return;
            }

            try {
                lock (InternalDisposeLockObject) {
                    if (IsDisposed) {
                        return;
                    }

                    if (!isCompleting) {
                        isCompleting = true;
                        // Completing the writer lets the worker exit after draining the queue;
                        // later SaveFrame calls then fail in ThrowIfCompleting or PublishBuffer.
                        readyBuffers.Writer.TryComplete();
                    }
                }

                await workerTask.ConfigureAwait(false);
                ThrowIfBackgroundFailed();
            } finally {
                ExitPublicMethod();
            }
        }
        /// <summary>
        /// Counts a public call in progress under the dispose lock and refuses entry once
        /// IsDisposed is set; every successful entry is paired with ExitPublicMethod in a finally
        /// block.
        /// </summary>
        bool TryEnterPublicMethod() {
            lock (InternalDisposeLockObject) {
                if (IsDisposed) {
                    return false;
                }

                activePublicMethodCount++;

                return true;
            }
        }

        void ExitPublicMethod() {
            lock (InternalDisposeLockObject) {
                activePublicMethodCount--;

                if (activePublicMethodCount == 0) {
                    // Wakes Dispose, which waits in WaitForPublicMethodsToFinish for the count to
                    // reach zero.
                    Monitor.PulseAll(InternalDisposeLockObject);
                }
            }
        }

        /// <summary>
        /// Takes an idle buffer at once if one exists; otherwise it blocks the calling thread on
        /// the async read. A cancellation caused by a worker failure is rethrown as the original
        /// exception, one caused by disposal is reported as null, and any other cancellation
        /// propagates.
        /// </summary>
        private FrameBuffer? RentBuffer() {
            if (freeBuffers.Reader.TryRead(out var buffer)) {
                return buffer;
            }

            try {
                return freeBuffers.Reader.ReadAsync(cts.Token).AsTask().GetAwaiter().GetResult();
            } catch (OperationCanceledException) {
                var ex = GetBackgroundException();

                if (ex != null) {
                    ex.Throw();
                }

                if (IsDisposed) {
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// The ready queue's bound equals the pool size, so TryWrite fails only after the queue is
        /// completed. The WriteAsync fallback then turns the resulting ChannelClosedException into
        /// the worker's exception, a false result after disposal, or an error about completion.
        /// </summary>
        private bool PublishBuffer(FrameBuffer frameBuffer) {
            if (readyBuffers.Writer.TryWrite(frameBuffer)) {
                return true;
            }

            try {
                readyBuffers.Writer.WriteAsync(frameBuffer, cts.Token).AsTask().GetAwaiter().GetResult();
                return true;
            } catch (OperationCanceledException) {
                var ex = GetBackgroundException();

                if (ex != null) {
                    ex.Throw();
                }

                if (IsDisposed) {
                    return false;
                }

                throw;
            } catch (ChannelClosedException) {
                var ex = GetBackgroundException();

                if (ex != null) {
                    ex.Throw();
                }

                if (IsDisposed) {
                    return false;
                }

                throw new InvalidOperationException("Cannot accept new frames after completion has started.");
            }
        }

        /// <summary>
        /// Uses TryWrite because the free queue's capacity equals the pool size, so it cannot be
        /// full while this buffer is outside it.
        /// </summary>
        private void ReturnBuffer(FrameBuffer frameBuffer) {
            if (!freeBuffers.Writer.TryWrite(frameBuffer)) {
                throw new InvalidOperationException("Failed to return frame buffer to free queue.");
            }
        }

        /// <summary>
        /// Checks only the source layout against the saver's format; a stride wider than rowSize is
        /// accepted because CopyImage passes each image's own stride.
        /// </summary>
        private void ValidateImage(RawImage image) {
            if (image.Format.PixelFormat != PixelFormat.BGRA) {
                throw new ArgumentException("Image pixel format must be BGRA.", nameof(image));
            }

            if (image.Format.Width != format.Width) {
                throw new ArgumentException("Image width does not match saver format.", nameof(image));
            }

            if (image.Format.Height != format.Height) {
                throw new ArgumentException("Image height does not match saver format.", nameof(image));
            }

            if (image.Data.Count != 1) {
                throw new ArgumentException("Image must contain exactly one data plane.", nameof(image));
            }

            if (image.Stride.Count != 1) {
                throw new ArgumentException("Image must contain exactly one stride value.", nameof(image));
            }

            if (image.Stride[0] < rowSize) {
                throw new ArgumentException("Image stride is less than the required row size.", nameof(image));
            }
        }

        /// <summary>
        /// Takes a snapshot of all three flags under one lock, then acts outside it: a failure
        /// takes precedence, then disposal (a silent false), then completion.
        /// </summary>
        private bool CanAcceptFrameAfterWait() {
            ExceptionDispatchInfo? currentBackgroundException;
            bool currentIsDisposed;
            bool currentIsCompleting;

            lock (InternalDisposeLockObject) {
                currentBackgroundException = backgroundException;
                currentIsDisposed = IsDisposed;
                currentIsCompleting = isCompleting;
            }

            if (currentBackgroundException != null) {
                currentBackgroundException.Throw();
            }

            if (currentIsDisposed) {
                return false;
            }

            if (currentIsCompleting) {
                throw new InvalidOperationException("Cannot accept new frames after completion has started.");
            }

            return true;
        }

        /// <summary>
        /// CopyRegion gets rowSize as the row width and each image's own stride. The pooled
        /// destination's stride is width times 4, equal to rowSize, so its rows are packed with no
        /// padding, which lets AreImagesIdentical compare frameSize contiguous bytes.
        /// </summary>
        private unsafe void CopyImage(RawImage source, UnmanagedRawImage destination) {
            using var srcHandle = source.Data[0].Pin();
            using var dstHandle = destination.Data[0].Pin();

            RawImage.CopyRegion(
                (byte*)srcHandle.Pointer,
                source.Stride[0],
                (byte*)dstHandle.Pointer,
                destination.Stride[0],
                rowSize,
                format.Height
            );
        }

        /// <summary>
        /// Drains every available buffer, then waits for more. WaitToReadAsync returns false only
        /// after the writer is completed and the queue is empty, which ends the loop, so frames
        /// still queued at completion are saved.
        /// </summary>
        private async Task ProcessReadyBuffersAsync() {
            try {
                while (true) {
                    while (readyBuffers.Reader.TryRead(out var frameBuffer)) {
                        var bufferToReturn = ProcessBuffer(frameBuffer);

                        if (bufferToReturn == null) {
                            continue;
                        }

                        ReturnBuffer(bufferToReturn);
                    }

                    if (await readyBuffers.Reader.WaitToReadAsync().ConfigureAwait(false)) {
                        continue;
                    }

                    break;
                }
            } catch (Exception ex) {
                // Records the failure and wakes blocked producers before the task faults, so
                // CompleteAsync and SaveFrame report the same exception.
                SetBackgroundException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the buffer to put back in the pool, or null when none should go back. A skipped
        /// duplicate is returned, and so is a saved buffer when filtering is off. With filtering
        /// on, the new buffer becomes the reference frame and the previous reference is released
        /// instead; that is null after the first save.
        /// </summary>
        private FrameBuffer? ProcessBuffer(FrameBuffer frameBuffer) {
            if (ShouldSkipDuplicateFrame(frameBuffer)) {
                return frameBuffer;
            }

            var outputFrameNumber = GetOutputFrameNumber(frameBuffer);

            SaveBuffer(frameBuffer, outputFrameNumber);

            if (useSequentialFileNumbering) {
                nextSequentialFileNumber++;
            }

            if (!filterDuplicateFrames) {
                return frameBuffer;
            }

            var previousFrameBuffer = lastSavedFrameBuffer;
            lastSavedFrameBuffer = frameBuffer;

            return previousFrameBuffer;
        }

        /// <summary>
        /// The first frame is never a duplicate because there is no reference yet; frames are
        /// compared with the last saved frame, not the last received one.
        /// </summary>
        private bool ShouldSkipDuplicateFrame(FrameBuffer frameBuffer) {
            if (!filterDuplicateFrames) {
                return false;
            }

            if (lastSavedFrameBuffer == null) {
                return false;
            }

            return AreImagesIdentical(frameBuffer.Image, lastSavedFrameBuffer.Image);
        }

        private int GetOutputFrameNumber(FrameBuffer frameBuffer) {
            if (useSequentialFileNumbering) {
                return nextSequentialFileNumber;
            }

            return frameBuffer.FrameNumber;
        }

        /// <summary>
        /// Compares frameSize bytes eight at a time. frameSize is width times height times 4, so
        /// the remainder after whole 8-byte words is 0 or 4. For example, a 3 by 1 frame has a
        /// frameSize of 12, so one 8-byte word is compared and the last 4 bytes are checked as a
        /// uint.
        /// </summary>
        private unsafe bool AreImagesIdentical(RawImage first, RawImage second) {
            using var firstHandle = first.Data[0].Pin();
            using var secondHandle = second.Data[0].Pin();

            var firstPointer = (ulong*)firstHandle.Pointer;
            var secondPointer = (ulong*)secondHandle.Pointer;
            var fullDwordCount = frameSize / 8;

            for (var i = 0; i < fullDwordCount; i++) {
                if (firstPointer[i] != secondPointer[i]) {
                    return false;
                }
            }

            var remainingBytes = frameSize - (fullDwordCount * 8);

            if (remainingBytes == 4) {
                var firstTail = (uint*)(firstPointer + fullDwordCount);
                var secondTail = (uint*)(secondPointer + fullDwordCount);

                if (*firstTail != *secondTail) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Wraps the pinned buffer in a GDI+ bitmap without copying and encodes it as PNG;
        /// Format32bppArgb lays out bytes as B, G, R, A, which matches BGRA. The pin is declared
        /// first so it outlives the bitmap. Names use eight zero-padded digits, so frame 42 is
        /// written as frame_00000042.png.
        /// </summary>
        private unsafe void SaveBuffer(FrameBuffer frameBuffer, int frameNumber) {
            var filePath = Path.Combine(directoryPath, $"frame_{frameNumber:D8}.png");
            using var dataHandle = frameBuffer.Image.Data[0].Pin();

            using var bitmap = new Drawing.Bitmap(
                format.Width,
                format.Height,
                frameBuffer.Image.Stride[0],
                Imaging.PixelFormat.Format32bppArgb,
                (IntPtr)dataHandle.Pointer
            );

            bitmap.Save(filePath, Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Keeps only the first failure; later calls return before completing the queue or
        /// cancelling again.
        /// </summary>
        private void SetBackgroundException(Exception ex) {
            lock (InternalDisposeLockObject) {
                if (backgroundException != null) {
                    return;
                }

                backgroundException = ExceptionDispatchInfo.Capture(ex);
            }

            // Completing the queue with the exception and cancelling cts wake producers blocked in
            // PublishBuffer or RentBuffer, which then rethrow the recorded exception.
            readyBuffers.Writer.TryComplete(ex);
            cts.Cancel();
        }

        private void ThrowIfBackgroundFailed() {
            var ex = GetBackgroundException();

            if (ex != null) {
                ex.Throw();
            }
        }

        private void ThrowIfCompleting() {
            lock (InternalDisposeLockObject) {
                if (isCompleting) {
                    throw new InvalidOperationException("Cannot accept new frames after completion has started.");
                }
            }
        }

        private ExceptionDispatchInfo? GetBackgroundException() {
            lock (InternalDisposeLockObject) {
                return backgroundException;
            }
        }

        /// <summary>
        /// Builds a path under the temp folder's RawImagePngSeriesSaver directory, named from the
        /// local time to the millisecond plus a 32-hex-digit GUID; the GUID keeps apart two savers
        /// created in the same millisecond.
        /// </summary>
        private static string CreateDefaultDirectoryPath() {
            var rootPath = Path.Combine(Path.GetTempPath(), nameof(RawImagePngSeriesSaver));
            var folderName = $"{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}";

            return Path.Combine(rootPath, folderName);
        }

        /// <summary>
        /// Blocks until ExitPublicMethod drops the in-flight count to zero; Monitor.Wait releases
        /// the lock while waiting.
        /// </summary>
        private void WaitForPublicMethodsToFinish() {
            lock (InternalDisposeLockObject) {
                while (activePublicMethodCount != 0) {
                    Monitor.Wait(InternalDisposeLockObject);
                }
            }
        }

        /// <summary>
        /// Order matters: close the ready queue, cancel waiting producers, let the worker finish
        /// the frames already queued, wait for public calls to leave, then free cts and every
        /// buffer. Freeing buffers any earlier could leave the worker or a caller's copy using
        /// released memory.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!disposing) {
                return;
            }

            lock (InternalDisposeLockObject) {
                if (!isCompleting) {
                    isCompleting = true;
                    readyBuffers?.Writer.TryComplete();
                }
            }

            cts.Cancel();

            try {
                // Worker exceptions are ignored here because they have already been recorded for
                // public callers.
                workerTask?.GetAwaiter().GetResult();
            } catch {
            }

            WaitForPublicMethodsToFinish();
            cts.Dispose();

            if (allBuffers == null) {
                return;
            }

            foreach (var frameBuffer in allBuffers) {
                frameBuffer.Dispose();
            }
        }
    }
}
