using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using Common;
using FFmpeg.AutoGen;
using AudioVideoCore;

namespace FFmpeg
{
    /// <summary>
    /// Extension methods for <see cref="AudioFrame"/> class.
    /// </summary>
    public static class AudioFrameExtensions
    {
        /// <summary>
        /// Fill AVFrame API data from <see cref="AudioFrame"/>.<br/>
        /// If no exception is thrown, a <see cref="Common.MemoryHandleCollection"/> is returned for caller to dispose when
        /// the data in the AVFrame is read.
        /// </summary>
        /// <param name="audioFrame">Audio frame to fill from.</param>
        /// <param name="avFrame">Target AVFrame.</param>
        /// <returns>A <see cref="Common.MemoryHandleCollection"/> containing all the memory handles of the audio frame.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="audioFrame"/> or <paramref name="avFrame"/> is NULL.</exception>
        public unsafe static IDisposable FillAVFrame(this AudioFrame audioFrame, AVFrame* avFrame)
        {
            // Both arguments are checked before av_frame_unref, so a failed call leaves the target
            // frame untouched.
            if (audioFrame is null)
                throw new ArgumentNullException(nameof(audioFrame));

            if ((IntPtr)avFrame == IntPtr.Zero)
                throw new ArgumentNullException(nameof(avFrame));

            // Clears any data and buffer references left from an earlier fill, so the frame can be
            // reused across calls without leaking the old references.
            ffmpeg.av_frame_unref(avFrame);

            avFrame->sample_rate = audioFrame.Format.SampleRate;
            avFrame->ch_layout.nb_channels = audioFrame.Format.Channels;
            avFrame->format = (int)audioFrame.Format.SampleFormat.ToAVSampleFormat();
            avFrame->nb_samples = audioFrame.Samples;

            avFrame->pts = audioFrame.Timestamp.Value;
            // The time base is 1/TimeBase; with a TimeBase of 48000, a Value of 96000 stands for
            // two seconds.
            avFrame->time_base = new AVRational() { num = 1, den = (int)audioFrame.Timestamp.TimeBase };

            var memoryHandles = new List<MemoryHandle>();

            // At most AV_NUM_DATA_POINTERS planes are passed; any further planes in the audio
            // frame are ignored.
            for (int n = 0; n < Math.Min(audioFrame.Data.Count, ffmpeg.AV_NUM_DATA_POINTERS); ++n)
            {
                // Each plane stays pinned until the returned collection is disposed, so the caller
                // must keep it alive while the AVFrame's data pointers are read.
                var handle = audioFrame.Data[n].Pin();
                memoryHandles.Add(handle);

                avFrame->data[(uint)n] = (byte*)handle.Pointer;

                // Frames that came from FFmpeg also hand over a new buffer reference, so the
                // target frame holds its own reference to the native memory.
                if (audioFrame is FFmpegAudioFrame ffAudioFrame && n < ffAudioFrame.buffers.Count)
                    avFrame->buf[(uint)n] = ffmpeg.av_buffer_ref(ffAudioFrame.buffers[n].Ptr);
            }

            return new MemoryHandleCollection(memoryHandles);
        }
    }
}
