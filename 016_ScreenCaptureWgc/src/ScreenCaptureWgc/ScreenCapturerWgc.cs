using System;
using System.Buffers;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MousePointer;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.Win32.Graphics.Direct3D11;
using PixelFormat = AudioVideoCore.PixelFormat;

namespace ScreenCaptureWgc
{
	/// <summary>
	/// Serves frames on request. Callers of GetFrame block while the dedicated capture thread fills
	/// their image.
	/// </summary>
	public class ScreenCapturerWgc: BaseCapturerWgc, IScreenCapturer
	{
		private readonly Channel<GetFrameRequest> requestQueue;

		private int capturedFrameCounter;
		private long logStatisticsNextTimestamp;

		public ScreenCapturerWgc(string monitorName, Rectangle captureArea, bool showMousePointer, ILogger<ScreenCapturerWgc> logger = null)
		{
			// The logger has to be set before the thread starts, because setup logs adapters and
			// outputs.
			this.logger = logger ?? (ILogger)NullLogger.Instance;

			// Validate input parameters.
			if (captureArea.Left < 0 || captureArea.Top < 0 || captureArea.Width <= 0 || captureArea.Height <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(captureArea));
			}

			this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
			this.captureArea = captureArea;
			this.showMousePointer = showMousePointer;
			try
			{
				// Create the request queue.
				this.requestQueue = Channel.CreateBounded<GetFrameRequest>(new BoundedChannelOptions(1)
				{
					SingleReader = true
				});

				// Start the capture thread.
				this.captureThread = new Thread(this.CaptureThreadProc)
				{
					Name = "desktop image capture",
					Priority = ThreadPriority.Highest,
					IsBackground = true
				};
				this.captureThread.Start();

				// Wait for the thread to signal that it has started.
				this.captureThreadStartupCompletion.Task.GetAwaiter().GetResult();
			}
			catch
			{
				// Release resources saved to this object before throwing an exception.

				base.Dispose();
				throw;
			}
		}

		public bool GetFrame(RawImage image, TimeSpan timeout)
		{
			if (image == null)
			{
				throw new ArgumentNullException(nameof(image));
			}

			if (image.Format.Width != this.captureArea.Width || image.Format.Height != this.captureArea.Height)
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

			var request = new GetFrameRequest(image, timeout);
			// After the thread exits, the writer is completed and TryWrite returns false, which
			// also gives this exception.
			if (!this.requestQueue.Writer.TryWrite(request))
			{
				// Should never fail. The reader thread is supposed to read all items written here very quickly.
				throw new InvalidOperationException("Failed to enqueue request.");
			}

			return request.Completion.Task.GetAwaiter().GetResult();
		}

		/// <summary>
		/// The thread owns every capture object from creation to disposal. It serves requests one
		/// at a time until cancelled or until an unexpected error occurs.
		/// </summary>
		private void CaptureThreadProc()
		{
			// Initialize COM/WinRT for the thread.
			WinRtInitScope winRtInitScope = null;
			try
			{
				winRtInitScope = new WinRtInitScope();
			}
			catch (Exception exc)
			{
				this.captureThreadStartupCompletion.SetException(exc);
				return;
			}

			using (winRtInitScope)
			{
				// Initialize DXGI and WGC objects.
				try
				{
					this.CreateCaptureObjects();
					this.captureThreadStartupCompletion.SetResult(true);
				}
				catch (Exception exc)
				{
					this.DisposeCaptureObjects();
					this.captureThreadStartupCompletion.SetException(exc);
					return;
				}

				try
				{
					// Frame-rate statistics are logged once per second, measured in Stopwatch
					// ticks.
					this.logStatisticsNextTimestamp = Stopwatch.GetTimestamp() + Stopwatch.Frequency;

					// Capture thread loop.
					while (true)
					{
						this.cts.Token.ThrowIfCancellationRequested();

						// Log statistics if it's the right time.
						this.LogStatisticsIfTimeIsRight();

						// Try to dequeue a request.
						if (this.requestQueue.Reader.TryRead(out var request))
						{
							try
							{
								// Capture the next frame.
								bool success = this.CaptureFrame(request.Image, request.Timeout, this.cts.Token);
								if (success)
								{
									this.capturedFrameCounter++;
								}
								// TrySet is used because a request can also be faulted by the
								// drain on shutdown.
								request.Completion.TrySetResult(success);
							}
							catch (Exception exc)
							{
								request.Completion.TrySetException(exc);
							}
						}
						else
						{
							/* If there's no request, just sleep to reduce CPU usage.
							   It doesn't sleep if there is a request waiting for us. */
							this.sleeper.Sleep(1);
						}
					}
				}
				catch (Exception exc)
				{
					if (exc is not OperationCanceledException)
					{
						this.logger.LogError(exc, "Desktop image capture thread exited unexpectedly");
					}

					// Propagate the exception to any writers awaiting on the channel.
					this.requestQueue.Writer.TryComplete(exc);

					// Cancel any queued requests.
					while (this.requestQueue.Reader.TryRead(out var request))
					{
						request.Completion.TrySetException(exc);
					}
				}
				finally
				{
					// Dispose WGC and DXGI resources.
					this.DisposeCaptureObjects();
				}
			}
		}

