using System;
using FFmpeg.AutoGen;

namespace FFmpeg
{
    /// <summary>
    /// Represents exceptions thrown by FFmpeg.
    /// </summary>
    public class FFmpegException : Exception
    {
        /// <summary>
        /// Gets the corresponding FFmpeg error code of this exception.
        /// </summary>
        public int FFmpegErrorCode { get; }

        /// <summary>
        /// Creates an <see cref="FFmpegException"/> instance.
        /// </summary>
        /// <param name="message">Error message of this exception.</param>
        /// <param name="ffmpegErrorCode">Corresponding FFmpeg error code of this exception.</param>
        public FFmpegException(string message, int ffmpegErrorCode) : base(message + ": " + GetErrorMessage(ffmpegErrorCode))
        {
            FFmpegErrorCode = ffmpegErrorCode;
        }

        private unsafe static string GetErrorMessage(int errorCode)
        {
            // Sized to FFmpeg's maximum error string length, so av_strerror always has room for
            // the message.
            var buf = stackalloc byte[ffmpeg.AV_ERROR_MAX_STRING_SIZE];

            ffmpeg.av_strerror(errorCode, buf, ffmpeg.AV_ERROR_MAX_STRING_SIZE);

            return new string((sbyte*)buf);
        }
    }
}
