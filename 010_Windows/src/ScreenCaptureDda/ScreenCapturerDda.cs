/*
 * Captures one monitor region through DXGI Desktop Duplication into BGRA images supplied by the
 * caller. GetFrame repeatedly calls TryCaptureFrame under a lock until a new desktop image arrives
 * or the timeout passes. Each attempt releases the frame held from before, acquires the next one
 * without waiting and updates the mouse pointer state. For frames with new content it then rotates
 * the image if needed, copies it through a staging texture into the caller's image and paints the
 * pointer. The override creates the base class's objects first and then the duplication object. A
 * frame count is logged about once a second.
 */
using System;
using System.Buffers;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using VideoModuleContract;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;

namespace ScreenCaptureDda
{
    public unsafe class ScreenCapturerDda : BaseCapturerDda, IScreenCapturer
    {
        /// <summary>
        /// Frames delivered since the last statistics line; reset each time that line is logged.
        /// </summary>
        private int capturedFrameCounter;

        /// <summary>
        /// Stopwatch tick at which the next frames-per-second line is due. It is advanced by
        /// exactly one second each time, so the schedule does not drift.
        /// </summary>
        private long logStatisticsNextTimestamp;

        public ScreenCapturerDda(
            string monitorName,
            Rectangle captureArea,
            MousePointer? mousePointer,
            ILogger<ScreenCapturerDda>? logger = null)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;

            // Only the area's origin and size are checked here.
            if (captureArea.Left < 0 ||
                captureArea.Top < 0 ||
                captureArea.Width <= 0 ||
                captureArea.Height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(captureArea));
            }

            this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
            this.captureArea = captureArea;
            this.mousePointer = mousePointer;

            // If setting up the DirectX objects fails, whatever was created is disposed before the
            // exception propagates, since the caller never receives the instance.
            try
            {
                this.CreateCaptureObjects();
                this.logStatisticsNextTimestamp = Stopwatch.GetTimestamp() + Stopwatch.Frequency;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        public bool GetFrame(RawImage image, TimeSpan timeout)
        {
            if (image is null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            if (image.Format.Width != this.captureArea.Width ||
                image.Format.Height != this.captureArea.Height)
            {
                throw new ArgumentException("Image size does not match capture area size.", nameof(image));
            }

            if (image.Format.PixelFormat != PixelFormat.BGRA)
            {
                throw new ArgumentException($"Unsupported pixel format: {image.Format.PixelFormat}.", nameof(image));
            }

            if (timeout < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout));
            }

            lock (this.InternalDisposeLockObject)
            {
                // The disposed check is made after taking the lock, so nothing can come between it
                // and the capture that follows.
                if (this.IsDisposed)
                {
                    throw new ObjectDisposedException(this.GetType().FullName);
                }

                var startTimestamp = Stopwatch.GetTimestamp();

                // Each pass makes one non-blocking capture attempt; without a new frame it sleeps
                // about 1 ms and tries again until the timeout. A zero timeout makes exactly one
                // attempt.
                while (true)
                {
                    this.LogStatisticsIfTimeIsRight();

                    if (this.TryCaptureFrame(image))
                    {
                        this.capturedFrameCounter++;
                        return true;
                    }

                    if (StopwatchHelper.GetDurationInWholeMillisecondsSince(startTimestamp) >= timeout.TotalMilliseconds)
                    {
                        return false;
                    }

                    this.sleeper.Sleep(1);
                }
            }
        }

        private protected override void CreateCaptureObjects()
        {
            base.CreateCaptureObjects();
            this.CreateOutputDuplication();
        }

        private void CreateOutputDuplication()
        {
            // DXGI_ERROR_UNSUPPORTED is logged as a warning and raised as a video adapter error
            // code, which keeps it apart from other failures that ThrowOnFailure raises.
            var error = this.TryCreateOutputDuplication(out this.outputDuplication);

            if (error == HRESULT.DXGI_ERROR_UNSUPPORTED)
            {
                this.logger.LogWarning($"{nameof(IDXGIOutput1)}.{nameof(IDXGIOutput1.DuplicateOutput)}(): Unsupported");
                throw new ErrorCodeException(ErrorCode.VideoAdapterError, new DirectXException($"{nameof(IDXGIOutput1)}.{nameof(IDXGIOutput1.DuplicateOutput)}()", Marshal.GetExceptionForHR(error)));
            }

            error.ThrowOnFailure($"{nameof(IDXGIOutput1)}.{nameof(IDXGIOutput1.DuplicateOutput)}()");
        }

