/*
 * Creates a frame whose buffers hold silence for its sample format.
 */
using System;

namespace AudioVideoCore
{
    public class SilentAudioFrame : AudioFrame
    {
        public SilentAudioFrame(AudioFormat format, int samples, FrameTimestamp timestamp) : base(format, samples, timestamp)
        {
            // Zero bytes already mean silence for the other formats, but unsigned 8-bit silence is
            // 128.
            if (Format.SampleFormat == SampleFormat.U8 || Format.SampleFormat == SampleFormat.U8P)
            {
                foreach (Memory<byte> memory in Data)
                    memory.Span.Fill(128);
            }
        }
    }
}
