using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.Win32;
using Windows.Win32.Graphics.Dxgi.Common;
using CpuAccessFlags = Windows.Win32.Graphics.Direct3D11.D3D11_CPU_ACCESS_FLAG;
using MousePointer;
using Windows.Win32.Graphics.Direct3D11;
using System.Threading.Channels;

namespace ScreenCaptureWgc;

#pragma warning disable CA1031  // Do not catch general exception types

/// <summary>
/// Captures video frames from the screen or a specific display or display area.
/// </summary>
/// <remarks>
/// The D3D device is not multi-threaded so we protect it with a mutex and ensure
/// its used in one thread at a time.
/// 
/// RoInitialize must be called before creating DispatcherQueueController,
/// otherwise it will crash.
/// 
/// Releasing the frame pool might cause a crash in CloseInternal. Therefore we
/// need to close the capture session first and make sure the call returns
/// successfully.
/// 
/// Closing the frame pool closes all its objects (probably the streams, but
/// we are not sure). Therefore we should ignore all exceptions from methods
/// of these object after the frame pool gets closed.
/// 
/// To watch for changes in the size of the captured window:
/// 
/// 1. Create a new Direct3D 11 Device and pass it to the
///    Direct3D11CaptureFramePool constructor. (The one you used for capturing.)
///    This gets you a callback that is fired when the ContentSize of your frame
///    changes. This indicates that the size of the underlying capture target has
///    changed. However, this callback only gets you the new size of the capture
///    result, it doesn’t tell you which window it is for. And you are still
///    responsible for resizing the Direct3D capture-related resources yourself.
/// 2. Register a WinEventProc on the window you are capturing via
///    SetWinEventHook. This will give you a callback for when the Window
///    position changes.
/// 
/// By using these two together you can better control when you need to recreate
/// the frame pool in order to resize your capture buffers.
/// </remarks>
public class VideoCapturerWgc : BaseCapturerWgc, IVideoCapturer
{
    const int FrameTimeBase = 1000000; // microseconds

    readonly int frameRate;
    readonly StoppableStopwatch stopwatch;
    readonly double frameDuration;
    readonly double frameTimeBaseFactor;

    int capturedFrameCounter = 0;
    int duplicatedFrameCounter = 0;
    int skippedFrameCounter = 0;
    long logStatisticsNextFrameNumber;
    long lastStopwatchTimestamp = 0;
    long nextFrameNumber = 0;
    long lastTriedFrameNumber = -1;

    readonly ChannelWriter<VideoFrame> frameWriter;
    bool frameWriterHasFrames = false;

    /// <param name="monitorName">Name of the monitor (display) which is being
    /// captured.</param>
    /// <param name="captureArea">Logical coordinates of an area within the
    /// monitor's <see cref="Screen.Bounds"/> which needs to be captured. Must
    /// have its X and Y set to 0 if <paramref name="showMousePointer"/> is
    /// False.</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentOutOfRangeException">Some value is out of
    /// range.</exception>
    public VideoCapturerWgc(
        string monitorName,
        Rectangle captureArea,
        int frameRate,
        bool showMousePointer,
        IMouseOverlay? mouseOverlay,
        StoppableStopwatch stopwatch,
        ILoggerFactory? loggerFactory)
    {
        this.loggerFactory = loggerFactory ?? Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance;
        this.logger = this.loggerFactory.CreateLogger<VideoCapturerWgc>();

        if (captureArea.Left < 0 || captureArea.Top < 0 ||
            captureArea.Width <= 0 || captureArea.Height <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(captureArea));
        }

