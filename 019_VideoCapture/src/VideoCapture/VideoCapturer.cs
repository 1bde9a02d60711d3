/*
 * Captures a rectangle of one monitor's desktop through DXGI desktop duplication on a dedicated
 * high-priority background thread, and hands timestamped frames to a consumer through a one-slot
 * bounded channel. The constructor validates its arguments, creates the channel, starts the thread
 * and then builds the capture objects; creating the duplication can finish at once or stay pending
 * while protected content denies access. Each captured image is cropped into a staging texture,
 * which is then mapped and overlaid with the mouse pointer. Dispose cancels the shared token,
 * joins the thread, collects any pending duplication result and releases the capture objects.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ScreenRecorderCommon;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;

namespace VideoCapture;

public partial class VideoCapturer : DxgiCapturer
{
    /// <summary>
    /// Timestamp units per second; at a frameRate of 30, each frame spans 1000000 / 30 ≈ 33333.3
    /// units.
    /// </summary>
    private const int FrameTimeBase = 1000000;

    private readonly int frameRate;
    private readonly StoppableStopwatch stopwatch;
    private readonly double frameDuration;
    /// <summary>
    /// Converts stopwatch ticks into timestamp units; for example, with a Frequency of 10,000,000
    /// the factor is 0.1.
    /// </summary>
    private readonly double frameTimeBaseFactor;
    private readonly ChannelWriter<VideoFrame> frameWriter;

    private Size lastCapturedImageSize;
    private int capturedFrameCounter;
    private int duplicatedFrameCounter;
    private int skippedFrameCounter;
    private long logStatisticsNextFrameNumber;
    private long lastTriedFrameNumber = -1;
    /// <summary>
    /// Set after the first successful write; the error path uses it to decide whether the reader
    /// sees the exception.
    /// </summary>
    private bool frameWriterHasFrames;
    private long lastStopwatchTimestamp;
    private long nextFrameNumber;
    private CancellationTokenSource cts = new CancellationTokenSource();
    private Thread captureThread;
    private Task<ComPtr<IDXGIOutputDuplication>> createOutputDuplicationTask;

    public ImageFormat ImageFormat { get; }

    public ChannelReader<VideoFrame> Frames { get; }

    public VideoCapturer(
            string monitorName,
            Rectangle captureArea,
            int frameRate,
            MousePointer mousePointer,
            StoppableStopwatch stopwatch,
            ILogger<VideoCapturer> logger = null)
    {
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
        if (captureArea.Width <= 0 || captureArea.Height <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(captureArea));
        }

        if (frameRate <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(frameRate));
        }

        this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
        this.captureArea = captureArea;
        this.frameRate = frameRate;
        this.mousePointer = mousePointer;
        this.stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));
        frameDuration = (double)FrameTimeBase / frameRate;
        frameTimeBaseFactor = (double)FrameTimeBase / stopwatch.Frequency;
        ImageFormat = new ImageFormat(captureArea.Size, PixelFormat.Bgra);
        // The first statistics line is due once frameRate frame numbers have passed, which is
        // roughly one second.
        logStatisticsNextFrameNumber = frameRate;

        try
        {
            // With capacity 1 and the default Wait mode, the capture thread blocks in WriteAsync
            // until the consumer has read the previous frame.
            var frameChannel = Channel.CreateBounded<VideoFrame>(new BoundedChannelOptions(1)
            {
                SingleWriter = true,
            });
            frameWriter = frameChannel.Writer;
            Frames = frameChannel.Reader;

            captureThread = new Thread(CaptureVideo)
            {
                Name = "desktop video capture",
                Priority = ThreadPriority.Highest,
                IsBackground = true,
            };
            captureThread.Start();
            CreateCaptureObjects();
        }
        catch
        {
            // Dispose cancels and joins the thread that has already been started, so it does not
            // outlive a failed constructor.
            Dispose();
            throw;
        }
    }

    private protected override void CreateCaptureObjects()
    {
        base.CreateCaptureObjects();
        // The task stays pending while DuplicateOutput keeps returning access denied; Dispose then
        // waits for it or cancels it.
        createOutputDuplicationTask = CreateOutputDuplicationAsync(cts.Token);

        // When creation is performed on a background thread, it is often completed immediately.
        // To minimize startup latency, check whether it has already completed and avoid allocating an async state machine.
        if (createOutputDuplicationTask.IsCompleted)
        {
            // GetResult rethrows the original exception of a faulted task rather than an
            // AggregateException.
            outputDuplication = createOutputDuplicationTask.GetAwaiter().GetResult();
            createOutputDuplicationTask = null;
        }
    }

    private async Task<ComPtr<IDXGIOutputDuplication>> CreateOutputDuplicationAsync(CancellationToken cancellationToken)
    {
        var hr = TryCreateOutputDuplication(out var outputDuplication);
        if (hr == HRESULT.DXGI_ERROR_UNSUPPORTED)
        {
            logger.LogWarning("IDXGIOutput1.DuplicateOutput(): Unsupported");
            throw new ErrorCodeException(ErrorCode.DesktopDuplicationUnavailable,
                                         new DirectXException(
                                             "IDXGIOutput1.DuplicateOutput()",
                                             Marshal.GetExceptionForHR((int)hr)));
        }

        if (hr == HRESULT.E_ACCESSDENIED) // Occurs when consuming DRM content.
        {
            logger.LogWarning("IDXGIOutput1.DuplicateOutput(): Access denied");
            // Retries every 10 ms until the result is no longer access denied; cancelling the
            // token makes Task.Delay throw OperationCanceledException.
            do
            {
                // Without some kind of wait, CPU usage gets close to 100%.
                await Task.Delay(10, cancellationToken).ConfigureAwait(false);

                hr = TryCreateOutputDuplication(out outputDuplication);
            } while (hr == HRESULT.E_ACCESSDENIED);
        }

        // Any failure other than the two cases handled above is thrown here.
        hr.ThrowOnFailure("IDXGIOutput1.DuplicateOutput()");

        return outputDuplication;
    }

    private unsafe void CopyCapturedImageToStagingTexture(ComPtr<IDXGIResource> capturedImage)
    {
        capturedImage.Ptr->QueryInterface(typeof(ID3D11Texture2D).GUID, out var pCapturedImageTexture2D)
                         .ThrowOnFailure("IDXGIResource.QueryInterface(ID3D11Texture2D)");
        using var capturedImageTexture2D = (ComPtr<ID3D11Texture2D>)(ID3D11Texture2D*)pCapturedImageTexture2D;

        capturedImageTexture2D.Ptr->GetDesc(out var capturedImageTextureDesc);
        var capturedImageSize = new Size((int)capturedImageTextureDesc.Width, (int)capturedImageTextureDesc.Height);
        // After a resolution change, the staging texture is cleared so that pixels left from the
        // old size do not stay in areas the new intersection no longer covers.
        if (capturedImageSize != lastCapturedImageSize)
        {
            ClearStagingTexture();
            lastCapturedImageSize = capturedImageSize;
        }

        // For example, a 1920x1080 image and a capture area of (1800,1000,200,200) give a source
        // of (1800,1000,120,80).
        var srcCaptureArea = Rectangle.Intersect(new Rectangle(Point.Empty, capturedImageSize), captureArea);
        if (srcCaptureArea.IsEmpty)
        {
            return; // The capture area is completely outside the desktop screen.
        }

        // front 0 and back 1 select the single depth slice of a 2D texture.
        var srcBox = new D3D11_BOX
        {
            left = (uint)srcCaptureArea.Left,
            top = (uint)srcCaptureArea.Top,
            front = 0,
            right = (uint)srcCaptureArea.Right,
            bottom = (uint)srcCaptureArea.Bottom,
            back = 1,
        };

        capturedImage.Ptr->QueryInterface(typeof(ID3D11Resource).GUID, out var pCapturedImageResource)
                         .ThrowOnFailure("IDXGIResource.QueryInterface(ID3D11Resource)");
        using var capturedImageResource = (ComPtr<ID3D11Resource>)(ID3D11Resource*)pCapturedImageResource;

        // The destination offset is the source origin relative to the capture area; for a capture
        // area of (-100,0,400,300), the source (0,0,300,300) lands at (100,0), and the left 100
        // columns are left untouched.
        d3d11DeviceContext.Ptr->CopySubresourceRegion(
                (ID3D11Resource*)stagingTexture,
                0,
                (uint)(srcCaptureArea.Left - captureArea.Left),
                (uint)(srcCaptureArea.Top - captureArea.Top),
                0,
                (ID3D11Resource*)capturedImageResource,
                0,
                srcBox);
    }

    private unsafe VideoFrame CreateVideoFrame(FrameTimestamp timestamp)
    {
        D3D11_MAPPED_SUBRESOURCE mappedStagingTexture;
        // A Map flag of 0 makes the call wait until the GPU has finished the copy before the data
        // can be read.
        d3d11DeviceContext.Ptr->Map((ID3D11Resource*)stagingTexture, 0, D3D11_MAP.D3D11_MAP_READ, 0, &mappedStagingTexture)
                         .ThrowOnFailure("ID3D11DeviceContext.Map(stagingTexture, READ)");

        try
        {
            // RowPitch serves as the stride, because it may be larger than width × 4 bytes.
            var image = new UnmanagedRawImage(ImageFormat, mappedStagingTexture.pData, (int)mappedStagingTexture.RowPitch);
            mousePointer?.Draw(image);
            return new VideoFrame(image, timestamp);
        }
        finally
        {
            // Unmap runs even when drawing the pointer or building the frame throws.
            d3d11DeviceContext.Ptr->Unmap((ID3D11Resource*)stagingTexture, 0);
        }
    }

    private void CaptureVideo()
    {
        try
        {
            using var sleeper = new HighResolutionSleeper();
            while (!IsDisposed)
            {
                if (TryCaptureFrame(out var frame))
                {
                    // Blocks this thread until the consumer frees the slot; after cancellation,
                    // the OperationCanceledException ends the loop quietly.
                    frameWriter.WriteAsync(frame, cts.Token).AsTask().GetAwaiter().GetResult();
                    frameWriterHasFrames = true;
                }

                // Waits about 1 ms between capture attempts.
                sleeper.Sleep(1);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Desktop video capture thread exited unexpectedly");
            // The exception reaches the reader only if no frame was ever written; otherwise the
            // channel completes normally in finally.
            if (!frameWriterHasFrames)
            {
                frameWriter.Complete(ex);
            }
        }
        finally
        {
            // TryComplete does nothing if Complete(ex) has already closed the channel.
            frameWriter.TryComplete();
        }
    }

    private long GetFrameTimestamp(long frameNumber)
    {
        // At 30 fps, frame 1 gives round(33333.33) = 33333 and frame 3 gives 100000.
        return (long)Math.Round(frameNumber * frameDuration);
    }

    private void LogStatisticsIfTimeIsRight()
    {
        // The actual rate is unique plus duplicated frames; all counters reset at the start of
        // each window.
        if (nextFrameNumber >= logStatisticsNextFrameNumber)
        {
            logger.LogInformation("Captured {actualFrames}/{expectedFrames} video frames per second (unique={capturedFrames}, duplicated={duplicatedFrames}, skipped={skippedFrames})",
                                  capturedFrameCounter + duplicatedFrameCounter,
                                  frameRate,
                                  capturedFrameCounter,
                                  duplicatedFrameCounter,
                                  skippedFrameCounter);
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
            // Cancelling first wakes a blocked WriteAsync and the access-denied delay loop, so
            // that Join and WaitAny can return.
            cts.Cancel();

            // Joining before DisposeCaptureObjects ensures the thread is no longer using the
            // device objects when they are released.
            captureThread?.Join();
            captureThread = null;

            if (createOutputDuplicationTask != null)
            {
                // If the task has not been completed yet, wait for it to complete or cancel (in case this method is called in ctor).
                Task.WaitAny(createOutputDuplicationTask);

                // If the task has been completed, assign its result to outputDuplication to avoid resource leak.
                if (createOutputDuplicationTask.Status == TaskStatus.RanToCompletion)
                {
                    outputDuplication = createOutputDuplicationTask.Result;
                }

                createOutputDuplicationTask = null;
            }

            cts.Dispose();
            cts = null; // Use as 'disposed' indicator also.

            // Releases the capture objects, including any duplication that was taken from the task
            // above.
            DisposeCaptureObjects();
        }
    }
}
