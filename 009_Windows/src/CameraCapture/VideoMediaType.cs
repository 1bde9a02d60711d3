/*
 * Reads a Media Foundation video media type into plain values: frame size, subtype with its
 * PixelFormat mapping, and frame rate as a ratio. Both packed UINT64 attributes hold the first
 * value in the upper 32 bits. If any of the three attributes cannot be read, the constructor
 * throws. ToString gives compact text such as 1280x720/NV12@30.
 */
using System;
using Windows.Win32;
using static Windows.Win32.PInvoke;
using Common;
using Windows.Win32.Media.MediaFoundation;
using AudioVideoCore;

namespace CameraCapture
{
    internal class VideoMediaType
    {
        public int Width { get; }
        public int Height { get; }

        public Guid Subtype { get; }
        public PixelFormat PixelFormat { get; }

        public string PixelFormatAsString
        {
            get
            {
                if (PixelFormat != PixelFormat.None)
                {
                    return PixelFormat.ToString();
                }

                // MJPG has no PixelFormat mapping, so it is named here. Other unmapped subtypes
                // print as their GUID.
                if (Subtype == PInvoke.MFVideoFormat_MJPG)
                {
                    return "MJPG";
                }

                return Subtype.ToString();
            }
        }

        public int FrameRateNumerator { get; }
        public int FrameRateDenominator { get; }

        public int FrameRate
        {
            get
            {
                if (FrameRateDenominator != 0)
                {
                    // Rounds to a whole rate: 30000/1001 is about 29.97 and becomes 30. A zero
                    // denominator gives 0 instead of a division by zero.
                    return (int)Math.Round((double)FrameRateNumerator / FrameRateDenominator);
                }

                return 0;
            }
        }

        public unsafe VideoMediaType(ComPtr<IMFMediaType> mediaType)
        {
            // Frame size
            mediaType.Ptr->GetUINT64(MF_MT_FRAME_SIZE, out var frameSize).ThrowOnFailure("IMFMediaType.GetUINT64(MF_MT_FRAME_SIZE)");
            Width = (int)(frameSize >> 32);
            // The truncating cast keeps only the lower 32 bits, where the height is stored.
            Height = (int)frameSize;

            // Subtype / pixel format
            mediaType.Ptr->GetGUID(MF_MT_SUBTYPE, out var subtype).ThrowOnFailure("IMFMediaType.GetGUID(MF_MT_SUBTYPE)");
            Subtype = subtype;
            PixelFormat = subtype.ToPixelFormat();

            // Frame rate
            mediaType.Ptr->GetUINT64(MF_MT_FRAME_RATE, out var frameRate).ThrowOnFailure("IMFMediaType.GetUINT64(MF_MT_FRAME_RATE)");
            FrameRateNumerator = (int)(frameRate >> 32);
            // The numerator comes from the upper 32 bits and the denominator from the lower 32
            // bits, e.g. 30/1.
            FrameRateDenominator = (int)(frameRate);
        }

        public override string ToString()
        {
            return $"{Width}x{Height}/{PixelFormatAsString}@{FrameRate}";
        }
    }
}
