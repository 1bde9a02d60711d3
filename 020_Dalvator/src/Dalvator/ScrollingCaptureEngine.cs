/*
 * Drives a scrolling screen capture: it starts a video module capture of one screen area, then
 * runs two background loops that pass three shared-memory frame buffers between them through a
 * free queue and a ready queue. The capture loop takes a free buffer, waits for its rate slot (at
 * most 30 per second), asks the video module for a frame under the buffer's shared memory name and
 * queues the buffer as ready. The processing loop compares each ready frame with the one before it
 * to find the vertical scroll shift, and appends only the rows that shift reveals to a
 * ScrollingCaptureImage. Start returns one shared task that finishes when the first frame is
 * stored; Stop cancels the shared token, waits for start and both loops, then stops the module
 * capture. A failure in either loop, or reaching the image's height limit, cancels everything; the
 * height limit also raises ReachedMaxHeight.
 */
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using VideoModuleContract;

namespace Dalvator
{
	public class ScrollingCaptureEngine : SafeDisposable
	{
		/// <summary>
		/// Timeout passed to each GetCaptureFrameAsync call; GetNextFrame checks cancellation
		/// between calls, so a short timeout lets a stop be noticed while no frame arrives.
		/// </summary>
		private static readonly TimeSpan FrameWaitTimeout = TimeSpan.FromMilliseconds(50);
		private const int MaxCaptureFramesPerSecond = 30;

		/// <summary>
		/// Three buffers let one frame be captured while the processing loop still holds the
		/// previous and current frames for comparison.
		/// </summary>
		private const int BufferCount = 3;

		private readonly ILoggerFactory loggerFactory;
		private readonly ILogger logger;
		private readonly VideoModule videoModule;
		private readonly Rectangle captureArea;
		private readonly string monitorName;
		private readonly ScrollingCaptureImage image;
		// This should be fine since images should have the same dimensions
		private readonly SharedMemoryRawImage[] images = new SharedMemoryRawImage[BufferCount];
		// Somewhat arbitrary but could be useful for debugging/logging
		private readonly int[] frameIndices = new int[BufferCount];
		/// <summary>
		/// Buffers the capture loop may fill; seeded with 0, 1 and 2 by the constructor and
		/// refilled by the processing loop once a buffer is no longer needed for comparison.
		/// </summary>
		private readonly BlockingCollection<int> freeBufferIndices = new BlockingCollection<int>();
		/// <summary>
		/// Filled buffers, in capture order, waiting for the processing loop.
		/// </summary>
		private readonly BlockingCollection<int> readyBufferIndices = new BlockingCollection<int>();
		/// <summary>
		/// Stopwatch ticks between capture slots; with a 10 MHz Stopwatch.Frequency this is
		/// 10,000,000 / 30 = 333,333 ticks, about 33.3 ms.
		/// </summary>
		private readonly long minCaptureIntervalTicks;
		/// <summary>
		/// One token shared by both loops; cancelled by Stop, by either loop on an error and by the
		/// processing loop at the height limit, so any of these ends the whole capture.
		/// </summary>
		private readonly CancellationTokenSource cts = new CancellationTokenSource();
		/// <summary>
		/// Completes the Start task once the first frame is stored, or is cancelled or faulted by
		/// the loops' handlers; asynchronous continuations keep the awaiting Start code from
		/// running inline on the worker thread that completes it.
		/// </summary>
		private readonly TaskCompletionSource<bool> firstFragmentAddedTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		private readonly HighResolutionSleeper sleeper = new HighResolutionSleeper();
		private readonly AsyncEventInvoker<EventArgs> reachedMaxHeightEventInvoker;

		private Task? startTask;
		private Task? stopTask;
		/// <summary>
		/// Set under the lock once the video module capture has started, telling Stop whether
		/// StopCaptureAsync is needed.
		/// </summary>
		private bool isVideoModuleCaptureStarted;
		private Task? workersTask;
		private int nextFrameIndex;

		public ScrollingCaptureImage Image => image;

