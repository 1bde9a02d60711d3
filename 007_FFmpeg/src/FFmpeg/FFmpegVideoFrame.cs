using System;
using AudioVideoCore;
using FFmpeg.AutoGen;

namespace FFmpeg
{
    /// <summary>
    /// Represents an uncompressed video frame received from FFmpeg.
    /// </summary>
    public class FFmpegVideoFrame : VideoFrame
    {
        /// <summary>
        /// Creates an <see cref="FFmpegVideoFrame"/> given an AVFrame object.
        /// </summary>
        /// <param name="frame">Source AVFrame object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="frame"/> is NULL.</exception>
        public unsafe FFmpegVideoFrame(AVFrame* frame) : base(new FFmpegRawImage(frame), GetTimestamp(frame))
        {
        }

        private unsafe static FrameTimestamp GetTimestamp(AVFrame* frame)
        {
            // Only the denominator of the frame's time base is kept, so its numerator is taken to
            // be 1.
            return new FrameTimestamp(frame->pts, frame->time_base.den);
        }
    }
}
