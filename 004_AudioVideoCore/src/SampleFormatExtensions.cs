/*
 * Classifies sample formats as interleaved or planar and gives their per-sample byte width, which
 * frames use to size and validate their buffers.
 */
using System;

namespace AudioVideoCore
{
    public static class SampleFormatExtensions
    {
        /// <summary>
        /// Returns true for the six interleaved formats and false for their six planar
        /// counterparts; any other value, such as None, throws InvalidOperationException.
        /// </summary>
        public static bool IsPacked(this SampleFormat format)
        {
            switch (format)
            {
                case SampleFormat.U8:
                case SampleFormat.S16:
                case SampleFormat.S32:
                case SampleFormat.S64:
                case SampleFormat.Float:
                case SampleFormat.Double:
                    return true;

                case SampleFormat.U8P:
                case SampleFormat.S16P:
                case SampleFormat.S32P:
                case SampleFormat.S64P:
                case SampleFormat.FloatP:
                case SampleFormat.DoubleP:
                    return false;
            }

            throw new InvalidOperationException(string.Format(@"Unknown sample format {0}.{1}.", typeof(SampleFormat), format));
        }

        public static bool IsPlanar(this SampleFormat format)
        {
            // Being a plain negation, this also throws for any value IsPacked doesn't recognise.
            return !format.IsPacked();
        }

        public static int GetBytesPerSample(this SampleFormat format)
        {
            // A packed format and its planar variant share a width because they differ only in how
            // channels are laid out, not in the size of one sample.
            switch (format)
            {
                case SampleFormat.U8:
                case SampleFormat.U8P:
                    return 1;
                case SampleFormat.S16:
                case SampleFormat.S16P:
                    return 2;
                case SampleFormat.S32:
                case SampleFormat.Float:
                case SampleFormat.S32P:
                case SampleFormat.FloatP:
                    return 4;
                case SampleFormat.S64:
                case SampleFormat.Double:
                case SampleFormat.S64P:
                case SampleFormat.DoubleP:
                    return 8;
            }

            throw new InvalidOperationException(string.Format(@"Unknown sample format {0}.{1}.", typeof(SampleFormat), format));
        }
    }
}
