/*
 * Captures a rectangle of one monitor through DXGI desktop duplication on a dedicated
 * high-priority background thread and publishes BGRA frames through a one-slot bounded channel
 * that consumers read via Frames. The constructor validates its arguments, derives the timing
 * constants, starts the thread and then creates the capture objects. The duplication object is
 * either ready at once or comes from a task that keeps retrying while access is denied. Each frame
 * is read from a mapped staging texture, optionally drawn over with the mouse pointer, and
 * timestamped in microseconds. Disposal cancels the shared token, joins the thread and waits for
 * any pending duplication task before the base class disposes.
 */
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using VideoModuleContract;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using static Windows.Win32.PInvoke;

#nullable enable

namespace ScreenCaptureDda
{
    public partial class VideoCapturerDda : BaseCapturerDda, IVideoCapturer
    {
        /// <summary>
        /// At 30 fps one frame lasts 33333.33 of these units.
        /// </summary>
        private const int FrameTimeBase = 1000000; // use microsecnds precision for timestamps

        // timing
        private readonly int frameRate;
        private readonly StoppableStopwatch stopwatch;
        /// <summary>
        /// Kept as a double so fractions are not lost: at 30 fps, frame 3 gives 3 × 33333.33 =
        /// 100000, not 99999.
        /// </summary>
        private readonly double frameDuration; // in FrameTimeBase units
        /// <summary>
        /// Converts stopwatch ticks to microseconds: with a Frequency of 10000000 the factor is
        /// 0.1.
        /// </summary>
        private readonly double frameTimeBaseFactor; // in FrameTimeBase units
        /// <summary>
        /// LogStatisticsIfTimeIsRight logs these three counters and zeroes them once per logging
        /// interval.
        /// </summary>
        private int capturedFrameCounter;
        private int duplicatedFrameCounter;
        private int skippedFrameCounter;
        /// <summary>
        /// Starts at frameRate, so the first statistics line comes after one second's worth of
        /// frame numbers.
        /// </summary>
        private long logStatisticsNextFrameNumber;
        private long lastTriedFrameNumber = -1;
        private long lastStopwatchTimestamp;
        private long nextFrameNumber;

        // output channel handling
        private ChannelWriter<VideoFrame>? frameWriter;
        /// <summary>
        /// Set after a successful write and read by the thread's error handler to decide whether to
        /// complete the channel with the exception.
        /// </summary>
        private bool frameWriterHasFrames;
        private Thread? captureThread;

        // init-only properties
        public ImageFormat ImageFormat { get; }
        public ChannelReader<VideoFrame> Frames { get; }