        /// <summary>
        /// Maps the staging texture for CPU reading and copies captureArea.Width*4 bytes per row,
        /// using both the mapped RowPitch, which can be wider, and the image stride. A
        /// 1000-pixel-wide area copies 4000 bytes per row.
        /// </summary>
        private void CopyStagingTextureToImage(RawImage image)
        {
            D3D11_MAPPED_SUBRESOURCE mappedResource;

            this.d3d11DeviceContext.Ptr->Map((ID3D11Resource*)this.stagingTexture, 0, D3D11_MAP.D3D11_MAP_READ, 0U, &mappedResource)
                .ThrowOnFailure($"ID3D11DeviceContext.{nameof(ID3D11DeviceContext.Map)}(stagingTexture, READ)");

            try
            {
                using var handle = image.Data[0].Pin();
                RawImage.CopyRegion(
                    (byte*)mappedResource.pData,
                    (int)mappedResource.RowPitch,
                    (byte*)handle.Pointer,
                    image.Stride[0],
                    this.captureArea.Width * 4,
                    this.captureArea.Height);

                // The pointer is painted onto the caller's image after the copy, so the texture
                // itself never contains it.
                this.mousePointer?.Draw(image);
            }
            finally
            {
                // Unmap runs in finally so that a failed copy or pointer draw does not leave the
                // texture mapped.
                this.d3d11DeviceContext.Ptr->Unmap((ID3D11Resource*)this.stagingTexture, 0);
            }
        }

        private bool TryCaptureFrame(RawImage image)
        {
            // The frame from the previous call is still held. DXGI requires it to be released
            // before another one is acquired, and the resource reference is dropped first.
            if (this.desktopResource.Ptr is not null)
            {
                this.desktopResource.Dispose();

                this.outputDuplication.Ptr->ReleaseFrame()
                    .ThrowOnFailure($"{nameof(IDXGIOutputDuplication)}.{nameof(IDXGIOutputDuplication.ReleaseFrame)}()");
            }

            IDXGIResource* desktopResource;

            // A zero timeout makes this a single check; GetFrame does the waiting.
            var error = this.outputDuplication.Ptr->AcquireNextFrame(0, out var frameInfo, &desktopResource);

            // Having no new frame yet is an ordinary outcome and not an error.
            if (error == HRESULT.DXGI_ERROR_WAIT_TIMEOUT)
            {
                return false;
            }

            if (error.Failed)
            {
                error.ThrowOnFailure($"{nameof(IDXGIOutputDuplication)}.{nameof(IDXGIOutputDuplication.AcquireNextFrame)}()");
            }

            this.desktopResource = (ComPtr<IDXGIResource>)desktopResource;

            if (this.logger.IsEnabled(LogLevel.Trace))
            {
                this.logger.LogTrace(
                    "AcquireNextFrame: AccumulatedFrames={accumulatedFrames}, LastPresentTime={lastPresentTime}, LastMouseUpdateTime={lastMouseUpdateTime}, PointerPosition={visible},{x},{y}, PointerShapeBufferSize={pointerShapeBufferSize}, TotalMetadataBufferSize={totalMetadataBufferSize}, RectsCoalesced={rectsCoalesced}, ProtectedContentMaskedOut={protectedContentMaskedOut}",
                    frameInfo.AccumulatedFrames,
                    frameInfo.LastPresentTime,
                    frameInfo.LastMouseUpdateTime,
                    (bool)frameInfo.PointerPosition.Visible,
                    frameInfo.PointerPosition.Position.X,
                    frameInfo.PointerPosition.Position.Y,
                    frameInfo.PointerShapeBufferSize,
                    frameInfo.TotalMetadataBufferSize,
                    (bool)frameInfo.RectsCoalesced,
                    (bool)frameInfo.ProtectedContentMaskedOut);
            }

            // The pointer is updated even for frames without new desktop content, because changes
            // to the pointer alone arrive this way.
            this.mousePointer?.UpdatePositionAndShape(this.outputDuplication, in frameInfo);

            // A LastPresentTime of zero means only the pointer changed. No image is produced, and
            // the frame stays held until the next call releases it.
            if (frameInfo.LastPresentTime == 0)
            {
                return false;
            }

            // The rotated image is disposed as soon as it has been copied into the staging
            // texture.
            using (var rotatedImage = this.RotateIfNeeded(this.desktopResource))
            {
                this.CopyCapturedImageToStagingTexture(rotatedImage);
            }

            this.CopyStagingTextureToImage(image);
            return true;
        }

        /// <summary>
        /// Runs on every attempt, so lines appear only while GetFrame is being called. After a long
        /// gap the missed seconds are caught up one per call, and each of those lines shows
        /// whatever count has built up since the last one.
        /// </summary>
        private void LogStatisticsIfTimeIsRight()
        {
            var now = Stopwatch.GetTimestamp();

            if (now >= this.logStatisticsNextTimestamp)
            {
                this.logger.LogInformation("Captured {capturedFrameCounter} frames per second", this.capturedFrameCounter);
                this.logStatisticsNextTimestamp += Stopwatch.Frequency;
                this.capturedFrameCounter = 0;
            }
        }
    }
}