		/// <summary>
		/// Polls the pool about every millisecond until a frame arrives or the timeout passes. A
		/// zero timeout still makes exactly one attempt.
		/// </summary>
		private bool CaptureFrame(RawImage image, TimeSpan timeout, CancellationToken cancellationToken)
		{
			// Get the starting timestamp to be used for timeout.
			long startTimestamp = Stopwatch.GetTimestamp();

			while (true)
			{
				cancellationToken.ThrowIfCancellationRequested();
				// Statistics are also logged here so the once-per-second report keeps coming
				// during a long wait.
				this.LogStatisticsIfTimeIsRight();

				// Try capture.
				bool success = this.TryCaptureFrame(image);
				if (success)
				{
					// Success.
					return true;
				}

				// Check if it's time to time out.
				if (StopwatchHelper.GetDurationInWholeMillisecondsSince(startTimestamp) >= timeout.TotalMilliseconds)
				{
					// Timed out.
					return false;
				}

				// Sleep to reduce CPU usage while we're waiting.
				this.sleeper.Sleep(1);
			}
		}

		private bool TryCaptureFrame(RawImage image)
		{
			// Try to get a frame from the pool.
			using Direct3D11CaptureFrame frame = this.captureFramePool.TryGetNextFrame();
			if (frame == null)
			{
				return false;
			}
			if (this.logger.IsEnabled(LogLevel.Trace))
			{
				this.logger.LogTrace("TryGetNextFrame: ContentSize={contentWidth}x{contentHeight}, SystemRelativeTime={systemRelativeTime}", frame.ContentSize.Width, frame.ContentSize.Height, frame.SystemRelativeTime.Ticks);
			}
			using (var dxgiSurface = frame.Surface)
			using (var surfaceTexture = this.GetTextureFromSurface(dxgiSurface))
			{
				this.CopyCapturedImageToStagingTexture(surfaceTexture, new Size(frame.ContentSize.Width, frame.ContentSize.Height));
			}

			// Copy the image from the staging texture into the RawImage.
			this.CopyStagingTextureToImage(image);
			return true;
		}

		/// <summary>
		/// Copies row by row because the texture's RowPitch and the image stride can differ. Only
		/// Width*4 bytes per row are meaningful, as BGRA uses 4 bytes per pixel.
		/// </summary>
		private unsafe void CopyStagingTextureToImage(RawImage image)
		{
			// Map the staging texture.
			D3D11_MAPPED_SUBRESOURCE map;
			this.d3d11DeviceContext.Ptr->Map(this.stagingTexture.Ptr, 0, D3D11_MAP.D3D11_MAP_READ, 0, &map).ThrowOnFailure("ID3D11DeviceContext.Map(stagingTexture, READ)");
			try
			{
				// Get the RawImage buffer.
				using var dstBufferHandle = image.Data[0].Pin();

				// Copy the staging texture to the RawImage buffer.
				RawImage.CopyRegion(
					srcData: (byte*)map.pData,
					srcStride: (int)map.RowPitch,
					dstData: (byte*)dstBufferHandle.Pointer,
					dstStride: image.Stride[0],
					rowSize: this.captureArea.Width * sizeof(uint),
					rowCount: this.captureArea.Height);
			}
			finally
			{
				this.d3d11DeviceContext.Ptr->Unmap(this.stagingTexture.Ptr, 0);
			}
		}

		private void LogStatisticsIfTimeIsRight()
		{
			if (Stopwatch.GetTimestamp() >= this.logStatisticsNextTimestamp)
			{
				this.logger.LogInformation("Captured {capturedFrameCounter} frames per second", this.capturedFrameCounter);
				// Adding to the previous deadline rather than to the current time keeps the
				// one-second reports aligned. After a long stall, several reports may come out one
				// after another.
				this.logStatisticsNextTimestamp += Stopwatch.Frequency;
				this.capturedFrameCounter = 0;
			}
		}

		/// <summary>
		/// One pending GetFrame call. Completion carries the result or the error back to the
		/// blocked caller.
		/// </summary>
		private class GetFrameRequest
		{
			public RawImage Image
			{
				get;
			}

			public TimeSpan Timeout
			{
				get;
			}

			public TaskCompletionSource<bool> Completion { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

			public GetFrameRequest(RawImage image, TimeSpan timeout)
			{
				this.Image = image;
				this.Timeout = timeout;
			}
		}
	}
}