        // managed threads
        private Task<ComPtr<IDXGIOutputDuplication>>? createOutputDuplicationTask;
        /// <summary>
        /// Shared by the duplication retry loop and the channel writes; cancelling it stops both.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        public VideoCapturerDda(
            string monitorName,
            Rectangle captureArea,
            int frameRate,
            MousePointer? mousePointer,
            StoppableStopwatch stopwatch,
            ILogger<VideoCapturerDda>? logger = null)
        {
            // The cast gives both operands of ?? the same type, so NullLogger.Instance can stand
            // in when no logger is given.
            this.logger = (ILogger?)logger ?? NullLogger.Instance;

            // The origin must not be negative and both sizes must be positive, so an area such as
            // (0, 0, 0, 10) is rejected.
            if (captureArea.Left < 0 || captureArea.Top < 0 || captureArea.Width <= 0 || captureArea.Height <= 0)
                throw new ArgumentOutOfRangeException(nameof(captureArea));
            if (frameRate <= 0)
                throw new ArgumentOutOfRangeException(nameof(frameRate));

            this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
            this.captureArea = captureArea;
            this.frameRate = frameRate;
            this.mousePointer = mousePointer;
            this.stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));

            // For example, a frameRate of 25 gives 40000 microseconds per frame.
            frameDuration = (double)FrameTimeBase / frameRate;
            frameTimeBaseFactor = (double)FrameTimeBase / stopwatch.Frequency;
            ImageFormat = new ImageFormat(captureArea.Size, PixelFormat.BGRA);
            logStatisticsNextFrameNumber = frameRate;

            try
            {
                // With a capacity of 1 and the default Wait full mode, at most one frame is
                // buffered and the capture thread blocks until the reader takes it.
                var frameChannel = Channel.CreateBounded<VideoFrame>(new BoundedChannelOptions(1) { SingleWriter = true });
                frameWriter = frameChannel.Writer;
                Frames = frameChannel.Reader;

                captureThread = new Thread(CaptureThreadProc)
                {
                    Name = "desktop video capture",
                    Priority = ThreadPriority.Highest,
                    IsBackground = true
                };
                // The thread starts before the capture objects exist; if creating them throws, the
                // catch below cancels and joins it.
                captureThread.Start();

                CreateCaptureObjects();
            }
            catch
            {
                // Stops the running thread and releases whatever was created before the exception
                // is rethrown.
                Dispose();
                throw;
            }
        }

        private protected override void CreateCaptureObjects()
        {
            base.CreateCaptureObjects();

            createOutputDuplicationTask = CreateOutputDuplicationAsync(cts.Token);
            if (createOutputDuplicationTask.IsCompleted)
            {
                // CreateOutputDuplicationAsync() returned synchronously
                // avoid entering the Dispose() state machine
                outputDuplication = createOutputDuplicationTask.GetAwaiter().GetResult();
                // With the task cleared, Dispose has no task to wait on and outputDuplication
                // alone holds the result.
                createOutputDuplicationTask = null;
            }
        }

        private async Task<ComPtr<IDXGIOutputDuplication>> CreateOutputDuplicationAsync(CancellationToken cancellationToken)
        {
            HRESULT hr = TryCreateOutputDuplication(out var result);

            if (hr == HRESULT.DXGI_ERROR_UNSUPPORTED)
            {
                logger.LogWarning("IDXGIOutput1.DuplicateOutput(): Unsupported");
                // Unsupported is not retried here. Duplication fails this way when the process runs
                // on another adapter than the output's, so it is reported as VideoAdapterError, on
                // which the app restarts the module on the next adapter.
                throw new ErrorCodeException(
                    ErrorCode.VideoAdapterError,
                    new DirectXException("IDXGIOutput1.DuplicateOutput()", Marshal.GetExceptionForHR(hr)));
            }
            else if (hr == HRESULT.E_ACCESSDENIED)
            {
                logger.LogWarning("IDXGIOutput1.DuplicateOutput(): Access denied");
                // Polls every 10 ms as long as access stays denied; cancelling the token makes
                // Task.Delay throw OperationCanceledException, which ends the loop.
                do
                {
                    await Task.Delay(10, cancellationToken).ConfigureAwait(false);
                    hr = TryCreateOutputDuplication(out result);
                }
                while (hr == HRESULT.E_ACCESSDENIED);
            }
            // Any other failure throws here, including one returned by a retry; otherwise the
            // duplication object is returned.
            HResultExtensions.ThrowOnFailure(hr, "IDXGIOutput1.DuplicateOutput()");

            return result;
        }

        private Task<ComPtr<IDXGIOutputDuplication>> StartCreateOutputDuplication() => CreateOutputDuplicationAsync(cts.Token);

        /// <summary>
        /// Maps the staging texture for reading, wraps its memory as the image, lets the pointer
        /// draw onto it and builds the frame. The finally unmaps the texture even if drawing or
        /// construction throws.
        /// </summary>
        private unsafe VideoFrame CreateVideoFrame(FrameTimestamp timestamp)
        {
            HResultExtensions.ThrowOnFailure(d3d11DeviceContext.Ptr->Map(stagingTexture, 0, D3D11_MAP.D3D11_MAP_READ, 0, out var data),
                $"{nameof(ID3D11DeviceContext)}.{nameof(ID3D11DeviceContext.Map)}(stagingTexture, READ)");
            try
            {
                // RowPitch is passed as the stride because a mapped row can be longer than width ×
                // 4 bytes.
                var image = new UnmanagedRawImage(ImageFormat, data.pData, (int)data.RowPitch);

                mousePointer?.Draw(image);

                return new VideoFrame(image, timestamp);
            }
            finally
            {
                d3d11DeviceContext.Ptr->Unmap(stagingTexture, 0);
            }
        }

        private void CaptureThreadProc()
        {
            try
            {
                // Each pass writes a frame only when TryCaptureFrame yields one, then sleeps
                // briefly so polling does not spin.
                while (!IsDisposed)
                {
                    if (TryCaptureFrame(out VideoFrame frame))
                    {
                        try
                        {
                            // Blocks while the one-slot channel is full; cancellation throws
                            // OperationCanceledException, which ends the thread quietly.
                            frameWriter!.WriteAsync(frame, cts.Token).AsTask().GetAwaiter().GetResult();
                            frameWriterHasFrames = true; // for exception handler
                        }
                        catch
                        {
                            // The frame never reached the channel, so it must be disposed here
                            // before the exception propagates.
                            frame.Dispose();
                            throw;
                        }
                    }

                    sleeper.Sleep(1);
                }
            }
            catch (OperationCanceledException)
            {
                // Dispose()
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Desktop video capture thread exited unexpectedly");

                if (!frameWriterHasFrames)
                {
                    // complete the output channel with the exception, as WriteAsync() didn't have successful writes
                    // (what would then be in the channel has already been disposed on shutdown)
                    frameWriter!.Complete(exception);
                }
            }
            finally
            {
                // Completes the channel on every exit so readers see the end of the stream; it
                // does nothing if the channel was already completed with the exception.
                frameWriter!.TryComplete();
            }
        }

        /// <summary>
        /// Each timestamp rounds the full product: at 30 fps, frame 1 is 33333 and frame 2 is
        /// 66667, so rounding errors do not add up.
        /// </summary>
        private long GetFrameTimestamp(long frameNumber) => (long)Math.Round(frameNumber * frameDuration);

        private void LogStatisticsIfTimeIsRight()
        {
            if (nextFrameNumber >= logStatisticsNextFrameNumber)
            {
                // actualFrames counts unique plus duplicated frames; skipped frames are reported
                // but not counted.
                logger.LogInformation($"Captured {{actualFrames}}/{{expectedFrames}} video frames per second (unique={{capturedFrames}}, duplicated={{duplicatedFrames}}, skipped={{skippedFrames}})",
                    capturedFrameCounter + duplicatedFrameCounter, frameRate, capturedFrameCounter, duplicatedFrameCounter, skippedFrameCounter);
                // Advances by exactly frameRate, so log points stay at multiples of frameRate
                // frame numbers.
                logStatisticsNextFrameNumber += frameRate;
                capturedFrameCounter = 0;
                duplicatedFrameCounter = 0;
                skippedFrameCounter = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // stop the threads...
                cts.Cancel();

                // ...and wait for them to exit
                captureThread?.Join();
                captureThread = null;

                // While ComPtrs are declared above the newer Task, .NET 5.0 seems to destroy the newer Task first,
                // add explicit waits to reduce the possibility of race conditions.
                if (createOutputDuplicationTask != null)
                {
                    // WaitAny returns without throwing even if the task faulted or was cancelled;
                    // a result is kept only when the task ran to completion.
                    Task.WaitAny(createOutputDuplicationTask);
                    if (createOutputDuplicationTask.Status == TaskStatus.RanToCompletion)
                        outputDuplication = createOutputDuplicationTask.Result;
                    createOutputDuplicationTask = null;
                }

                cts.Dispose();
                cts = null!;
            }

            // Runs last, after the capture thread and the duplication task have finished.
            base.Dispose(disposing);
        }
    }
}
