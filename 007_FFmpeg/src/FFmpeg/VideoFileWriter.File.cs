using FFmpeg.AutoGen;

namespace FFmpeg
{
    public partial class VideoFileWriter
    {
        /// <summary>
        /// Allocates the MP4 output context, adds the video stream (0) and the audio stream (1) if
        /// there is an audio encoder, opens the file and writes the header.
        /// </summary>
        private unsafe void CreateContext(VideoEncoder videoEncoder, AudioEncoder? audioEncoder)
        {
            AVFormatContext* ctx = null;
            var ret = ffmpeg.avformat_alloc_output_context2(&ctx, null, "mp4", filename);
            if (ret < 0)
                throw new FFmpegException("avformat_alloc_output_context2()", ret);
            context = ctx;

            AddVideoStream(videoEncoder);
            if (audioEncoder != null)
                AddAudioStream(audioEncoder);

            ret = ffmpeg.avio_open(&context->pb, filename, ffmpeg.AVIO_FLAG_WRITE);
            if (ret < 0)
                throw new FFmpegException("avio_open()", ret);

            ret = ffmpeg.avformat_write_header(context, null);
            if (ret < 0)
            {
                ffmpeg.avio_closep(&context->pb);
                throw new FFmpegException("avformat_write_header()", ret);
            }

            fileOpened = true;
        }

        /// <summary>
        /// Writes the trailer and closes the file; the file is closed even if the trailer fails.
        /// </summary>
        private unsafe void CloseFile()
        {
            try
            {
                var ret = ffmpeg.av_write_trailer(context);
                if (ret < 0)
                    throw new FFmpegException("av_write_trailer()", ret);
            }
            finally
            {
                ffmpeg.avio_closep(&context->pb);
            }
        }
    }
}
