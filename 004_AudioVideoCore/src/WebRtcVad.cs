using System;
using System.Numerics;
using static AudioVideoCore.SignalProcessing;

namespace AudioVideoCore
{
    /// <summary>
    /// A voice activity detector (VAD).
    /// </summary>
    public sealed class WebRtcVad
    {
        /// <summary>
        /// Lengths in samples at 8 kHz: 10, 20 and 30 ms.
        /// </summary>
        static readonly int[] validFrameLengths = { 80, 160, 240 };
        readonly VadCore core = new VadCore();
        
        /// <summary>
        /// Resets the VAD instance restoring it to its initial state.
        /// </summary>
        public void Reset()
        {
            core.Init();
        }

        /// <summary>
        /// Sets the aggressiveness mode. Valid values are 0 to 3, where 0 is the lowest and 3 is the highest aggressiveness.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public void SetMode(int mode)
        {
            // A non-zero result from core.SetMode means the mode was rejected.
            if(core.SetMode(mode) != 0)
                throw new ArgumentOutOfRangeException("mode", mode, "Valid VAD modes are 0 to 3.");
        }

        /// <summary>
        /// Calculates the VAD on one frame 10, 20 or 30 ms long sampled with 8 kHz. Returns true if voice is detected in the frame.
        /// </summary>
        public bool ProcessFrame(ReadOnlySpan<short> frame)
        {
            // The length is checked before the frame reaches the core; any other length throws.
            if(Array.IndexOf(validFrameLengths, frame.Length) < 0)
                throw new ArgumentException($"Invalid frame length: {frame.Length}. Valid lengths are 80, 160 and 240 samples.", nameof(frame));
            // Any positive result from the core counts as voice.
            return core.CalcVad8khz(frame) > 0;
        }
    }

}
