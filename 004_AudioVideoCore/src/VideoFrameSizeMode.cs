/*
 * Declares the shared enums for audio sources, pixel layouts and audio sample formats, and the
 * interfaces through which accessors and capturers hand out images and frames.
 */
using Common;

using System;

namespace AudioVideoCore {
    public enum AudioSourceType {
        Microphone,
        System,
    }

    public enum PixelFormat {
        None,
        BGRA,
        BGRX,
        YUYV422,
        NV12,
        YUV420P,
        UYVY,
        YV12,
    }

    public enum SampleFormat {
        None,
        U8,
        S16,
        S32,
        S64,
        Float,
        Double,
        U8P,
        S16P,
        S32P,
        S64P,
        FloatP,
        DoubleP,
    }

    public interface IRawImageAccessor : IDisposable {
        RawImage GetImage();
    }

    public interface IScreenCapturer : IDisposable {
        bool GetFrame(RawImage image, TimeSpan timeout);
    }

    public interface IVideoCapturer : IDisposable {
        ImageFormat ImageFormat { get; }

        /// <summary>
        /// Frames arrive through a channel reader, and each VideoFrame owns its image.
        /// </summary>
        global::System.Threading.Channels.ChannelReader<VideoFrame> Frames { get; }
    }
}
