using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using FFmpeg.AutoGen;

namespace FFmpeg
{
    /// <summary>
    /// Handy functions related to FFmpeg.
    /// </summary>
    public static class FFmpegHelpers
    {
        private static ILogger logger;

        /// <summary>
        /// Setup FFmpeg global logging.
        /// </summary>
        /// <param name="logger">Logger object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="logger"/> is NULL.</exception>
        public static unsafe void SetupLogging(ILogger logger)
        {
            FFmpegHelpers.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            ffmpeg.av_log_set_callback((av_log_set_callback_callback)((p0, level, format, vl) =>
            {
                // Messages above FFmpeg's current log level are dropped before any formatting work
                // is done.
                if (level > ffmpeg.av_log_get_level())
                    return;

                var lineSize = 1024;
                // Lines longer than 1024 bytes are cut short by av_log_format_line.
                var lineBuffer = stackalloc byte[lineSize];
                var printPrefix = 1;

                ffmpeg.av_log_format_line(p0, level, format, vl, lineBuffer, lineSize, &printPrefix);

                // Get line, trim newline and write to logger
                var line = Marshal.PtrToStringAnsi((IntPtr)lineBuffer).TrimEnd();

                // Every native message is logged at Information level, whatever its FFmpeg level.
                using (FFmpegHelpers.logger.BeginScope("{logPrefix}", "[ffmpeg] "))
                    FFmpegHelpers.logger.LogInformation(line);
            }));
        }
    }
}
