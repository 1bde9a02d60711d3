/*
 * Measures the loudness of a raw sample buffer as its root-mean-square. Each sample is scaled to
 * roughly -1 to 1 before squaring, so formats of different widths give comparable results between
 * 0 and 1.
 */
using System;
using System.Runtime.InteropServices;

namespace AudioVideoCore
{
    public static class AudioLevelMeter
    {
        /// <summary>
        /// Treats the span as one run of samples of the packed type and pools all channels
        /// together; planar formats reach the default case and throw.
        /// </summary>
        public static float ComputeRms(ReadOnlySpan<byte> data, AudioFormat format)
        {
            if (data.IsEmpty)
                return 0.0f;

            double accumulator = 0.0;
            long count;
            switch (format.SampleFormat)
            {
                case SampleFormat.U8:
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Unsigned 8-bit samples are centred on 128, so 0 maps to -1.0 and 128 to
                        // silence.
                        double sample = (data[i] - 128) / 128.0;
                        accumulator += sample * sample;
                    }

                    count = data.Length;
                    break;
                case SampleFormat.S16:
                    // Cast reinterprets the bytes in native byte order and drops trailing bytes
                    // that don't fill a whole element, so a 1-byte S16 span yields no samples.
                    ReadOnlySpan<short> s16Data = MemoryMarshal.Cast<byte, short>(data);
                    for (int i = 0; i < s16Data.Length; i++)
                    {
                        double sample = s16Data[i] / 32768.0;
                        accumulator += sample * sample;
                    }

                    count = s16Data.Length;
                    break;
                case SampleFormat.S32:
                    ReadOnlySpan<int> s32Data = MemoryMarshal.Cast<byte, int>(data);
                    for (int i = 0; i < s32Data.Length; i++)
                    {
                        double sample = s32Data[i] / 2147483648.0;
                        accumulator += sample * sample;
                    }

                    count = s32Data.Length;
                    break;
                case SampleFormat.S64:
                    ReadOnlySpan<long> s64Data = MemoryMarshal.Cast<byte, long>(data);
                    for (int i = 0; i < s64Data.Length; i++)
                    {
                        double sample = s64Data[i] / 9223372036854775808.0;
                        accumulator += sample * sample;
                    }

                    count = s64Data.Length;
                    break;
                case SampleFormat.Float:
                    ReadOnlySpan<float> floatData = MemoryMarshal.Cast<byte, float>(data);
                    for (int i = 0; i < floatData.Length; i++)
                    {
                        double sample = floatData[i];
                        accumulator += sample * sample;
                    }

                    count = floatData.Length;
                    break;
                case SampleFormat.Double:
                    ReadOnlySpan<double> doubleData = MemoryMarshal.Cast<byte, double>(data);
                    for (int i = 0; i < doubleData.Length; i++)
                    {
                        double sample = doubleData[i];
                        accumulator += sample * sample;
                    }

                    count = doubleData.Length;
                    break;
                default:
                    throw new ArgumentException(string.Format(@"Unsupported sample format {0}.", format.SampleFormat), nameof(format));
            }

            // Reached when a non-empty span was shorter than one element, which would otherwise
            // divide by zero.
            if (count == 0L)
                return 0.0f;

            // For example, S16 values 16384 and -16384 each scale to ±0.5, the mean square is 0.25
            // and the RMS is 0.5.
            double rms = Math.Sqrt(accumulator / count);
            // Float and double input is not scaled, so NaN or infinite samples turn the result
            // into 0, and values beyond full scale are capped at 1.
            if (Double.IsNaN(rms) || Double.IsInfinity(rms))
                return 0.0f;
            return (float)Math.Min(rms, 1.0);
        }
    }
}
