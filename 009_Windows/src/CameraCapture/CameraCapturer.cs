/*
 * Captures frames from one Media Foundation camera on a dedicated background thread and publishes
 * them through a bounded channel that holds at most one frame. The constructor only validates
 * arguments and starts the thread. The thread finds the device by symbolic link, opens a source
 * reader, picks the native media type that best matches the requested size and rate, and builds a
 * pixel format converter. It then loops, reading each sample, converting it into a raw image
 * accessor and writing it to the channel until disposal. Disposal cancels a pending write, and
 * reads run under the dispose lock so the reader is not released mid-read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using Common;
using MoreLinq.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using AudioVideoCore;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Media.MediaFoundation;

namespace CameraCapture
{
	public class CameraCapturer : SafeDisposable
	{
		/// <summary>
		/// Passed as the stream index to every source reader call, so type enumeration, type
		/// selection and ReadSample all address the same stream.
		/// </summary>
		private const uint StreamIndex = 0xFFFFFFFC;

		/// <summary>
		/// Consumers read frames here; the channel is completed when capture ends, and it carries
		/// the exception if capture failed before disposal.
		/// </summary>
		public ChannelReader<IRawImageAccessor> Frames { get; }

		private readonly ILoggerFactory loggerFactory;
		private readonly ILogger logger;
		private readonly bool reducedLogging;
		private readonly string cameraDeviceId;
		private readonly Size requestedFrameSize;
		private readonly int requestedFrameRate;
		/// <summary>
		/// Cancelled by Dispose so that a WriteAsync blocked on a full channel throws
		/// OperationCanceledException and the capture loop exits.
		/// </summary>
		CancellationTokenSource cts = new CancellationTokenSource();
		/// <summary>
		/// Filled on the capture thread by CreateCaptureObjects; until then it is null, and
		/// ShouldCurrentVideoMediaTypeBeChanged returns false.
		/// </summary>
		private IReadOnlyCollection<VideoMediaType>? nativeVideoMediaTypes;
		private VideoMediaType? currentVideoMediaType;
		private ComPtr<IMFSourceReaderEx> sourceReader;
		private PixelFormatConverter? pixelFormatConverter;
		/// <summary>
		/// Frames counted since the last statistics log; reset to zero each time a log is written.
		/// </summary>
		private int capturedFrameCounter = 0;
		/// <summary>
		/// Set on the first captured frame to one second later, then advanced by exactly one second
		/// per log, so the windows stay on a fixed grid instead of drifting with log time.
		/// </summary>
		private long? logStatisticsNextTimestamp = null;

		private readonly ChannelWriter<IRawImageAccessor> frameWriter;

		private Thread? captureThread = null;

		public CameraCapturer(
			string cameraDeviceId,
			Size frameSize,
			int frameRate,
			ILoggerFactory? loggerFactory,
			bool reducedLogging)
		{
			this.loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
			this.logger = this.loggerFactory.CreateLogger<CameraCapturer>();
			this.reducedLogging = reducedLogging;

			if (frameSize.Width <= 0 || frameSize.Height <= 0)
				throw new ArgumentOutOfRangeException(nameof(frameSize));
			if (frameRate <= 0)
				throw new ArgumentOutOfRangeException(nameof(frameRate));

			this.cameraDeviceId = cameraDeviceId ?? throw new ArgumentNullException(nameof(cameraDeviceId));
			this.requestedFrameSize = frameSize;
			this.requestedFrameRate = frameRate;

			try
			{
				// Capacity one with the default wait mode makes the capture thread block in
				// WriteAsync until the consumer takes the previous frame, so frames never queue
				// up. SingleWriter holds because only the capture thread writes.
				var channel = Channel.CreateBounded<IRawImageAccessor>(new BoundedChannelOptions(1)
				{
					SingleWriter = true,
				});
				this.frameWriter = channel.Writer;
				this.Frames = channel.Reader;

				// Capture objects are created on this thread, not in the constructor, so camera
				// opening errors reach consumers through the Frames channel completion rather than
				// as a constructor exception.
				this.captureThread = new Thread(this.CaptureVideo)
				{
					Name = "camera video capture",
					Priority = ThreadPriority.Highest,
					IsBackground = true,
				};

				captureThread.Start();
			}
			catch
			{
				// Cancels the token and releases whatever was set up before the failure.
				Dispose();
				throw;
			}
		}

		public bool ShouldCurrentVideoMediaTypeBeChanged(Size requestedFrameSize, int requestedFrameRate)
		{
			// Compares only width, height and frame rate, so a different pixel format at the same
			// size and rate does not count as a change.
			return ThreadEx.RunInMTA(() =>
			{
				if (this.nativeVideoMediaTypes == null || this.currentVideoMediaType == null)
					return false;

				var selectedVideoMediaType = this.SelectOptimalVideoMediaType(requestedFrameSize, requestedFrameRate);
				return (selectedVideoMediaType.Width != this.currentVideoMediaType.Width ||
				        selectedVideoMediaType.Height != this.currentVideoMediaType.Height ||
				        selectedVideoMediaType.FrameRate != this.currentVideoMediaType.FrameRate);
			});
		}

		private unsafe void CreateCaptureObjects()
		{
			using (var camera = GetCameraDeviceById(this.cameraDeviceId))
			{
				if (!this.reducedLogging)
					LogCameraDeviceProperties(camera);

				var cameraDevice = camera.Ptr;
				// The media source activated here is released at the end of the using block, while
				// the source reader built from it is kept in a field.
				cameraDevice->ActivateObject(typeof(IMFMediaSource).GUID, out var pMediaSource).ThrowOnFailure("IMFActivate.ActivateObject(IMFMediaSource)");

				using (var mediaSource = (ComPtr<IMFMediaSource>)(IMFMediaSource*)pMediaSource)
				{
					this.sourceReader = CreateSourceReader(mediaSource);

					this.nativeVideoMediaTypes = this.GetNativeVideoMediaTypes();

					if (!this.reducedLogging)
					{
						this.logger.LogInformation("Camera supports {formatCount} native video formats", this.nativeVideoMediaTypes.Count);

						this.logger.LogInformation("Camera frame rates: {frameRates}", nativeVideoMediaTypes.Select(x => x.FrameRate).Distinct().OrderByDescending(x => x));

						foreach (var formatGroup in nativeVideoMediaTypes.GroupBy(x => x.PixelFormatAsString).OrderBy(x => x.Key))
						{
							this.logger.LogInformation(
								"Camera pixel format {pixelFormat}: {frameSizes}",
								formatGroup.Key,
								formatGroup.OrderByDescending(x => x.Width).ThenByDescending(x => x.Height).GroupBy(x => $"{x.Width}x{x.Height}").Select(x => $"{x.Key}@{x.Max(y => y.FrameRate)}"));
						}
					}

					if (!this.reducedLogging)
						this.logger.LogInformation("Default camera format: {videoMediaType}", GetCurrentVideoMediaType());

					this.logger.LogInformation(
						"Requested frame size and frame rate: {frameWidth}x{frameHeight}@{frameRate}",
						this.requestedFrameSize.Width, this.requestedFrameSize.Height, this.requestedFrameRate);

					currentVideoMediaType = this.SelectOptimalVideoMediaType(requestedFrameSize, requestedFrameRate);

					this.logger.LogInformation("Selected camera format: {videoMediaType}", currentVideoMediaType);

					this.SetNativeVideoMediaType(currentVideoMediaType);

					// Reads back the type the reader actually delivers; with converters disabled
					// it must equal the chosen native type, otherwise the converter built below
					// would be set up for the wrong format.
					var outputMediaType = this.GetCurrentVideoMediaType();
					if (outputMediaType.Width != currentVideoMediaType.Width ||
					    outputMediaType.Height != currentVideoMediaType.Height ||
					    outputMediaType.FrameRate != currentVideoMediaType.FrameRate ||
					    outputMediaType.Subtype != currentVideoMediaType.Subtype)
					{
						throw new InvalidOperationException("Output media type on the camera does not match its native media type.");
					}

					var imageFormat = new ImageFormat(currentVideoMediaType.Width, currentVideoMediaType.Height, currentVideoMediaType.PixelFormat);
					this.pixelFormatConverter = new PixelFormatConverter(imageFormat, this.loggerFactory.CreateLogger<PixelFormatConverter>());
				}
			}
		}

		private static unsafe ComPtr<IMFActivate> GetCameraDeviceById(string cameraDeviceId)
		{
			IMFAttributes* attributes;
			PInvoke.MFCreateAttributes(&attributes, 1).ThrowOnFailure("MFCreateAttributes()");

			using var attributesPtr = (ComPtr<IMFAttributes>)attributes;
			attributesPtr.Ptr->SetGUID(
				PInvoke.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE,
				PInvoke.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_GUID).ThrowOnFailure("IMFAttributes.SetGUID(MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE)");

			PInvoke.MFEnumDeviceSources(attributesPtr.Ptr, out IMFActivate** pDevices, out uint deviceCount).ThrowOnFailure("MFEnumDeviceSources()");

			IMFActivate* pActivate = null;

			// Each enumerated activate is wrapped and released; a match gets an extra AddRef so it
			// outlives that release. Devices whose link cannot be read are skipped by the empty
			// catch.
			for (var i = 0; i < deviceCount; i++)
			{
				try
				{
					using (var activate = (ComPtr<IMFActivate>)pDevices[i])
					{
						activate.Ptr->GetAllocatedString(
							PInvoke.MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK,
							out var link,
							out _).ThrowOnFailure("IMFActivate.GetAllocatedString(MF_DEVSOURCE_ATTRIBUTE_SOURCE_TYPE_VIDCAP_SYMBOLIC_LINK)");

						var linkStr = link.ToString();
						// The link is copied into a managed string before its COM-allocated buffer
						// is freed.
						Marshal.FreeCoTaskMem((IntPtr)link.Value);

						if (linkStr == cameraDeviceId)
						{
							pActivate = activate.Ptr;
							pActivate->AddRef();
						}
					}
				}
				catch
				{
					// Ignore
				}
			}

			// Frees the array itself; its elements were already released one by one in the loop.
			Marshal.FreeCoTaskMem((IntPtr)pDevices);

			if (pActivate == null)
				throw new InvalidOperationException($"Camera {cameraDeviceId} not found.");

			return (ComPtr<IMFActivate>)pActivate;
		}

		private unsafe void LogCameraDeviceProperties(ComPtr<IMFActivate> device)
		{
			device.Ptr->GetAllocatedString(
				PInvoke.MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME,
				out var name,
				out _).ThrowOnFailure("IMFActivate.GetAllocatedString(MF_DEVSOURCE_ATTRIBUTE_FRIENDLY_NAME)");

			this.logger.LogInformation("Camera name: {cameraName}", name);

			Marshal.FreeCoTaskMem((IntPtr)name.Value);
		}

		private static unsafe ComPtr<IMFSourceReaderEx> CreateSourceReader(ComPtr<IMFMediaSource> mediaSource)
		{
			IMFAttributes* attributes;
			PInvoke.MFCreateAttributes(&attributes, 1).ThrowOnFailure("MFCreateAttributes()");

			using var attributesPtr = (ComPtr<IMFAttributes>)attributes;
			// Low latency plus disabled converters make the reader deliver native frames, leaving
			// all format conversion to PixelFormatConverter.
			attributesPtr.Ptr->SetUINT32(PInvoke.MF_LOW_LATENCY, 1).ThrowOnFailure("IMFAttributes.SetUINT32(MF_LOW_LATENCY)");
			attributesPtr.Ptr->SetUINT32(PInvoke.MF_READWRITE_DISABLE_CONVERTERS, 1).ThrowOnFailure("IMFAttributes.SetUINT32(MF_READWRITE_DISABLE_CONVERTERS)");

			IMFSourceReader* pReader;
			PInvoke.MFCreateSourceReaderFromMediaSource(mediaSource.Ptr, attributes, &pReader).ThrowOnFailure("MFCreateSourceReaderFromMediaSource()");

			using (var reader = (ComPtr<IMFSourceReader>)pReader)
			{
				var reader2 = reader.Ptr;
				// QueryInterface adds its own reference, so the returned IMFSourceReaderEx stays
				// valid after the using releases the plain reader.
				reader2->QueryInterface(typeof(IMFSourceReaderEx).GUID, out var pReader2).ThrowOnFailure("IMFSourceReader.QueryInterface(IMFSourceReaderEx)");
				return (ComPtr<IMFSourceReaderEx>)(IMFSourceReaderEx*)pReader2;
			}
		}

		private unsafe VideoMediaType GetCurrentVideoMediaType()
		{
			IMFMediaType* pMediaType;
			sourceReader!.Ptr->GetCurrentMediaType(StreamIndex, &pMediaType).ThrowOnFailure("IMFSourceReader.GetCurrentMediaType()");

			using (var nativeVideoType = (ComPtr<IMFMediaType>)pMediaType)
				return new VideoMediaType(nativeVideoType);
		}

		private unsafe List<VideoMediaType> GetNativeVideoMediaTypes()
		{
			var result = new List<VideoMediaType>();

			IMFMediaType* pMediaType;
			// Walks indices until the reader reports no more types; any other failure throws.
			for (uint index = 0; ; index++)
			{
				HRESULT hr = sourceReader!.Ptr->GetNativeMediaType(StreamIndex, index, &pMediaType);
				if (hr == HRESULT.MF_E_NO_MORE_TYPES)
					break;
				
				hr.ThrowOnFailure("IMFSourceReader.GetNativeMediaType()");

				using (var nativeVideoType = (ComPtr<IMFMediaType>)pMediaType)
					result.Add(new VideoMediaType(nativeVideoType));
			}

			return result;
		}

		private VideoMediaType SelectOptimalVideoMediaType(Size requestedFrameSize, int requestedFrameRate)
		{
			// Narrows candidates in stages: drop types with no known PixelFormat, keep the frame
			// rates closest to the request, prefer widths of at least 640, then the closest size,
			// then the preferred pixel format.
			var filteredVideoMediaTypes = this.nativeVideoMediaTypes!
				.Where(x => x.PixelFormat != PixelFormat.None)
				.ToList();
			if (filteredVideoMediaTypes.Count == 0)
				throw new NotSupportedException("None of the camera media types are supported.");

			// Example: with rates 15, 30 and 60 and a request of 25, the distances are 10, 5 and
			// 35, so only the 30 fps types remain; if 20 and 30 were both offered they would tie
			// at 5, and Maxima keeps 30.
			filteredVideoMediaTypes = filteredVideoMediaTypes
				.Minima(x => Math.Abs(x.FrameRate - requestedFrameRate))
				.Maxima(x => x.FrameRate)
				.ToList();

			var wideMediaTypes = filteredVideoMediaTypes.Where(x => x.Width >= 640).ToList();
			if (wideMediaTypes.Count > 0)
				filteredVideoMediaTypes = wideMediaTypes;

			// Example: a request of 1280x720 against 1280x960 scores 921600 + 1228800 - 2*921600 =
			// 307200, and against 640x480 it scores 921600 + 307200 - 2*307200 = 614400, so
			// 1280x960 wins; ties go to the larger area.
			filteredVideoMediaTypes = filteredVideoMediaTypes
				.Minima(x => GetXoredSquare(requestedFrameSize, new Size(x.Width, x.Height)))
				.Maxima(x => x.Width * x.Height)
				.ToList();

			// Each earlier stage keeps at least one candidate after the non-empty check, so First
			// does not throw.
			return filteredVideoMediaTypes
				.Maxima(x => GetPixelFormatPriority(x.PixelFormat))
				.First();
		}

		/// <summary>
		/// Area of the symmetric difference of two rectangles anchored at the origin: both areas
		/// minus twice their overlap, which is zero only when the sizes are equal.
		/// </summary>
		private static int GetXoredSquare(Size size1, Size size2)
		{
			var rect1 = new Rectangle(Point.Empty, size1);
			var rect2 = new Rectangle(Point.Empty, size2);
			var intersection = Rectangle.Intersect(rect1, rect2);
			return (rect1.Width * rect1.Height + rect2.Width * rect2.Height - intersection.Width * intersection.Height * 2);
		}

		/// <summary>
		/// A higher value wins; unlisted formats get 0 and are chosen only when no listed format
		/// remains.
		/// </summary>
		private static int GetPixelFormatPriority(PixelFormat pixelFormat)
		{
			switch (pixelFormat)
			{
				case PixelFormat.UYVY: return 4;
				case PixelFormat.YUYV422: return 3;
				case PixelFormat.NV12: return 2;
				case PixelFormat.YV12: return 1;
				default: return 0;
			}
		}

		private unsafe void SetNativeVideoMediaType(VideoMediaType newMediaType)
		{
			IMFMediaType* pMediaType;
			PInvoke.MFCreateMediaType(&pMediaType).ThrowOnFailure("MFCreateMediaType()");

			using (var mediaType = (ComPtr<IMFMediaType>)pMediaType)
			{
				mediaType.Ptr->SetGUID(
					PInvoke.MF_MT_MAJOR_TYPE,
					PInvoke.MFMediaType_Video).ThrowOnFailure("IMFMediaType.SetGUID(MF_MT_MAJOR_TYPE)");

				var ptr = mediaType.Ptr;
				ptr->SetGUID(
						PInvoke.MF_MT_SUBTYPE,
						newMediaType.Subtype).ThrowOnFailure("IMFMediaType.SetGUID(MF_MT_SUBTYPE)");

				// The frame size packs the width into the high 32 bits and the height into the low
				// 32 bits; the frame rate below packs numerator and denominator the same way.
				mediaType.Ptr->SetUINT64(
					PInvoke.MF_MT_FRAME_SIZE,
					(ulong)newMediaType.Width << 32 | (uint)newMediaType.Height).ThrowOnFailure("IMFMediaType.SetUINT64(MF_MT_FRAME_SIZE)");

				mediaType.Ptr->SetUINT64(
					PInvoke.MF_MT_FRAME_RATE,
					(ulong)newMediaType.FrameRateNumerator << 32 | (uint)newMediaType.FrameRateDenominator).ThrowOnFailure("IMFMediaType.SetUINT64(MF_MT_FRAME_RATE)");

				sourceReader!.Ptr->SetNativeMediaType(StreamIndex, (IMFMediaType*)mediaType, out _).ThrowOnFailure("IMFSourceReaderEx.SetNativeMediaType()");
			}
		}

		private void CaptureVideo()
		{
			try
			{
				this.CreateCaptureObjects();

				using var sleeper = new HighResolutionSleeper();
				// Each pass reads at most one frame and then sleeps about a millisecond; the loop
				// ends when disposal is seen or the pending write is cancelled.
				while (!this.IsDisposed)
				{
					if (this.TryCaptureFrame(out var frame))
						this.frameWriter.WriteAsync(frame!, cts.Token).AsTask().GetAwaiter().GetResult();

					sleeper.Sleep(1);
				}
			}
			catch (OperationCanceledException)
			{
				// Ignore
			}
			catch (Exception ex)
			{
				// Errors raised after disposal has begun are not passed to the consumer; before
				// that, the channel completes with the exception.
				if (!this.IsDisposed)
					this.frameWriter.Complete(ex);
			}
			finally
			{
				// Completes the channel normally unless the catch above has already completed it
				// with an error, in which case this does nothing.
				this.frameWriter.TryComplete();
			}
		}

		private unsafe bool TryCaptureFrame(out IRawImageAccessor? frame)
		{
			frame = null;

			// Holding the dispose lock for the whole read and conversion keeps Dispose from
			// releasing the reader or converter while they are in use.
			lock (this.InternalDisposeLockObject)
			{
				if (this.IsDisposed)
					return false;

				var startTimestamp = Stopwatch.GetTimestamp();

				MF_SOURCE_READER_FLAG streamFlags;
				long timestamp;
				IMFSample* pSample;
				// This is a synchronous read with no control flags, and it can succeed yet return
				// a null sample, for example on a stream tick.
				sourceReader!.Ptr->ReadSample(
					StreamIndex,
					0,
					null,
					(uint*)&streamFlags,
					&timestamp,
					&pSample).ThrowOnFailure("IMFSourceReader.ReadSample()");

				// Zero and stream tick are the expected flags; any other flag is only logged, and
				// a sample that came with it is still processed.
				switch (streamFlags)
				{
					case (MF_SOURCE_READER_FLAG)0:
					case MF_SOURCE_READER_FLAG.MF_SOURCE_READERF_STREAMTICK:
						break;
					default:
						this.logger.LogWarning("Camera capturer received non-zero stream flags: {streamFlags}", streamFlags);
						break;
				}

				if (pSample == null)
					return false;

				using (var sample = (ComPtr<IMFSample>)pSample)
				{
					if (this.logger.IsEnabled(LogLevel.Debug))
					{
						this.logger.LogDebug(
							"Captured camera video frame: ts={ts}, {width}x{height} [time={time}ms]",
							timestamp,
							this.currentVideoMediaType!.Width,
							this.currentVideoMediaType!.Height,
							startTimestamp.GetDurationInWholeMillisecondsSince());
					}

					using (var convertedFrame = pixelFormatConverter!.Convert(sample))
					{
						frame = new MediaFoundationRawImageAccessor(this.pixelFormatConverter!.OutputImageFormat, convertedFrame);

						// The statistics window starts at the first converted frame, not at thread
						// start.
						this.logStatisticsNextTimestamp ??= Stopwatch.GetTimestamp() + Stopwatch.Frequency;

						this.capturedFrameCounter++;

						LogStatisticsIfTimeIsRight();

						return true;
					}
				}
			}
		}

		private void LogStatisticsIfTimeIsRight()
		{
			var timestamp = Stopwatch.GetTimestamp();

			// The deadline is always set in TryCaptureFrame before this is called, so the nullable
			// comparison never sees null here.
			if (timestamp >= this.logStatisticsNextTimestamp!)
			{
				this.logger.LogInformation(
					"Captured {actualFrames}/{expectedFrames} camera video frames per second",
					this.capturedFrameCounter,
					this.currentVideoMediaType!.FrameRate);
				// Example: with a Frequency of 10,000,000 and a first frame at tick 0, logs fall
				// due at 10,000,000, 20,000,000 and so on, each reporting the frames counted in
				// that window.
				this.logStatisticsNextTimestamp += Stopwatch.Frequency;
				this.capturedFrameCounter = 0;
			}
		}

		/// <summary>
		/// Cancels a frame write the capture thread is waiting on and releases the source reader,
		/// which frees the camera, and the converter. IsDisposed is already set under the dispose
		/// lock, so no read is in progress here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.cts.Cancel();
				this.pixelFormatConverter?.Dispose();
			}

			// Runs outside the disposing check, so the reader is released on the finalizer path
			// too, and it is always released on an MTA thread.
			ThreadEx.RunInMTA(() => this.sourceReader.Dispose());
		}
	}
}
