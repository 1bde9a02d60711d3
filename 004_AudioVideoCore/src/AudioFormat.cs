/*
 * Describes an immutable audio layout of sample rate, channel count and sample format. It rejects
 * non-positive counts and an unset format at construction, and compares instances by value so
 * equal layouts match in equality checks and hash-based collections.
 */
using System;

namespace AudioVideoCore
{
    public class AudioFormat : IEquatable<AudioFormat>
    {
        public int SampleRate { get; }
        public int Channels { get; }
        public SampleFormat SampleFormat { get; }

        /// <summary>
        /// Each check throws before any property is set, so no instance ever holds a rate or
        /// channel count below 1.
        /// </summary>
        public AudioFormat(int sampleRate, int channels, SampleFormat sampleFormat)
        {
            if (sampleRate <= 0)
                throw new ArgumentOutOfRangeException(nameof(sampleRate));
            if (channels <= 0)
                throw new ArgumentOutOfRangeException(nameof(channels));
            if (sampleFormat == SampleFormat.None)
                throw new ArgumentException(@"Sample format must be specified.", nameof(sampleFormat));

            SampleRate = sampleRate;
            Channels = channels;
            SampleFormat = sampleFormat;
        }

        public bool Equals(AudioFormat other)
        {
            return other != null &&
                   SampleRate == other.SampleRate &&
                   Channels == other.Channels &&
                   SampleFormat == other.SampleFormat;
        }

        public override bool Equals(object obj)
        {
            AudioFormat audioFormat = obj as AudioFormat;
            return audioFormat != null && Equals(audioFormat);
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that Equals compares, so equal formats always get
            // equal hash codes.
            return SampleRate.GetHashCode() ^ Channels.GetHashCode() ^ SampleFormat.GetHashCode();
        }

        public static bool operator ==(AudioFormat left, AudioFormat right)
        {
            // A null left side yields true only when right is also null; otherwise Equals decides,
            // and it returns false for a null right.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }

        public static bool operator !=(AudioFormat left, AudioFormat right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return string.Format(@"{0}Hz/{1}ch/{2}", SampleRate, Channels, SampleFormat);
        }
    }
}
