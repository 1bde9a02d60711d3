using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using static FFmpeg.AutoGen.ffmpeg;

namespace FFmpeg
{
    public partial class AudioFrameConverter
    {
        /// <summary>
        /// Takes the next frame from the sink; false when the graph needs more input (EAGAIN) or is
        /// drained (EOF). The returned frame belongs to the caller.
        /// </summary>
        private unsafe bool TryReceive(out AudioFrame? frame)
        {
            frame = null;
            var preReceiveTimestamp = Stopwatch.GetTimestamp();

            var ret = av_buffersink_get_frame(graphOutput, outputFrame);
            if (ret >= 0)
            {
                frame = new FFmpegAudioFrame(outputFrame);
                av_frame_unref(outputFrame);

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Received {samples} samples from audio frame converter: ts={ts} [time={time}ms]",
                        frame.Samples,
                        frame.Timestamp,
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(preReceiveTimestamp));
                }

                return true;
            }
            else if (ret != AVERROR(EAGAIN) && ret != AVERROR_EOF)
            {
                throw new FFmpegException("av_buffersink_get_frame()", ret);
            }
            else
            {
                return false;
            }
        }
    }
}
