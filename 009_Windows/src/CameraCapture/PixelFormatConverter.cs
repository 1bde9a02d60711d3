/*
 * The constructor creates the Video Processor MFT on an MTA thread and sets its input type (the
 * given subtype and size) and then its output type (BGRX at the same size). If any step fails, the
 * partly built object is disposed and the exception is rethrown. Convert feeds in one sample, then
 * pulls the result into a freshly allocated top-down BGRX sample that the caller then owns. All
 * COM calls run through ThreadEx.RunInMTA.
 */
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using Windows.Win32.Media.MediaFoundation;
using Windows.Win32.System.Com;
using static Windows.Win32.PInvoke;

namespace CameraCapture
{
    /// <summary>
    /// Converts camera frames of one fixed input format into BGRX frames of the same size with the
    /// Video Processor MFT.
    /// </summary>
    internal class PixelFormatConverter : BaseDisposable
    {
        public ImageFormat InputImageFormat { get; }
        public ImageFormat OutputImageFormat { get; }

        private readonly ILogger logger;
        private ComPtr<IMFTransform> transform;

        public PixelFormatConverter(ImageFormat inputImageFormat,
            ILogger<PixelFormatConverter> logger)
        {
            this.logger = (ILogger?)logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

            InputImageFormat = inputImageFormat ?? throw new ArgumentNullException(nameof(inputImageFormat));
            OutputImageFormat = new ImageFormat(inputImageFormat.Width, inputImageFormat.Height, PixelFormat.BGRX);

            try
            {
                ThreadEx.RunInMTA(CreateTransformObject);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public unsafe ComPtr<IMFSample> Convert(ComPtr<IMFSample> inputSample)
        {
            return ThreadEx.RunInMTA(() =>
            {
                var started = Stopwatch.GetTimestamp();

                // Each input is followed at once by a single output request. Any failing HRESULT
                // from either call, including one asking for more input, becomes an exception.
                transform.Ptr->ProcessInput(0, (IMFSample*)inputSample, 0).ThrowOnFailure("IMFTransform.ProcessInput()");

                // The output sample is supplied by this code, through pSample below, rather than
                // allocated by the transform.
                var outputSample = CreateOutputSample();
                try
                {
                    var buffer = new MFT_OUTPUT_DATA_BUFFER
                    {
                        pSample = (IMFSample*)outputSample
                    };

                    uint status;
                    transform.Ptr->ProcessOutput(0, 1, &buffer, &status).ThrowOnFailure("IMFTransform.ProcessOutput()");

                    // The transform may hand back an event collection, and the caller must release
                    // it.
                    if (buffer.pEvents != null)
                    {
                        buffer.pEvents->Release();
                    }
                }
                catch
                {
                    // On failure the new output sample is released so it does not leak. The input
                    // sample stays with the caller in every case.
                    outputSample.Dispose();
                    throw;
                }

                // Checking IsEnabled first skips measuring the duration and boxing the arguments
                // when debug logging is off.
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug("Converted camera video frame from {inputImageFormat} to {outputImageFormat} [time={time}ms]", InputImageFormat, OutputImageFormat, StopwatchHelper.GetDurationInWholeMillisecondsSince(started));
                }

                return outputSample;
            });
        }

        private unsafe void CreateTransformObject()
        {
            CoCreateInstance(CLSID_VideoProcessorMFT, null, CLSCTX.CLSCTX_INPROC_SERVER, typeof(IMFTransform).GUID, out var ppv)
                .ThrowOnFailure("CoCreateInstance(CLSID_VideoProcessorMFT)");
            transform = (ComPtr<IMFTransform>)(IMFTransform*)ppv;

            // SetInputType runs before SetOutputType, so the output type is offered to a transform
            // that already has its input type.
            SetInputType();
            SetOutputType();
        }

        private unsafe void SetInputType()
        {
            IMFMediaType* pMediaType;
            MFCreateMediaType(&pMediaType).ThrowOnFailure("MFCreateMediaType()");

            using (var mediaType = (ComPtr<IMFMediaType>)pMediaType)
            {
                mediaType.Ptr->SetGUID(MF_MT_MAJOR_TYPE, MFMediaType_Video).ThrowOnFailure("IMFMediaType.SetGUID(MF_MT_MAJOR_TYPE)");
                mediaType.Ptr->SetGUID(MF_MT_SUBTYPE, InputImageFormat.PixelFormat.ToGuid()).ThrowOnFailure("IMFMediaType.SetGUID(MF_MT_SUBTYPE)");
                // Packs width into the upper 32 bits and height into the lower. For 1280x720 the
                // value is (1280 << 32) | 720, i.e. 0x00000500_000002D0.
                mediaType.Ptr->SetUINT64(MF_MT_FRAME_SIZE, ((ulong)InputImageFormat.Width << 32) | (uint)InputImageFormat.Height).ThrowOnFailure("IMFMediaType.SetUINT64(MF_MT_FRAME_SIZE)");

                transform.Ptr->SetInputType(0, (IMFMediaType*)mediaType, 0).ThrowOnFailure("IMFTransform.SetInputType()");
            }
        }

        private unsafe void SetOutputType()
        {
            IMFMediaType* pMediaType;
            MFCreateMediaType(&pMediaType).ThrowOnFailure("MFCreateMediaType()");

            using (var mediaType = (ComPtr<IMFMediaType>)pMediaType)
            {
                mediaType.Ptr->SetGUID(MF_MT_MAJOR_TYPE, MFMediaType_Video).ThrowOnFailure("IMFMediaType.SetGUID(MF_MT_MAJOR_TYPE)");
                mediaType.Ptr->SetGUID(MF_MT_SUBTYPE, OutputImageFormat.PixelFormat.ToGuid()).ThrowOnFailure("IMFMediaType.SetGUID(MF_MT_SUBTYPE)");
                mediaType.Ptr->SetUINT64(MF_MT_FRAME_SIZE, ((ulong)OutputImageFormat.Width << 32) | (uint)OutputImageFormat.Height).ThrowOnFailure("IMFMediaType.SetUINT64(MF_MT_FRAME_SIZE)");

                transform.Ptr->SetOutputType(0, (IMFMediaType*)mediaType, 0).ThrowOnFailure("IMFTransform.SetOutputType()");
            }
        }

        private unsafe ComPtr<IMFSample> CreateOutputSample()
        {
            // Takes the first four bytes of the subtype GUID, its Data1 field read little-endian,
            // as the format code that MFCreate2DMediaBuffer expects.
            var format = BitConverter.ToUInt32(OutputImageFormat.PixelFormat.ToGuid().ToByteArray(), 0);

            IMFMediaBuffer* ppBuffer;
            // The false argument asks for a top-down buffer, not a bottom-up one.
            MFCreate2DMediaBuffer((uint)OutputImageFormat.Width, (uint)OutputImageFormat.Height, format, false, &ppBuffer)
                .ThrowOnFailure("MFCreate2DMediaBuffer()");

            using (var mediaBuffer = (ComPtr<IMFMediaBuffer>)ppBuffer)
            {
                IMFSample* ppSample;
                MFCreateSample(&ppSample).ThrowOnFailure("MFCreateSample()");

                using (var sample = (ComPtr<IMFSample>)ppSample)
                {
                    sample.Ptr->AddBuffer((IMFMediaBuffer*)mediaBuffer).ThrowOnFailure("IMFSample.AddBuffer()");

                    // Reference count trace: 1 after creation, 2 after AddRef, then back to 1 when
                    // the using block disposes its wrapper, leaving the returned ComPtr as sole
                    // owner. The buffer survives its own using block because AddBuffer gave the
                    // sample a reference.
                    sample.Ptr->AddRef();

                    return (ComPtr<IMFSample>)ppSample;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            ThreadEx.RunInMTA(() => transform.Dispose());
        }
    }
}
