using System;
using System.Collections.Generic;
using System.Linq;
using AudioCapture;
using AudioDevices;
using AudioVideoCore;
using Common;
using FFmpeg;
using Microsoft.Extensions.Logging;

namespace VideoModule
{
    /// <summary>
    /// Monitors an audio frame stream and produces an event for each speech activity.
    ///
    /// Uses <see cref="WebRtcVad"/> to handle a single frame.
    /// Converts audio frames to 16-bit mono format for VAD compatibility.
    /// Treats a sequence of frames as speech when any 0.27 sec interval of 0.3 sec sliding window has activity.
    /// Reports speech as active once a speech episode has lasted at least 0.7 sec.
    /// </summary>
    internal sealed class SpeechDetector : BaseDisposable, IAudioFrameObserver
    {
        /// <summary>
        /// Every input format is converted to 8 kHz mono 16-bit before it reaches the VAD.
        /// </summary>
        private static readonly AudioFormat vadAudioFormat = new(sampleRate: 8000, channels: 1, SampleFormat.S16);
        private const int VadMode = 3; // 0 - light, 3 - strict
        /// <summary>
        /// 8 samples per ms times 30 ms gives 240 samples per VAD frame. FrameDurationMs is a
        /// const, so using it before its declaration is fine.
        /// </summary>
        private static readonly int FrameSamples = (vadAudioFormat.SampleRate / 1000) * FrameDurationMs;
        private readonly AudioDataFlow dataFlow;
        private readonly IEventProducer eventProducer;

        private readonly ILogger logger;

        private readonly WebRtcVad vad = new();
        private const int FrameDurationMs = 30;

        /// <summary>
        /// Converts an audio frame to the format used by VAD.
        /// </summary>
        private AudioFrameConverter? converter;

        /// <summary>
        /// Temporarily stores <see cref="OnFrameCaptured" /> input, so that a new memory is not allocated for each call.
        /// </summary>
        private byte[] inputBuffer = Array.Empty<byte>();

        /// <summary>
        /// Number of samples in the input audio stream.
        /// </summary>
        private long inputSamples = 0;

        /// <summary>
        /// Sliding window for detecting speech:
        ///
        /// In silence   when there are at least 9 voiced frames in last 10 frames, switches to voice;
        /// In voice     when there are at least 9 silent frames in last 10 frames, switches to silence.
        /// </summary>
        private readonly Queue<bool> window = new(capacity: WindowFrameCount + 1);
        /// <summary>
        /// Ten 30 ms frames make a 300 ms window, and nine frames make 270 ms, the figures in the
        /// class summary.
        /// </summary>
        private const int WindowFrameCount = 10;
        private const int TriggerFrameCount = 9;
        private int voicedFrameCount = 0;

        /// <summary>
        /// Whether the current speech episode is not terminated (no silence window yet).
        /// </summary>
        private bool episodeActive = false;

        /// <summary>
        /// Total number of frames in current speech episode
        /// (not including speech frames that had not been yet identified as speech as they had been followed by less than <see cref="TriggerFrameCount" /> speech frames).
        /// </summary>
        private int episodeFrameCount = 0;

        /// <summary>
        /// At 30 ms per frame this takes 24 frames (720 ms), because 23 frames reach only 690 ms.
        /// </summary>
        private const int SustainedSpeechMs = 700;

        public SpeechDetector(AudioDataFlow dataFlow, IEventProducer eventProducer, ILogger<SpeechDetector>? logger = null)
        {
            // Only a single direction, Capture or Render, is accepted, because it is sent with every
            // SpeechActivityEvent.
            if (!dataFlow.In(AudioDataFlow.Capture, AudioDataFlow.Render))
                throw new ArgumentException($"Invalid value: {dataFlow}", nameof(dataFlow));

            this.dataFlow = dataFlow;
            this.eventProducer = eventProducer ?? throw new ArgumentNullException(nameof(eventProducer));
            this.logger = (ILogger?)logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

            vad.SetMode(VadMode);
        }

        public void OnFrameCaptured(ReadOnlySpan<byte> data, AudioFormat format)
        {
            // A format change makes the old converter and all timing and window state invalid, so
            // everything is rebuilt.
            if (converter == null || converter.InputFormat != format)
                RecreateConverter(format);

            // Ensure inputBuffer size
            if (data.Length > inputBuffer.Length)
                inputBuffer = new byte[data.Length];

            // Copy data to inputBuffer
            data.CopyTo(inputBuffer);

            // The timestamp counts samples since the last converter rebuild, in units of the input
            // sample rate.
            var inputFrame = new AudioFrame(format, inputBuffer.AsMemory().Slice(0, data.Length),
                timestamp: new FrameTimestamp(inputSamples, format.SampleRate));
            inputSamples += inputFrame.Samples;

            // The converter may produce several frames at once
            foreach (var frame in converter!.ProcessFrame(inputFrame))
            {
                // Each converted frame is disposed once the VAD has read it, even if the VAD
                // throws.
                using var f = frame;
                // Reinterprets the S16 bytes as 16-bit samples without copying them.
                var data16 = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, short>(f.Data[0].Span);
                var voiced = vad.ProcessFrame(data16);

                ProcessVadDecision(voiced);
            }
        }

        /// <summary>
        /// Disposes the old converter before creating the new one, and sets the field to null so a
        /// failed constructor leaves no disposed converter behind.
        /// </summary>
        private void RecreateConverter(AudioFormat format)
        {
            converter?.Dispose();
            converter = null;
            converter = new AudioFrameConverter(format, vadAudioFormat, logger, FrameSamples);
            inputSamples = 0;

            vad.Reset();
            // The mode is applied again after Reset, on the assumption that Reset may clear it.
            vad.SetMode(VadMode);

            window.Clear();
            voicedFrameCount = 0;
            episodeActive = false;
            episodeFrameCount = 0;
        }

        /// <summary>
        /// Called once per 30 ms VAD frame. It sends a speech event on every call, whether or not
        /// the state changed.
        /// </summary>
        private void ProcessVadDecision(bool voiced)
        {
            window.Enqueue(voiced);
            if (voiced) // Keep tally
                voicedFrameCount += 1;

            // Keep only a fixed window of frames
            if (window.Count > WindowFrameCount)
            {
                var removedFrame = window.Dequeue();
                if (removedFrame) // Keep tally
                    voicedFrameCount -= 1;
            }

            if (!episodeActive)
            {
                // An episode cannot start until the window holds a full ten frames.
                if (window.Count == WindowFrameCount && voicedFrameCount >= TriggerFrameCount)
                {
                    episodeActive = true;
                    // The frames already in the window are counted as part of the episode, so it
                    // starts at 300 ms.
                    episodeFrameCount = WindowFrameCount;
                }
            }
            else
            {
                episodeFrameCount += 1;
                // The episode ends once at least nine of the last ten frames are silent.
                if (WindowFrameCount - voicedFrameCount >= TriggerFrameCount)
                    episodeActive = false;
            }

            var isSpeechSustained = episodeActive && episodeFrameCount * FrameDurationMs >= SustainedSpeechMs;
            // TryWrite ignores the result, so an event that cannot be written is dropped and is
            // not retried.
            eventProducer.Events.TryWrite(new OutgoingMessages.Events.SpeechActivityEvent(dataFlow, isActive: isSpeechSustained));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                converter?.Dispose();
                converter = null;
            }
        }
    }
}
