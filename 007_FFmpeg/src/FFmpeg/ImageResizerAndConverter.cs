/*
 * Converts RawImages to one fixed output size and pixel format through an FFmpeg SwsContext. The
 * constructor resolves the scaling flag, builds the context and allocates two reusable AVFrames.
 * ResizeAndConvert rebuilds the context whenever an image arrives in a different input format. It
 * then fills inputFrame from the image, scales into outputFrame and returns the result as an
 * FFmpegRawImage. Dispose frees the context and both frames, and it also runs when construction
 * fails partway.
 */
using System;
using Microsoft.Extensions.Logging;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging.Abstractions;
using AudioVideoCore;
using System.Diagnostics;

namespace FFmpeg
{
    /// <summary>
    /// Class to resize and/or convert the <see cref="PixelFormat"/> between <see cref="RawImage"/>s.
    /// </summary>
    public class ImageResizerAndConverter : BaseDisposable
    {
        private readonly ILogger logger;
        /// <summary>
        /// Not readonly: ResizeAndConvert replaces it when the input format changes, and
        /// CreateContext reads it.
        /// </summary>
        private ImageFormat inputImageFormat;
        private readonly ImageFormat outputImageFormat;
        /// <summary>
        /// Value of the ffmpeg constant named by scaleAlgorithm, passed to sws_getContext as its
        /// flags.
        /// </summary>
        private readonly int scaleFlag;

        private unsafe SwsContext* context;
        private unsafe AVFrame* inputFrame;
        private unsafe AVFrame* outputFrame;

        /// <summary>
        /// Create a <see cref="ImageResizerAndConverter"/>.
        /// </summary>
        /// <param name="inputImageFormat">Input image format.</param>
        /// <param name="outputImageFormat">Output image format.</param>
        /// <param name="scaleAlgorithm">Image scaling algorithm.</param>
        /// <param name="logger">Logger object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputImageFormat"/>, <paramref name="outputImageFormat"/> is NULL.</exception>
        /// <exception cref="ArgumentException">Invalid <paramref name="scaleAlgorithm"/>.</exception>
        /// <exception cref="FFmpegException">FFmpeg API problems.</exception>
        public unsafe ImageResizerAndConverter(ImageFormat inputImageFormat, ImageFormat outputImageFormat, string scaleAlgorithm, ILogger<ImageResizerAndConverter> logger = null)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;
            this.inputImageFormat = inputImageFormat ?? throw new ArgumentNullException(nameof(inputImageFormat));
            this.outputImageFormat = outputImageFormat ?? throw new ArgumentNullException(nameof(outputImageFormat));

            if (scaleAlgorithm == null)
                throw new ArgumentNullException(nameof(scaleAlgorithm));

            // Looks up a public field of the ffmpeg binding class by the exact name given, such as
            // SWS_BILINEAR; an unknown name yields null and the ArgumentException below.
            var field = typeof(ffmpeg).GetField(scaleAlgorithm);
            var scaleFlag = field?.GetValue(null);
            if (scaleFlag == null)
                throw new ArgumentException("Unknown image scale algorithm: " + scaleAlgorithm + ".", nameof(scaleAlgorithm));

            // The field's value must be a boxed int, or this unboxing cast throws
            // InvalidCastException.
            this.scaleFlag = (int)scaleFlag;

            try
            {
                CreateContext();

                inputFrame = ffmpeg.av_frame_alloc();
                if ((IntPtr)inputFrame == IntPtr.Zero)
                    throw new FFmpegException("av_frame_alloc()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

                outputFrame = ffmpeg.av_frame_alloc();
                if ((IntPtr)outputFrame == IntPtr.Zero)
                    throw new FFmpegException("av_frame_alloc()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
            }
            catch
            {
                // Frees whatever was allocated before the failure, then rethrows the original
                // exception.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Resize and/or convert the pixel format of the input image.
        /// </summary>
        /// <param name="inputImage">Input image to convert from.</param>
        /// <returns>Output image after conversion.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="inputImage"/> is NULL.</exception>
        /// <exception cref="FFmpegException">FFmpeg API problems.</exception>
        public unsafe RawImage ResizeAndConvert(RawImage inputImage)
        {
            if (inputImage is null)
                throw new ArgumentNullException(nameof(inputImage));

            // Only the input side can change between calls; the output format stays the one given
            // to the constructor.
            if (inputImage.Format != inputImageFormat)
            {
                logger.LogInformation("Input image format changed from {oldInputImageFormat} to {newInputImageFormat}", inputImageFormat, inputImage.Format);
                inputImageFormat = inputImage.Format;

                // The old context was built for the previous input size and pixel format, so it is
                // freed before a new one is made.
                DisposeContext();
                CreateContext();
            }

            var timestamp = Stopwatch.GetTimestamp();

            using (inputImage.FillAVFrame(inputFrame))
            {
                // outputFrame holds no buffers at this point, so sws_scale_frame allocates them
                // for the output size and format.
                var ret = ffmpeg.sws_scale_frame(context, outputFrame, inputFrame);
                if (ret < 0)
                    throw new FFmpegException("sws_scale_frame()", ret);

                // The result takes its own references on outputFrame's buffers before
                // av_frame_unref drops the frame's. That way the image keeps its data, and the
                // next call gets fresh buffers instead of overwriting this one.
                var result = new FFmpegRawImage(outputFrame);
                ffmpeg.av_frame_unref(outputFrame);

                // Checked first so the duration and format arguments are only computed when debug
                // output is on.
                if (logger.IsEnabled(LogLevel.Debug))
                    logger.LogDebug("Converted image from {inputImageFormat} to {outputImageFormat} [time={time}ms]", inputImage.Format, result.Format, timestamp.GetDurationInWholeMillisecondsSince());

                return result;
            }
        }

        private unsafe void CreateContext()
        {
            context = ffmpeg.sws_getContext(inputImageFormat.Width, inputImageFormat.Height, inputImageFormat.PixelFormat.ToAVPixelFormat(),
                outputImageFormat.Width, outputImageFormat.Height, outputImageFormat.PixelFormat.ToAVPixelFormat(), scaleFlag, null, null, null);
            // sws_getContext returns null without an error code, so AVERROR_UNKNOWN is reported.
            if ((IntPtr)context == IntPtr.Zero)
                throw new FFmpegException("sws_getContext()", ffmpeg.AVERROR_UNKNOWN);
        }

        private unsafe void DisposeContext()
        {
            ffmpeg.sws_freeContext(context);
            // Nulling the pointer keeps a later Dispose from freeing the same context again.
            context = null;
        }

        /// <summary>
        /// Frees unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if explicitly disposing this instance.</param>
        protected override unsafe void Dispose(bool disposing)
        {
            DisposeContext();

            fixed (AVFrame** ptr = &inputFrame)
                ffmpeg.av_frame_free(ptr);
            inputFrame = null;

            fixed (AVFrame** ptr = &outputFrame)
                ffmpeg.av_frame_free(ptr);
            outputFrame = null;
        }
    }
}