		public event EventHandler<EventArgs> ReachedMaxHeight
		{
			add => reachedMaxHeightEventInvoker.Subscribe(value);
			remove => reachedMaxHeightEventInvoker.Unsubscribe(value);
		}

		public ScrollingCaptureEngine(VideoModule videoModule, Rectangle captureArea,
			string monitorName, ILoggerFactory loggerFactory)
		{
			this.videoModule = videoModule;
			this.captureArea = captureArea;
			this.monitorName = monitorName;
			this.loggerFactory = loggerFactory;
			this.logger = loggerFactory.CreateLogger<ScrollingCaptureEngine>();

			try
			{
				image = new ScrollingCaptureImage(captureArea.Width);

				for (int i = 0; i < BufferCount; ++i)
				{
					images[i] = new SharedMemoryRawImage(new ImageFormat(
						captureArea.Size, AudioVideoCore.PixelFormat.BGRA));
					freeBufferIndices.Add(i);
				}

				reachedMaxHeightEventInvoker = new AsyncEventInvoker<EventArgs>(
					logger, nameof(ReachedMaxHeight), MaxCaptureFramesPerSecond);
				minCaptureIntervalTicks = (long)(Stopwatch.Frequency / (double)MaxCaptureFramesPerSecond);
			}
			catch
			{
				base.Dispose();

				throw;
			}
		}

		/// <summary>
		/// Every call returns the same task; a disposed engine yields a completed task, and a call
		/// after Stop throws because the token is already cancelled.
		/// </summary>
		public Task Start()
		{
			lock(InternalDisposeLockObject)
			{
				if (IsDisposed) return Task.CompletedTask;
				if (stopTask != null) throw new InvalidOperationException("Cannot call Start after Stop.");

				if (startTask == null) startTask = StartCoreAsync(cts.Token);
				return startTask;
			}
		}

		/// <summary>
		/// Repeated calls share one stop task. WhenAny completes when that task does but never
		/// rethrows its exception, so Stop does not throw for a failed shutdown.
		/// </summary>
		public void Stop()
		{
			Task localStopTask;
			lock(InternalDisposeLockObject)
			{
				if (stopTask == null) stopTask = StopCoreAsync();
				localStopTask = stopTask;
			}

			// Inlined Task.Wait() since when Wait() is called from a WPF context menu the send HwND messages
			// will freeze the app when the "stop scrolling capture" button is pressed
			Task.WhenAny(localStopTask).GetAwaiter().GetResult();
		}

		private async Task StartCoreAsync(CancellationToken cancellationToken)
		{
			// The module capture starts outside the lock so Stop can run meanwhile; a stop that
			// arrives during this await is caught by the cancellation check below.
			await videoModule.StartCaptureAsync(GetScreenCaptureApi(), monitorName, captureArea).ConfigureAwait(false);

			lock(InternalDisposeLockObject)
			{
				// Set before the cancellation check so that, if Stop already cancelled, Stop still
				// stops the module capture once this task ends.
				isVideoModuleCaptureStarted = true;

				cancellationToken.ThrowIfCancellationRequested();

				var captureFramesTask = Task.Run(() => CaptureFramesLoop(cancellationToken));
				var processFramesTask = Task.Run(() => ProcessFramesLoop(cancellationToken));
				// The loops are created inside the lock, so StopCoreAsync, which reads workersTask
				// under the same lock after start ends, sees either both loops or none.
				workersTask = Task.WhenAll(captureFramesTask, processFramesTask);
			}

			// Wait until the first raw image frame has been added before returning from Start().
			await firstFragmentAddedTcs.Task.ConfigureAwait(false);
		}

