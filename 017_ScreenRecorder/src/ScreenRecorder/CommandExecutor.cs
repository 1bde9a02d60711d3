/*
 * Reads commands one at a time from a queue and drives one recording pipeline through the Stopped,
 * Running and Paused states, answering with responses on the same queue. Start runs the pipeline
 * on the thread pool and attaches a continuation. That continuation resets the state, deletes the
 * output after a cancel and posts the final StartResponse. Stop and Cancel only signal the token,
 * then wait for that continuation. Every state field is guarded by one lock that is shared with
 * the continuation.
 */
using AudioVideoCore;
using Common;
using ScreenCaptureDda;
using ScreenCaptureWgc;
using ScreenCaptureGdi;
using ScreenRecorder.Commands;
using ScreenRecorder.Responses;
using ScreenRecorderCommon;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace ScreenRecorder
{
	public class CommandExecutor
	{
		private readonly object lockObject = new();

		private readonly ILogger logger;
		private readonly ICommandConsumer commandQueue;
		private readonly ILoggerFactory loggerFactory;

		private Pipeline pipeline;
		private PipelineState pipelineState;
		private PipelineConfiguration pipelineConfiguration;
		private Task pipelineTask;
		private bool isPipelineCanceled;
		private CancellationTokenSource pipelineCts;


		public CommandExecutor(ICommandConsumer commandQueue, ILoggerFactory loggerFactory)
		{
			this.commandQueue = commandQueue ?? throw new ArgumentNullException(nameof(commandQueue));
			this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
			logger = loggerFactory.CreateLogger<CommandExecutor>();

		}

		/// <summary>
		/// Handles commands strictly one after another, since each handler is awaited before the
		/// next read. The loop ends only when the token cancels the read or a handler throws
		/// OperationCanceledException.
		/// </summary>
		public async Task RunAsync(CancellationToken cancellationToken)
		{
			while (true)
			{
				var command = await commandQueue.Commands.ReadAsync(cancellationToken);

				logger.LogInformation("Processing command \"{command}\"", command.Name);

				try
				{
					switch (command)
					{
						case StartCommand startCommand:
							await ProcessStartCommandAsync(startCommand);
							break;

						case StopCommand stopCommand:
							await ProcessStopCommandAsync();
							break;

						case CancelCommand cancelCommand:
							await ProcessCancelCommandAsync();
							break;

						case PauseCommand pauseCommand:
							await ProcessPauseCommandAsync();
							break;

						case ResumeCommand resumeCommand:
							await ProcessResumeCommandAsync();
							break;

						case TogglePauseCommand togglePauseCommand:
							await ProcessTogglePauseCommandAsync();
							break;

						case ScreenshotCommand screenshotCommand:
							await ProcessScreenshotCommandAsync(screenshotCommand);
							break;

						case TerminateCommand terminateCommand:
							await ProcessTerminateCommandAsync();
							break;

						default:
							throw new NotImplementedException($"Not implemented command.");
					}
				}
				catch (OperationCanceledException)
				{
					// Cancellation is rethrown so it ends the loop instead of being reported as an
					// ErrorResponse.
					throw;
				}
				catch (Exception e)
				{
					logger.LogError(e, "Error processing command \"{command}\"", command.Name);
					// Any other failure, including an invalid state or an unknown command, is
					// answered with an ErrorResponse and the loop keeps running.
					await commandQueue.Responses.WriteAsync(new ErrorResponse(command.Name, e));
				}
			}
		}

		/// <summary>
		/// Only valid from Stopped, the state before any recording and after one ends, so a new
		/// recording cannot replace one that is running.
		/// </summary>
		private ValueTask ProcessStartCommandAsync(StartCommand command)
		{
			lock (lockObject)
			{
				EnsureValidPipelineState(PipelineState.Stopped);

				try
				{
					pipelineConfiguration = new PipelineConfiguration(command);

					pipeline = new Pipeline(pipelineConfiguration, commandQueue, loggerFactory);

					isPipelineCanceled = false;
					pipelineCts = new CancellationTokenSource();

					// The continuation runs however the pipeline ends and takes the same lock, so
					// it cannot reset the state until this method has set Running below. No
					// response is written here; the StartResponse comes from that continuation.
					pipelineTask = Task.Run(() => pipeline.RunAsync(pipelineCts.Token))
							.ContinueWith(PipelineStoppedAsync);
				}
				catch
				{
					// A failed setup clears the fields and leaves the state at Stopped, so another
					// Start can be tried.
					CleanupPipeline();
					throw;
				}

				pipelineState = PipelineState.Running;
			}

			return default;
		}

		private async ValueTask ProcessStopCommandAsync()
		{
			lock (lockObject)
			{
				EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

				// This only signals the pipeline; the state becomes Stopped in
				// PipelineStoppedAsync.
				pipelineCts.Cancel();
			}

			// WhenAny waits for the continuation without rethrowing a pipeline fault, so
			// StopResponse is written even after a failure.
			await Task.WhenAny(pipelineTask);

			await commandQueue.Responses.WriteAsync(new StopResponse());
		}

		private async ValueTask ProcessCancelCommandAsync()
		{
			lock (lockObject)
			{
				EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

				// Set under the lock before cancelling, so the continuation sees it and deletes
				// the output file.
				isPipelineCanceled = true;
				pipelineCts.Cancel();
			}

			await Task.WhenAny(pipelineTask);

			await commandQueue.Responses.WriteAsync(new CancelResponse());
		}

		private ValueTask ProcessPauseCommandAsync()
		{
			lock (lockObject)
			{
				EnsureValidPipelineState(PipelineState.Running);

				// Writing true asks the pipeline to pause; a later false resumes it.
				pipeline.PauseChannelWriter.TryWrite(true);

				pipelineState = PipelineState.Paused;

				return commandQueue.Responses.WriteAsync(new PauseResponse());
			}
		}

		private ValueTask ProcessResumeCommandAsync()
		{
			lock (lockObject)
			{
				EnsureValidPipelineState(PipelineState.Paused);

				pipeline.PauseChannelWriter.TryWrite(false);

				pipelineState = PipelineState.Running;

				return commandQueue.Responses.WriteAsync(new ResumeResponse());
			}
		}

		private ValueTask ProcessTogglePauseCommandAsync()
		{
			lock (lockObject)
			{
				EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

				// For example, from Running this picks Paused, writes true and answers
				// TogglePauseResponse(true).
				var nextState = pipelineState == PipelineState.Running ? PipelineState.Paused : PipelineState.Running;

				pipeline.PauseChannelWriter.TryWrite(nextState == PipelineState.Paused);

				pipelineState = nextState;

				return commandQueue.Responses.WriteAsync(new TogglePauseResponse(nextState == PipelineState.Paused));
			}
		}

		/// <summary>
		/// Screenshots do not check the pipeline state. Holding the lock delays the pipeline
		/// continuation until the capture is done.
		/// </summary>
		private ValueTask ProcessScreenshotCommandAsync(ScreenshotCommand command)
		{
			lock (lockObject)
			{
				var time = Stopwatch.GetTimestamp();

				// The image lives in shared memory under the name the command gives, sized to the
				// capture area as 24-bit BGR.
				using (var rawImage = new SharedMemoryRawImage(new ImageFormat(command.CaptureArea.Size, PixelFormat.Bgr24), command.SharedMemoryName))
				{
					switch (command.ScreenCaptureApi)
					{
						case ScreenCaptureApi.Gdi:
							var capturerGdi = new ScreenCapturerGdi(command.CaptureArea, command.ShowMousePointer, loggerFactory);
							capturerGdi.TakeScreenshot(rawImage);
							break;

						case ScreenCaptureApi.DDA:
							// The DDA pointer overlay is created only when the pointer is shown;
							// otherwise null is passed to the capturer.
							using (var mousePointerDda = command.ShowMousePointer ? new ScreenCaptureDda.MousePointer(command.MonitorName, true, false, false, command.CaptureArea.Location, null, loggerFactory) : null)
							using (var capturerDda = new ScreenCapturerDda(command.MonitorName, command.CaptureArea, mousePointerDda, loggerFactory.CreateLogger<ScreenCapturerDda>()))
								capturerDda.TakeScreenshot(rawImage);
							break;

						case ScreenCaptureApi.WGC:
							using (var capturerWgc = new ScreenCapturerWgc(command.MonitorName, command.CaptureArea, command.ShowMousePointer, loggerFactory.CreateLogger<ScreenCapturerWgc>()))
								capturerWgc.TakeScreenshot(rawImage);
							break;

						default:
							// An unsupported API throws, and RunAsync turns that into an
							// ErrorResponse.
							throw new InvalidOperationException($"Unsupported capture API for screenshots: {command.ScreenCaptureApi}.");
					}
				}

				logger.LogInformation("Screenshot successfully taken through {api} [time={time}ms]",
					command.ScreenCaptureApi, time.GetDurationInWholeMillisecondsSince());

				return commandQueue.Responses.WriteAsync(new ScreenshotResponse());
			}
		}

		private ValueTask ProcessTerminateCommandAsync()
		{
			lock (lockObject)
			{
				// Terminating is refused while a recording is running or paused.
				EnsureValidPipelineState(PipelineState.Stopped);

				return commandQueue.Responses.WriteAsync(new TerminateResponse());
			}
		}

		/// <summary>
		/// Runs once per Start, after the pipeline task ends in any way.
		/// </summary>
		private ValueTask PipelineStoppedAsync(Task completedTask)
		{
			lock (lockObject)
			{
				pipelineState = PipelineState.Stopped;

				if (isPipelineCanceled)
				{
					try
					{
						// The output is removed only after a Cancel. A delete failure is only
						// logged, so the StartResponse is still sent.
						File.Delete(pipelineConfiguration.OutputFile);
						logger.LogInformation("Deleted file \"{file}\"", pipelineConfiguration.OutputFile);
					}
					catch (Exception ex)
					{
						logger.LogError(ex, "Error deleting file \"{file}\"", pipelineConfiguration.OutputFile);
					}
				}

				// Cleanup comes after the delete because the delete still reads
				// pipelineConfiguration.
				CleanupPipeline();

				if (completedTask.IsFaulted)
				{
					// A premature FFmpeg exit is not logged as an error here, but it is still
					// reported in the response below.
					if ((completedTask.Exception.Flatten().InnerException as ErrorCodeException)?.ErrorCode != ErrorCode.FFmpegExitedPrematurely)
						logger.LogError(completedTask.Exception, "Error in pipeline");

					return commandQueue.Responses.WriteAsync(new StartResponse(false, completedTask.Exception));
				}

				// The first argument is true only when a Cancel preceded the end.
				return commandQueue.Responses.WriteAsync(new StartResponse(isPipelineCanceled));
			}
		}

		/// <summary>
		/// Throws InvalidOperationException naming the current state when it is not one of those
		/// given.
		/// </summary>
		private void EnsureValidPipelineState(params PipelineState[] states)
		{
			if (!states.Contains(pipelineState))
				throw new InvalidOperationException($"Invalid state: {pipelineState}.");
		}

		private void CleanupPipeline()
		{
			pipeline = null;

			pipelineConfiguration = null;

			// The null check lets this run from Start's catch before the token source exists.
			pipelineCts?.Dispose();
			pipelineCts = null;
		}
	}
}
