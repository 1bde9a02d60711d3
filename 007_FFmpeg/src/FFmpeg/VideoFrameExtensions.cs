/*
 * Fills an AVFrame from a video frame's image, then sets its pts and time base from the frame's
 * timestamp; the returned pins must outlive FFmpeg's use of the frame.
 */
using FFmpeg.AutoGen;
using System;

namespace FFmpeg
{
    public static class VideoFrameExtensions
    {
        unsafe public static IDisposable FillAVFrame(this AudioVideoCore.VideoFrame videoFrame, AVFrame* avFrame)
        {
            if (videoFrame == null)
                throw new ArgumentNullException(nameof(videoFrame));

            var returnValue = videoFrame.Image.FillAVFrame(avFrame);
            avFrame->pts = videoFrame.Timestamp.Value;
            avFrame->time_base = new AVRational { num = 1, den = (int)videoFrame.Timestamp.TimeBase };

            return returnValue;
        }
    }
}
