using FFmpeg.AutoGen;
using static FFmpeg.AutoGen.ffmpeg;

namespace FFmpeg
{
    public partial class AudioEncoder
    {
        /// <summary>
        /// Opens an AAC encoder for the class's sample rate and channel count, planar float input,
        /// time base 1/sample rate.
        /// </summary>
        private unsafe void CreateEncoder()
        {
            var codec = avcodec_find_encoder(AVCodecID.AV_CODEC_ID_AAC);
            if (codec == null)
            {
                throw new FFmpegException("avcodec_find_encoder(AAC)", AVERROR_ENCODER_NOT_FOUND);
            }

            encoder = avcodec_alloc_context3(codec);
            if (encoder == null)
            {
                throw new FFmpegException("avcodec_alloc_context3()", AVERROR(ENOMEM));
            }

            encoder->sample_rate = audioFormat.SampleRate;
            encoder->sample_fmt = audioFormat.SampleFormat.ToAVSampleFormat();
            av_channel_layout_default(&encoder->ch_layout, audioFormat.Channels);
            encoder->time_base = new AVRational { num = 1, den = audioFormat.SampleRate };

            var ret = avcodec_open2(encoder, codec, null);
            if (ret < 0)
            {
                throw new FFmpegException("avcodec_open2(AAC)", ret);
            }
        }
    }
}
