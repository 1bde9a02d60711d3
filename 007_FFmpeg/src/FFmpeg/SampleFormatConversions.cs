using System;
using AudioVideoCore;
using FFmpeg.AutoGen;

namespace FFmpeg
{
    /// <summary>
    /// Provides conversion functions between <see cref="SampleFormat"/> and <see cref="AVSampleFormat"/>.
    /// </summary>
    public static class SampleFormatConversions
    {
        /// <summary>
        /// Converts this <see cref="SampleFormat"/> value to its corresponding <see cref="AVSampleFormat"/> value.
        /// </summary>
        /// <param name="sampleFormat">This <see cref="SampleFormat"/> value.</param>
        /// <returns>Corresponding <see cref="AVSampleFormat"/> value.</returns>
        /// <exception cref="InvalidOperationException">No corresponding <see cref="AVSampleFormat"/> value.</exception>
        public static AVSampleFormat ToAVSampleFormat(this SampleFormat sampleFormat)
        {
            // Every named value maps one to one, so a value sent through both conversions comes
            // back unchanged.
            switch (sampleFormat)
            {
                case SampleFormat.None: return AVSampleFormat.AV_SAMPLE_FMT_NONE;
                case SampleFormat.U8: return AVSampleFormat.AV_SAMPLE_FMT_U8;
                case SampleFormat.S16: return AVSampleFormat.AV_SAMPLE_FMT_S16;
                case SampleFormat.S32: return AVSampleFormat.AV_SAMPLE_FMT_S32;
                case SampleFormat.Float: return AVSampleFormat.AV_SAMPLE_FMT_FLT;
                case SampleFormat.U8P: return AVSampleFormat.AV_SAMPLE_FMT_U8P;
                case SampleFormat.S16P: return AVSampleFormat.AV_SAMPLE_FMT_S16P;
                case SampleFormat.S32P: return AVSampleFormat.AV_SAMPLE_FMT_S32P;
                case SampleFormat.FloatP: return AVSampleFormat.AV_SAMPLE_FMT_FLTP;
                // Double and DoubleP correspond to FFmpeg's DBL and DBLP names.
                case SampleFormat.Double: return AVSampleFormat.AV_SAMPLE_FMT_DBL;
                case SampleFormat.S64: return AVSampleFormat.AV_SAMPLE_FMT_S64;
                case SampleFormat.S64P: return AVSampleFormat.AV_SAMPLE_FMT_S64P;
                case SampleFormat.DoubleP: return AVSampleFormat.AV_SAMPLE_FMT_DBLP;
                // Any value not listed, including future enum members, throws instead of picking a
                // fallback format.
                default: throw new InvalidOperationException($"Cannot convert {typeof(SampleFormat)}.{sampleFormat} to {typeof(AVSampleFormat)}.");
            }
        }

        /// <summary>
        /// Converts this <see cref="AVSampleFormat"/> value to its corresponding <see cref="SampleFormat"/> value.
        /// </summary>
        /// <param name="sampleFormat">This <see cref="AVSampleFormat"/> value.</param>
        /// <returns>Corresponding <see cref="SampleFormat"/> value.</returns>
        /// <exception cref="InvalidOperationException">No corresponding <see cref="SampleFormat"/> value.</exception>
        public static SampleFormat ToSampleFormat(this AVSampleFormat sampleFormat)
        {
            // The reverse of ToAVSampleFormat; the two switches must be kept in step when formats
            // are added.
            switch (sampleFormat)
            {
                case AVSampleFormat.AV_SAMPLE_FMT_NONE: return SampleFormat.None;
                case AVSampleFormat.AV_SAMPLE_FMT_U8: return SampleFormat.U8;
                case AVSampleFormat.AV_SAMPLE_FMT_S16: return SampleFormat.S16;
                case AVSampleFormat.AV_SAMPLE_FMT_S32: return SampleFormat.S32;
                case AVSampleFormat.AV_SAMPLE_FMT_FLT: return SampleFormat.Float;
                case AVSampleFormat.AV_SAMPLE_FMT_DBL: return SampleFormat.Double;
                case AVSampleFormat.AV_SAMPLE_FMT_U8P: return SampleFormat.U8P;
                case AVSampleFormat.AV_SAMPLE_FMT_S16P: return SampleFormat.S16P;
                case AVSampleFormat.AV_SAMPLE_FMT_S32P: return SampleFormat.S32P;
                case AVSampleFormat.AV_SAMPLE_FMT_S64: return SampleFormat.S64;
                case AVSampleFormat.AV_SAMPLE_FMT_FLTP: return SampleFormat.FloatP;
                case AVSampleFormat.AV_SAMPLE_FMT_DBLP: return SampleFormat.DoubleP;
                case AVSampleFormat.AV_SAMPLE_FMT_S64P: return SampleFormat.S64P;
                // Native formats with no in-house counterpart throw, so decoded frames in such
                // formats cannot be wrapped.
                default: throw new InvalidOperationException($"Cannot convert {typeof(AVSampleFormat)}.{sampleFormat} to {typeof(SampleFormat)}.");
            }
        }
    }
}