        if (frameRate <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(frameRate));
        }

        this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
        this.monitorInfo = new MonitorInfo(monitorName);
        this.captureArea = captureArea;
        this.frameRate = frameRate;
        this.showMousePointer = showMousePointer;
        this.mouseOverlay = mouseOverlay;
        this.stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));

        this.frameDuration = (double)FrameTimeBase / frameRate;
        this.frameTimeBaseFactor = (double)FrameTimeBase / stopwatch.Frequency;
        this.ImageFormat = new ImageFormat(captureArea.Size, AudioVideoCore.PixelFormat.BGRA);

        this.logStatisticsNextFrameNumber = frameRate;

        try
        {
            var channel = Channel.CreateBounded<VideoFrame>(new BoundedChannelOptions(1) { SingleWriter = true });
            this.frameWriter = channel.Writer;
            this.Frames = channel.Reader;

            this.captureThread = new Thread(CaptureThreadProc)
            {
                Name = "desktop video capture",
                Priority = ThreadPriority.Highest,
                IsBackground = true
            };
            this.captureThread.Start();

            this.captureThreadStartupCompletion.Task.GetAwaiter().GetResult();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public ImageFormat ImageFormat { get; }

    public ChannelReader<VideoFrame> Frames { get; }

    void CaptureThreadProc()
    {
        WinRtInitScope initScope;
        try
        {
            initScope = new();
        }
        catch (Exception ex)
        {
#if DEBUG
            System.Diagnostics.Debugger.Launch();
#endif
            captureThreadStartupCompletion.SetException(ex);
            return;
        }
        using (initScope)
        {
            try
            {
                this.CreateCaptureObjects();
                captureThreadStartupCompletion.SetResult(true);
            }
            catch (Exception ex)
            {
                DisposeCaptureObjects();
                captureThreadStartupCompletion.SetException(ex);
                return;
            }

            try
            {
                while (!this.IsDisposed)
                {
                    if (this.TryCaptureFrame(out VideoFrame? frame))
                    {
                        try
                        {
                            this.frameWriter.WriteAsync(frame, cts.Token).AsTask().GetAwaiter().GetResult();
                            this.frameWriterHasFrames = true;
                        }
                        catch
                        {
                            frame.Dispose();
                            throw;
                        }
                    }

                    this.sleeper.Sleep(1);
                }
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Desktop video capture thread exited unexpectedly");
                if (!this.frameWriterHasFrames)
                {
                    // This exception gets rethrown to the reader of Frames.
                    this.frameWriter.Complete(ex);
                }
            }
            finally
            {
                this.frameWriter.TryComplete();
                DisposeCaptureObjects();
            }
        }
    }

    bool TryCaptureFrame(out VideoFrame? frame)
    {
        frame = null;

        lock (this.InternalDisposeLockObject)
        {
            if (IsDisposed)
            {
                return false;
            }

            long timestamp = stopwatch.GetTimestamp();
            if (timestamp == lastStopwatchTimestamp)
            {
                return false;
            }
            lastStopwatchTimestamp = timestamp;

            long elapsedTimestamp = (long)Math.Round(timestamp * this.frameTimeBaseFactor);
            long currentFrameTimestamp = GetFrameTimestamp(nextFrameNumber);
            if (elapsedTimestamp < currentFrameTimestamp)
            {
                return false;
            }
            while (true)
            {
                long nextFrameTimestamp = GetFrameTimestamp(nextFrameNumber + 1);
                if (elapsedTimestamp < nextFrameTimestamp)
                {
                    break;
                }

                if (nextFrameNumber == lastTriedFrameNumber)
                {
                    long t1 = System.Diagnostics.Stopwatch.GetTimestamp();
                    frame = CreateVideoFrame(new FrameTimestamp(currentFrameTimestamp, FrameTimeBase));

                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug("Duplicated video frame {frameNumber}: ts={ts}, {width}x{height} [time={time}ms]",
                            nextFrameNumber,
                            frame.Timestamp.Value,
                            frame.Image.Format.Width, frame.Image.Format.Height,
                            StopwatchHelper.GetDurationInWholeMillisecondsSince(t1));
                    }

                    ++nextFrameNumber; // we've just completed the frame
                    ++duplicatedFrameCounter;
                    LogStatisticsIfTimeIsRight();
                    return true;
                }
                else
                {
                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug("Skipped    video frame {frameNumber}: ts={ts}",
                            nextFrameNumber, currentFrameTimestamp);
                    }

                    ++nextFrameNumber; // we've just skipped the frame
                    ++skippedFrameCounter;
                    LogStatisticsIfTimeIsRight();
                    currentFrameTimestamp = nextFrameTimestamp;
                }
            }

            try
            {
                long t1 = System.Diagnostics.Stopwatch.GetTimestamp();
                this.lastTriedFrameNumber = nextFrameNumber;
                using (Direct3D11CaptureFrame? capturedFrame = captureFramePool!.TryGetNextFrame())
                {
                    if (capturedFrame == null)
                    {
                        return false;
                    }

                    if (logger.IsEnabled(LogLevel.Trace))
                    {
                        logger.LogTrace("TryGetNextFrame: ContentSize={contentWidth}x{contentHeight}, SystemRelativeTime={systemRelativeTime}",
                            capturedFrame.ContentSize.Width, capturedFrame.ContentSize.Height,
                            capturedFrame.SystemRelativeTime.Ticks);
                    }

                    using (IDirect3DSurface surface = capturedFrame.Surface)
                    {
                        using (var capturedTexture = GetTextureFromSurface(surface))
                        {
                            CopyCapturedImageToStagingTexture(capturedTexture,
                                new Size(capturedFrame.ContentSize.Width, capturedFrame.ContentSize.Height));
                        }
                    }
                }

                frame = CreateVideoFrame(new FrameTimestamp(currentFrameTimestamp, FrameTimeBase));

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("Captured   video frame {frameNumber}: ts={ts}, {width}x{height} [time={time}ms]",
                        nextFrameNumber,
                        frame.Timestamp.Value,
                        frame.Image.Format.Width, frame.Image.Format.Height,
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(t1));
                }

                ++nextFrameNumber;
                ++capturedFrameCounter;
                LogStatisticsIfTimeIsRight();
                return true;
            }
            catch
            {
                throw;
            }
        }
    }

    long GetFrameTimestamp(long frameNumber) => (long)Math.Round(frameNumber * frameDuration);

    unsafe VideoFrame CreateVideoFrame(FrameTimestamp timestamp)
    {
        D3D11_MAPPED_SUBRESOURCE mapped;
        d3d11DeviceContext.Ptr->Map((ID3D11Resource*)this.stagingTexture, Subresource: 0,
            Windows.Win32.Graphics.Direct3D11.D3D11_MAP.D3D11_MAP_READ, MapFlags: 0, &mapped)
            .ThrowOnFailure("ID3D11DeviceContext.Map(stagingTexture, READ)");

        try
        {
            var image = new UnmanagedRawImage(this.ImageFormat, mapped.pData, (int)mapped.RowPitch);

            if (mouseOverlay != null)
            {
                Rectangle monitorRect = monitorInfo!.GetRectangle();
                Point monitorRelativeLocation = this.captureArea!.Location;
                monitorRelativeLocation.Offset(monitorRect.X, monitorRect.Y);
                using MousePointerInfo mousePointerInfo = new(loggerFactory.CreateLogger<MousePointerInfo>());
                mouseOverlay.Draw(image, monitorRelativeLocation, mousePointerInfo);
            }

            return new VideoFrame(image, timestamp);
        }
        finally
        {
            d3d11DeviceContext.Ptr->Unmap((ID3D11Resource*)this.stagingTexture, Subresource: 0);
        }
    }

    void LogStatisticsIfTimeIsRight()
    {
        if (nextFrameNumber >= logStatisticsNextFrameNumber)
        {
            // Every second.
            logger.LogInformation("Captured {actualFrames}/{expectedFrames} video frames per second (unique={capturedFrames}, duplicated={duplicatedFrames}, skipped={skippedFrames})",
                capturedFrameCounter + duplicatedFrameCounter, this.frameRate,
                capturedFrameCounter, duplicatedFrameCounter, skippedFrameCounter);
            logStatisticsNextFrameNumber += this.frameRate;
            this.capturedFrameCounter = 0;
            this.duplicatedFrameCounter = 0;
            this.skippedFrameCounter = 0;
        }
    }
}
