using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using System;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;

#nullable enable

namespace ScreenCaptureDda
{
    public partial class VideoCapturerDda
    {
        /// <summary>
        /// Paces frames by the stopwatch: a frame slot whose time has passed without a new desktop
        /// image repeats the staging texture if it was tried, and is skipped if it never was.
        /// </summary>
        private unsafe bool TryCaptureFrame(out VideoFrame frame)
        {
            frame = null!;

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return false;

                long timestamp = stopwatch.GetTimestamp();
                if (timestamp == lastStopwatchTimestamp)
                    return false; // stopwatch paused
                lastStopwatchTimestamp = timestamp;

                long elapsedTimestamp = (long)Math.Round(timestamp * frameTimeBaseFactor);
                long currentFrameTimestamp = GetFrameTimestamp(nextFrameNumber);
                if (elapsedTimestamp < currentFrameTimestamp)
                    return false;

                while (true)
                {
                    long nextFrameTimestamp = GetFrameTimestamp(nextFrameNumber + 1);
                    if (elapsedTimestamp < nextFrameTimestamp)
                        break;

                    if (nextFrameNumber == lastTriedFrameNumber)
                    {
                        frame = CreateVideoFrame(new FrameTimestamp(currentFrameTimestamp, FrameTimeBase));
                        logger.LogDebug("Duplicated video frame {frameNumber}: ts={ts}", nextFrameNumber, currentFrameTimestamp);
                        ++nextFrameNumber;
                        ++duplicatedFrameCounter;
                        LogStatisticsIfTimeIsRight();
                        return true;
                    }

                    logger.LogDebug("Skipped    video frame {frameNumber}: ts={ts}", nextFrameNumber, currentFrameTimestamp);
                    ++nextFrameNumber;
                    ++skippedFrameCounter;
                    LogStatisticsIfTimeIsRight();
                    currentFrameTimestamp = nextFrameTimestamp;
                }

                lastTriedFrameNumber = nextFrameNumber;

                // While the duplication is being (re)created, the frame waits for it.
                if (createOutputDuplicationTask != null)
                {
                    if (!createOutputDuplicationTask.IsCompleted)
                        return false;
                    outputDuplication = createOutputDuplicationTask.GetAwaiter().GetResult();
                    createOutputDuplicationTask = null;
                }

                // The previous frame is held until the next acquire, as in ScreenCapturerDda.
                HRESULT hr = default;
                if (desktopResource.Ptr != null)
                {
                    desktopResource.Dispose();
                    hr = outputDuplication.Ptr->ReleaseFrame();
                }

                DXGI_OUTDUPL_FRAME_INFO frameInfo = default;
                IDXGIResource* pDesktopResource = null;
                if (hr.Succeeded)
                    hr = outputDuplication.Ptr->AcquireNextFrame(0, out frameInfo, &pDesktopResource);

                if (hr == HRESULT.DXGI_ERROR_WAIT_TIMEOUT)
                    return false;

                if (hr == HRESULT.DXGI_ERROR_ACCESS_LOST)
                {
                    // Mode change, desktop switch or full-screen application: duplicate again.
                    logger.LogWarning("IDXGIOutputDuplication: access lost, recreating output duplication");
                    DisposeOutputDuplication();
                    createOutputDuplicationTask = StartCreateOutputDuplication();
                    return false;
                }

                hr.ThrowOnFailure("IDXGIOutputDuplication.AcquireNextFrame()");
                desktopResource = pDesktopResource;

                mousePointer?.UpdatePositionAndShape(outputDuplication, in frameInfo);

                // Only the pointer changed: the slot is repeated later if no image arrives.
                if (frameInfo.LastPresentTime == 0)
                    return false;

                using (var rotatedImage = RotateIfNeeded(desktopResource))
                {
                    CopyCapturedImageToStagingTexture(rotatedImage);
                }

                frame = CreateVideoFrame(new FrameTimestamp(currentFrameTimestamp, FrameTimeBase));
                logger.LogDebug("Captured   video frame {frameNumber}: ts={ts}", nextFrameNumber, currentFrameTimestamp);
                ++nextFrameNumber;
                ++capturedFrameCounter;
                LogStatisticsIfTimeIsRight();
                return true;
            }
        }
    }
}