		private async Task StopCoreAsync()
		{
			// Cancelling first unblocks the loops' Take calls and lets a pending Start finish, so
			// the waits below can complete.
			cts.Cancel();
			Task? localStartTask;
			lock(InternalDisposeLockObject) localStartTask = startTask;
			// WhenAny waits without rethrowing, so a failed or cancelled start does not interrupt
			// the shutdown sequence.
			if (localStartTask != null) await Task.WhenAny(localStartTask).ConfigureAwait(false);

			Task? localWorkersTask;
			bool localIsVideoModuleCaptureStarted;
			lock(InternalDisposeLockObject)
			{
				localWorkersTask = workersTask;
				localIsVideoModuleCaptureStarted = isVideoModuleCaptureStarted;
			}
			if (localWorkersTask != null) await Task.WhenAny(localWorkersTask).ConfigureAwait(false);

			// Skipped when StartCaptureAsync never completed, since there is then no module
			// capture to stop.
			if (localIsVideoModuleCaptureStarted) await videoModule.StopCaptureAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Take blocks while the processing loop still holds every other buffer, which throttles
		/// capture to the processing speed; cancellation surfaces as OperationCanceledException
		/// from Take, the slot wait or GetNextFrame.
		/// </summary>
		private async Task CaptureFramesLoop(CancellationToken cancellationToken)
		{
			try
			{
				// Zero means no capture has happened yet, so the first frame is requested without
				// waiting.
				long nextCaptureTimestamp = 0;
				while (!cancellationToken.IsCancellationRequested)
				{
					int bufferIndex = freeBufferIndices.Take(cancellationToken);
					WaitForNextCaptureSlot(ref nextCaptureTimestamp, cancellationToken);
					await GetNextFrame(bufferIndex, cancellationToken);
					frameIndices[bufferIndex] = nextFrameIndex++;
					readyBufferIndices.Add(bufferIndex, cancellationToken);
				}
			}
			catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
			{
				// Cancelled
				firstFragmentAddedTcs.TrySetCanceled();
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Error while capturing scrolling screenshot frames.");
				// Fails the Start task and cancels the other loop so it does not wait for buffers
				// that will never come.
				firstFragmentAddedTcs.TrySetException(ex);
				cts.Cancel();
				throw;
			}
		}

		private void ProcessFramesLoop(CancellationToken cancellationToken)
		{
			try
			{
				int prevBufferIndex = readyBufferIndices.Take(cancellationToken);
				PreprocessedFrame prevFrame = PreprocessBuffer(prevBufferIndex);
				// The first frame becomes the top of the image in full, from row 0 over its whole
				// height.
				AddFragment(prevBufferIndex, 0, images[prevBufferIndex].Format.Height);
				firstFragmentAddedTcs.TrySetResult(true);

				var shiftDetector = new ScrollingCaptureShiftDetector(images[prevBufferIndex].Format.Width,
					images[prevBufferIndex].Format.Height, loggerFactory.CreateLogger<ScrollingCaptureShiftDetector>());
				while (!cancellationToken.IsCancellationRequested)
				{
					int curBufferIndex = readyBufferIndices.Take(cancellationToken);
					PreprocessedFrame curFrame = PreprocessBuffer(curBufferIndex);
					var curShift = shiftDetector.FindVerticalShift(prevFrame, curFrame,
						out int curShiftFirstRowY1, frameIndices[curBufferIndex]);
					// A null or non-positive shift adds nothing, but the current frame still
					// becomes the reference for the next comparison.
					if (curShift is > 0)
					{
						// Example with a 1000-row frame and a shift of 100: a reported row of 500
						// gives offsetY 450, so rows 450 to 999 (550 lines) are appended after 450
						// rows are dropped from the image bottom, a net growth of 100; a reported
						// row of 980 gives 930, which is pulled back to 900 so the strip still
						// holds the whole shift.
						int curFrameHeight = images[curBufferIndex].Format.Height;
						// In general, positive shift means new content is below the current image
						int offsetY = curShiftFirstRowY1 - curShift.Value / 2;
						if (offsetY < 0) offsetY = 0;
						if (offsetY + curShift > curFrameHeight)
						{
							offsetY = curFrameHeight - curShift.Value;
						}
						// The lines beyond the shift overlap rows already in the image;
						// overwriteLineCount removes that many rows from the image bottom before
						// the strip is appended.
						int lineCount = curFrameHeight - offsetY;
						int overwriteLineCount = lineCount - curShift.Value;
						if (overwriteLineCount < 0) overwriteLineCount = 0;
						int addedHeight = AddFragment(curBufferIndex, offsetY, lineCount, overwriteLineCount);
						// AddFragment appends fewer rows than asked only when the image reaches
						// MaxImageHeight, which ends the capture.
						if (addedHeight < lineCount)
						{
							reachedMaxHeightEventInvoker.InvokeAsync(this, EventArgs.Empty);
							cts.Cancel();
							break;
						}
					}

					// The previous buffer is released only after the current frame has been
					// compared with it and stored.
					freeBufferIndices.Add(prevBufferIndex);

					prevBufferIndex = curBufferIndex;
					prevFrame = curFrame;
				}
			}
			catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
			{
				// Cancelled
				firstFragmentAddedTcs.TrySetCanceled();
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Error while processing scrolling screenshot frames.");
				firstFragmentAddedTcs.TrySetException(ex);
				cts.Cancel();
				throw;
			}
		}

		/// <summary>
		/// Sleeps in 1 ms steps until the scheduled slot, then schedules the next one interval
		/// later. With a 333,333-tick interval and a slot at 1,000,000, arriving at 1,100,000 sets
		/// the next slot to 1,333,333; arriving at 1,500,000 is a full interval late, so the
		/// schedule restarts and the next slot is 1,833,333 rather than allowing a burst of
		/// catch-up captures.
		/// </summary>
		private void WaitForNextCaptureSlot(ref long nextCaptureTimestamp, CancellationToken cancellationToken)
		{
			if (nextCaptureTimestamp == 0)
			{
				// The first call only starts the schedule and returns at once.
				nextCaptureTimestamp = Stopwatch.GetTimestamp() + minCaptureIntervalTicks;
				return;
			}
			
			while (true)
			{
				cancellationToken.ThrowIfCancellationRequested();

				long timestamp = Stopwatch.GetTimestamp();
				long diff = timestamp - nextCaptureTimestamp;
				if (diff >= 0)
				{
					if (diff >= minCaptureIntervalTicks)
					{
						// Fell arbitrarily behind, just start over
						nextCaptureTimestamp = timestamp;
					}
					nextCaptureTimestamp += minCaptureIntervalTicks;
					return;
				}
				
				sleeper.Sleep(1);
			}
		}

		private unsafe PreprocessedFrame PreprocessBuffer(int bufferIndex)
		{
			// Pins the first data plane only for the Preprocess call; the pin is released when the
			// method returns.
			using var pin = images[bufferIndex].Data[0].Pin();

			return ScrollingCaptureShiftDetector.Preprocess((nint)pin.Pointer,
				images[bufferIndex].Format.Width, images[bufferIndex].Format.Height);
		}

		/// <summary>
		/// Repeats the timed request until the module reports success; cancellation is checked
		/// after every attempt, including a successful one, so a frame obtained after Stop is never
		/// queued.
		/// </summary>
		private async Task GetNextFrame(int bufferIndex, CancellationToken cancellationToken)
		{
			bool nextFrameObtained = false;
			while (!nextFrameObtained)
			{
				nextFrameObtained = await videoModule.GetCaptureFrameAsync(
					images[bufferIndex].SharedMemoryName, FrameWaitTimeout);
				cancellationToken.ThrowIfCancellationRequested();
			}
		}

		private int AddFragment(int bufferIndex, int offsetY, int lineCount, int overwriteLineCount = 0)
		{
			return image.AddFragment(images[bufferIndex], offsetY, lineCount, overwriteLineCount);
		}

		private static ScreenCaptureApi GetScreenCaptureApi()
		{
			return WgcSupportChecker.IsMouseHidingSupported()
				? ScreenCaptureApi.WGC
				: ScreenCaptureApi.WGC;
		}

		/// <summary>
		/// Stops first so both loops have finished before the queues, buffers and image they use
		/// are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stop();
				cts.Dispose();
				sleeper.Dispose();
				freeBufferIndices.Dispose();
				readyBufferIndices.Dispose();
				image?.Dispose();
				foreach (var img in images) img?.Dispose();
			}
		}
	}
}
