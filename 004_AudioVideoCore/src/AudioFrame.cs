/*
 * Wraps raw sample buffers together with their audio format and timestamp, checks at construction
 * that buffer count and sizes fit the format, and derives the per-channel sample count. Callers
 * either supply buffers (one per channel for planar formats, or one interleaved buffer for packed
 * ones) or let the frame allocate zeroed buffers for a given number of samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AudioVideoCore
{
    public class AudioFrame : Common.BaseDisposable
    {
        public AudioFormat Format { get; }
        public IReadOnlyList<Memory<byte>> Data { get; }
        public int Samples { get; }
        public FrameTimestamp Timestamp { get; set; }

        public AudioFrame(AudioFormat format, IReadOnlyList<Memory<byte>> data, FrameTimestamp timestamp)
        {
            if (format == null)
                throw new ArgumentNullException(nameof(format));
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // For example, stereo S16P needs two planes while stereo S16 needs one; since Channels
            // is at least 1, data[0] below exists once this count matches.
            int expectedDataPlaneCount = format.SampleFormat.IsPlanar() ? format.Channels : 1;
            if (data.Count != expectedDataPlaneCount)
                throw new ArgumentException(string.Format(@"Invalid number of data planes for audio format {0}, expected: {1}, actual: {2}.", format, expectedDataPlaneCount, data.Count), nameof(data));
            if (data.Any(x => x.Length != data[0].Length))
                throw new ArgumentException(@"All data planes must have the same size.", nameof(data));
            int bytesPerSample = format.SampleFormat.GetBytesPerSample();
            if (data[0].Length % bytesPerSample != 0)
                throw new ArgumentException(@"Data size must be a multiple of the sample size.", nameof(data));
            // Packed data interleaves channels, so the count is divided per channel: 4000 bytes of
            // stereo S16 give 2000 values, then 1000 samples per channel.
            int samples = data[0].Length / bytesPerSample;
            if (format.SampleFormat.IsPacked())
            {
                if (samples % format.Channels != 0)
                    throw new ArgumentException(@"Data size must be a multiple of the sample size * number of channels.", nameof(data));
                samples /= format.Channels;
            }

            Format = format;
            Data = data;
            Samples = samples;
            Timestamp = timestamp;
        }

        /// <summary>
        /// Passes a one-element list, so it only passes the plane check for packed formats or
        /// single-channel planar ones.
        /// </summary>
        public AudioFrame(AudioFormat format, Memory<byte> data, FrameTimestamp timestamp)
            : this(format, new[] { data }, timestamp)
        {
        }

        public AudioFrame(AudioFormat format, int samples, FrameTimestamp timestamp)
        {
            if (format == null)
                throw new ArgumentNullException(nameof(format));
            if (samples < 0)
                throw new ArgumentOutOfRangeException(nameof(samples));

            // Buffers are fresh arrays, which .NET zero-fills, so every plane starts as all zero
            // bytes.
            List<Memory<byte>> data = new List<Memory<byte>>();
            int bytesPerSample = format.SampleFormat.GetBytesPerSample();
            if (format.SampleFormat.IsPacked())
                data.Add(new byte[samples * bytesPerSample * format.Channels]);
            else
            {
                for (int i = 0; i < format.Channels; i++)
                    data.Add(new byte[samples * bytesPerSample]);
            }

            Format = format;
            Data = data;
            Samples = samples;
            Timestamp = timestamp;
        }
    }
}
